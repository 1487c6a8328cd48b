using System;
using System.Collections;
using System.Collections.Generic;
using NetWrixLib.DataBase.FS;
using FSCRLib;

/// <summary>
/// Sends a report by e-mail with the task's SMTP settings.
/// </summary>
public sealed class ReportMailer
{
	private readonly CTaskInfo task;
	private readonly string body;
	private readonly List<string> files = new List<string>();

	public ReportMailer(CTaskInfo task, string body)
	{
		this.task = task;
		this.body = body;
	}

	public void InsertFile(string path)
	{
		files.Add(path);
	}

	public void SendReportByType(ReportCompareType type)
	{
		throw new NotImplementedException("ReportMailer.SendReportByType (issue 5)");
	}
}

public static class ReportPublisher
{
	public static void Publish(FileSystemReport report)
	{
		throw new NotImplementedException("ReportPublisher.Publish (issue 7)");
	}
}

/// <summary>
/// A set of changes and accesses to be filtered by the event mask.
/// </summary>
public sealed class ChangeSet
{
	private readonly string name;
	private readonly FSChanges changes = new FSChanges();
	private readonly FSAccesses accesses = new FSAccesses();

	public ChangeSet(string name)
	{
		this.name = name;
	}

	public void AddChanges(FSChanges value) { throw new NotImplementedException("ChangeSet.AddChanges (issue 5)"); }
	public void AddAccesses(FSAccesses value) { throw new NotImplementedException("ChangeSet.AddAccesses (issue 5)"); }
	public string aea() { throw new NotImplementedException("ChangeSet.aea (issue 6)"); }
}

public sealed class ChangeStore
{
	private readonly CTaskInfo task;

	public ChangeStore(CTaskInfo task)
	{
		this.task = task;
	}

	public Hashtable GetDomainDNS(List<string> logNames) { throw new NotImplementedException("ChangeStore.GetDomainDNS (issue 6)"); }
}

public sealed class ShareChangeProcessor
{
	private readonly CTaskInfo task;

	public ShareChangeProcessor(CTaskInfo task)
	{
		this.task = task;
	}

	public static void FilterChangeDetails(FSChanges changes) { throw new NotImplementedException("ShareChangeProcessor.FilterChangeDetails (issue 5)"); }

	public void RemapSharePaths(ref ArrayList filtered, ref ArrayList result, string replDN, string changesPath)
	{
		throw new NotImplementedException("ShareChangeProcessor.RemapSharePaths (issue 6)");
	}
}

/// <summary>
/// An event file of the repository, opened for parsing.
/// </summary>
public sealed class DumpReader
{
	private readonly string path;

	public DumpReader(string path)
	{
		this.path = path;
	}

	public string ym() { throw new NotImplementedException("DumpReader.ym (issue 6)"); }
	public void yn() { throw new NotImplementedException("DumpReader.yn (issue 6)"); }
}
