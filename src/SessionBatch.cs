using System;
using System.Collections.Generic;
using FSCRLib;

/// <summary>
/// Takes one snapshot of every share of every server of the task.
/// </summary>
public sealed class SessionBatch
{
	public sealed class SessionEntry
	{
		public string strWarning;
		public bool bMonitorOnly;
		public int nFileIndex;

		public SessionEntry(string warning, bool monitorOnly, int fileIndex)
		{
			strWarning = warning;
			bMonitorOnly = monitorOnly;
			nFileIndex = fileIndex;
		}
	}

	private readonly CTaskInfo task;
	private readonly List<string> fileNames = new List<string>();
	private List<SessionEntry> information = new List<SessionEntry>();

	public SessionBatch(CTaskInfo task)
	{
		this.task = task;
	}

	public List<string> LocalFileNames()
	{
		return fileNames;
	}

	public List<SessionEntry> GetInformation()
	{
		return information;
	}

	public void SetInformation(List<SessionEntry> value)
	{
		information = value;
	}

	public void Clean()
	{
		throw new NotImplementedException("SessionBatch.Clean: the snapshots (issue 4)");
	}

	public void bad()
	{
		throw new NotImplementedException("SessionBatch.bad: the snapshots (issue 4)");
	}

	public static void AddNewFileName(string fileName, int daysToKeep)
	{
		throw new NotImplementedException("SessionBatch.AddNewFileName: the snapshots (issue 4)");
	}
}
