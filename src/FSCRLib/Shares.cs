using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FSCRLib
{
	/// <summary>
	/// The shares of a file server, and the shares whose audit settings keep a report from being complete.
	/// </summary>
	public class Shares
	{
		public class AuditProblem
		{
			public string problemObject = string.Empty;
			public string problemDesc = string.Empty;
		}

		private readonly string server;
		private readonly CTaskInfo task;

		public Shares(string server, CTaskInfo task)
		{
			this.server = server;
			this.task = task;
		}

		public List<string> GetShares(bool withHidden)
		{
			return GetShares(withHidden, false, false, false);
		}

		public List<string> GetShares(bool withHidden, bool a, bool b, bool c)
		{
			throw new NotImplementedException("Shares.GetShares: the file-server stand-in (issue 4)");
		}

		public static List<AuditProblem> ListAuditProblemShares(List<string> shares, bool changes, bool access, bool failureAccess, bool changesFailure)
		{
			return ListAuditProblemShares(shares, AppStartup.TaskConfig, changes, access, failureAccess, changesFailure);
		}

		public static List<AuditProblem> ListAuditProblemShares(List<string> shares, CTaskInfo info, bool changes, bool access, bool failureAccess, bool changesFailure)
		{
			throw new NotImplementedException("Shares.ListAuditProblemShares: the audit checks (issue 11)");
		}
	}

	/// <summary>
	/// The settings of a NetApp filer share.
	/// </summary>
	public class NetAppSettings : Form
	{
		public string UNCPath = string.Empty;
		public DialogResult Result = DialogResult.None;

		public void LoadConfig(CTaskInfo.ServerShare share)
		{
			throw new NotImplementedException("NetAppSettings.LoadConfig: the NetApp filer settings (issue 10)");
		}
	}

	public static class FSCRSessions
	{
		public static void SaveSessions(List<string> files)
		{
			throw new NotImplementedException("FSCRSessions.SaveSessions (issue 4)");
		}

		public static void SaveEmptySessions(List<string> files)
		{
			throw new NotImplementedException("FSCRSessions.SaveEmptySessions (issue 4)");
		}

		public static void SaveErrorSessions(CTaskInfo task, string error, List<string> files, bool fullVersion)
		{
			throw new NotImplementedException("FSCRSessions.SaveErrorSessions (issue 4)");
		}
	}

	public static class FSSnapFunctions
	{
		public static string GetSnapshotFileExt()
		{
			return ".fss";
		}

		public static string ConstructFileName(DateTime time)
		{
			throw new NotImplementedException("FSSnapFunctions.ConstructFileName (issue 4)");
		}

		public static DateTime ParseDateTime(string fileName)
		{
			throw new NotImplementedException("FSSnapFunctions.ParseDateTime (issue 4)");
		}

		public static string GetDumpDir(string savePath, string profileName, string serverName)
		{
			throw new NotImplementedException("FSSnapFunctions.GetDumpDir (issue 4)");
		}

		public static string GetPreviousDump(string dumpPath)
		{
			throw new NotImplementedException("FSSnapFunctions.GetPreviousDump (issue 4)");
		}

		public static string GetServerNameByPathDump(string dumpPath)
		{
			throw new NotImplementedException("FSSnapFunctions.GetServerNameByPathDump (issue 4)");
		}

		public static string[] GetAvailableSnapshotServer(string savePath, string profileName)
		{
			throw new NotImplementedException("FSSnapFunctions.GetAvailableSnapshotServer (issue 4)");
		}

		public static List<DateTime> GetAvailableSnapshotsByMO(string savePath, string profileName, string serverName)
		{
			throw new NotImplementedException("FSSnapFunctions.GetAvailableSnapshotsByMO (issue 4)");
		}

		public static ServerType GetServerType(string replDN, CTaskInfo task)
		{
			throw new NotImplementedException("FSSnapFunctions.GetServerType (issue 6)");
		}
	}
}

namespace FSCRLib.ShareAnalysis
{
	public class NetShareEnumException : Exception
	{
		public NetShareEnumException(string message) : base(message)
		{
		}
	}

	public class SharePath
	{
		public string Server = string.Empty;
		public string Share = string.Empty;
		public string Folder = string.Empty;

		public string GetUncPath()
		{
			return "\\\\" + Server + "\\" + Share + (Folder.Length > 0 ? "\\" + Folder : string.Empty);
		}
	}

	public class Node
	{
		public string Server = string.Empty;
		public string Share = string.Empty;
		public string LocalPath = string.Empty;
	}

	public class LocalPath
	{
		public string Server = string.Empty;
		public string PathOnServer = string.Empty;
	}

	public class ShareHelper
	{
		public List<SharePath> BuildSharePaths(List<string> input, List<string> serversOut)
		{
			throw new NotImplementedException("ShareHelper.BuildSharePaths (issue 4)");
		}

		public List<Node> BuildNodeList(List<SharePath> paths)
		{
			throw new NotImplementedException("ShareHelper.BuildNodeList (issue 4)");
		}

		public List<SharePath> GetDfsEffectivePathList(List<Node> nodes, List<SharePath> paths)
		{
			throw new NotImplementedException("ShareHelper.GetDfsEffectivePathList (issue 4)");
		}

		public List<LocalPath> ConvertSharePathToLocal(List<Node> nodes, string sharePath, bool a, bool b)
		{
			throw new NotImplementedException("ShareHelper.ConvertSharePathToLocal (issue 6)");
		}

		public LocalPath SelectLocalPathByServer(List<LocalPath> paths, string server)
		{
			throw new NotImplementedException("ShareHelper.SelectLocalPathByServer (issue 6)");
		}

		public FSCRLib.VolumeManagement.VolumesMap GetVolumesMapByServer(List<Node> nodes, string server)
		{
			throw new NotImplementedException("ShareHelper.GetVolumesMapByServer (issue 6)");
		}
	}
}

namespace FSCRLib.VolumeManagement
{
	public class VolumesMap
	{
		public List<string> Volumes = new List<string>();
	}

	public class VolumesAnalyzer
	{
		private readonly VolumesMap map;

		public VolumesAnalyzer(VolumesMap map)
		{
			this.map = map;
		}

		public bool CheckPathEquality(string a, string b)
		{
			throw new NotImplementedException("VolumesAnalyzer.CheckPathEquality (issue 6)");
		}
	}
}
