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

		/// <summary>
		/// The shares of the server as \\server\share, the hidden (admin) shares too when asked.
		/// </summary>
		public List<string> GetShares(bool withHidden, bool a, bool b, bool c)
		{
			List<string> shares = new List<string>();
			List<string> names;
			try
			{
				names = NetWrixLib.Net.FileServer.GetShares(server);
			}
			catch (System.IO.IOException e)
			{
				throw new FSCRLib.ShareAnalysis.NetShareEnumException(e.Message);
			}
			foreach (string name in names)
				if (withHidden || !name.EndsWith("$"))
					shares.Add("\\\\" + server + "\\" + name);
			return shares;
		}

		public static List<AuditProblem> ListAuditProblemShares(List<string> shares, bool changes, bool access, bool failureAccess, bool changesFailure)
		{
			return ListAuditProblemShares(shares, AppStartup.TaskConfig, changes, access, failureAccess, changesFailure);
		}

		/// <summary>
		/// The shares whose server's audit policy misses what the chosen reports need (success auditing for changes
		/// and accesses, failure auditing for failed ones), or that cannot be reached.
		/// </summary>
		public static List<AuditProblem> ListAuditProblemShares(List<string> shares, CTaskInfo info, bool changes, bool access, bool failureAccess, bool changesFailure)
		{
			List<AuditProblem> problems = new List<AuditProblem>();
			int required = (changes || access ? (int)PolicyMode.Success : 0) | (failureAccess || changesFailure ? (int)PolicyMode.Failure : 0);
			foreach (string share in shares)
			{
				AuditProblem problem = new AuditProblem();
				problem.problemObject = share;
				string local = NetWrixLib.Net.FileServer.MapUncPath(share);
				if (local == null || !System.IO.Directory.Exists(local))
					problem.problemDesc = "the share cannot be reached";
				else if (required != 0)
					try
					{
						string domainName = string.Empty, ldapName = string.Empty;
						NetWrixLib.AD_Utils.GetDomainParameters(info.strDomainName, ref domainName, ref ldapName);
						GroupPolicyAuditor auditor = new GroupPolicyAuditor(info.strDomainName);
						auditor.ApplyPolicyState(auditor.QueryPolicyState(CTaskInfo.ServerOf(share), SettingFlag.None), required, share);
						problem.problemDesc = auditor.GetPrimaryValue();
					}
					catch (Exception e)
					{
						problem.problemDesc = "the audit policy could not be read: " + e.Message;
					}
				if (problem.problemDesc.Length > 0)
					problems.Add(problem);
			}
			return problems;
		}
	}

	/// <summary>
	/// The settings of a NetApp filer share: the UNC path through which the filer's share is read.
	/// </summary>
	public class NetAppSettings : Form
	{
		public string UNCPath = string.Empty;
		public DialogResult Result = DialogResult.None;
		private readonly TextBox path = new TextBox();

		public NetAppSettings()
		{
			Text = "NetApp filer settings";
			ClientSize = new System.Drawing.Size(380, 96);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			DialogControls.AddLabel(this, "UNC path of the filer's share:", 12, 12);
			path.SetBounds(12, 32, 356, 20);
			Controls.Add(path);
			Button ok = DialogControls.AddButton(this, "OK", 194, 62, null);
			ok.DialogResult = DialogResult.OK;
			Button cancel = DialogControls.AddButton(this, "Cancel", 284, 62, null);
			cancel.DialogResult = DialogResult.Cancel;
			AcceptButton = ok;
			CancelButton = cancel;
			Shown += delegate { path.Text = UNCPath; };
			FormClosed += delegate
			{
				Result = DialogResult;
				if (Result == DialogResult.OK)
					UNCPath = path.Text.Trim();
			};
		}

		public void LoadConfig(CTaskInfo.ServerShare share)
		{
			UNCPath = share.enterName;
			Result = share.ServerType == ServerType.SERVER_FILER || share.ServerType == ServerType.NetBox ? DialogResult.OK : DialogResult.None;
		}
	}

	/// <summary>
	/// Keeps the outcome of each run's snapshots in Sessions.txt of the configuration folder.
	/// </summary>
	public static class FSCRSessions
	{
		private static void Save(string status, List<string> files)
		{
			string path = System.IO.Path.Combine(AppStartup.TaskConfig.strLocalSavePath, "Sessions.txt");
			System.IO.File.AppendAllText(path, DateTime.UtcNow.ToString("s") + "\t" + status + "\t" + string.Join("|", files.ToArray()) + Environment.NewLine);
		}

		public static void SaveSessions(List<string> files)
		{
			Save("OK", files);
		}

		public static void SaveEmptySessions(List<string> files)
		{
			Save("Empty", files);
		}

		public static void SaveErrorSessions(CTaskInfo task, string error, List<string> files, bool fullVersion)
		{
			if (fullVersion)
				Save("Error: " + error, files);
		}
	}

	/// <summary>
	/// Where the snapshots are kept: one folder a server, Changes\&lt;profile&gt;\&lt;server&gt; under the save path
	/// (the free edition, which has no profile name, under the default profile's name), one file a snapshot, named by
	/// its time (UTC) and the snapshot extension.
	/// </summary>
	public static class FSSnapFunctions
	{
		private const string TimeFormat = "yyyyMMddHHmmss";

		public static string GetSnapshotFileExt()
		{
			return "." + StringTable.Get(1212678191);
		}

		public static string ConstructFileName(DateTime time)
		{
			return time.ToString(TimeFormat, System.Globalization.CultureInfo.InvariantCulture) + GetSnapshotFileExt();
		}

		public static DateTime ParseDateTime(string fileName)
		{
			return DateTime.ParseExact(System.IO.Path.GetFileName(fileName).Substring(0, TimeFormat.Length), TimeFormat, System.Globalization.CultureInfo.InvariantCulture,
				System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal);
		}

		private static string GetProfileDir(string savePath, string profileName)
		{
			return System.IO.Path.Combine(System.IO.Path.Combine(savePath, Funcs.GetChangesName()), string.IsNullOrEmpty(profileName) ? Funcs.GetOneMOName() : profileName);
		}

		public static string GetDumpDir(string savePath, string profileName, string serverName)
		{
			return System.IO.Path.Combine(GetProfileDir(savePath, profileName), serverName);
		}

		private static List<string> GetSnapshots(string dumpDir)
		{
			List<string> files = new List<string>();
			if (System.IO.Directory.Exists(dumpDir))
				files.AddRange(System.IO.Directory.GetFiles(dumpDir, "*" + GetSnapshotFileExt()));
			files.Sort(StringComparer.Ordinal);
			return files;
		}

		/// <summary>
		/// The snapshot of the same server taken before the given one, or an empty string for the first.
		/// </summary>
		public static string GetPreviousDump(string dumpPath)
		{
			List<string> files = GetSnapshots(System.IO.Path.GetDirectoryName(dumpPath));
			int index = files.IndexOf(dumpPath);
			if (index < 0)
				index = files.Count;
			return index > 0 ? files[index - 1] : string.Empty;
		}

		public static string GetServerNameByPathDump(string dumpPath)
		{
			return System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(dumpPath));
		}

		public static string[] GetAvailableSnapshotServer(string savePath, string profileName)
		{
			List<string> servers = new List<string>();
			string profileDir = GetProfileDir(savePath, profileName);
			if (System.IO.Directory.Exists(profileDir))
				foreach (string dir in System.IO.Directory.GetDirectories(profileDir))
					if (GetSnapshots(dir).Count > 0)
						servers.Add(System.IO.Path.GetFileName(dir));
			servers.Sort(StringComparer.OrdinalIgnoreCase);
			return servers.ToArray();
		}

		public static List<DateTime> GetAvailableSnapshotsByMO(string savePath, string profileName, string serverName)
		{
			List<DateTime> times = new List<DateTime>();
			foreach (string file in GetSnapshots(GetDumpDir(savePath, profileName, serverName)))
				times.Add(ParseDateTime(file));
			return times;
		}

		/// <summary>
		/// The kind of the server whose events a file holds: a NetApp filer, an EMC server or a Windows server.
		/// </summary>
		public static ServerType GetServerType(string replDN, CTaskInfo task)
		{
			CTaskInfo.ServerShare share = task.GetServerShareByName(replDN);
			if (share == null)
				return ServerType.Windows2003;
			if (share.ServerType == ServerType.NetBox || share.ServerType == ServerType.SERVER_FILER)
				return ServerType.NetBox;
			return share.ServerType == ServerType.EMC ? ServerType.EMC : ServerType.Windows2003;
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

		public SharePath()
		{
		}

		// \\server\share[\folder]
		public SharePath(string uncPath)
		{
			string[] parts = uncPath.TrimStart('\\').TrimEnd('\\').Split(new char[] { '\\' }, 3);
			Server = parts[0];
			Share = parts.Length > 1 ? parts[1] : string.Empty;
			Folder = parts.Length > 2 ? parts[2] : string.Empty;
		}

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
		public bool WithHiddenShares;

		/// <summary>
		/// The share paths of the task's input: a share as it is, a server as all its shares (that server then goes
		/// to serversOut). A server the file server does not know raises NetShareEnumException.
		/// </summary>
		public List<SharePath> BuildSharePaths(List<string> input, List<string> serversOut)
		{
			List<SharePath> paths = new List<SharePath>();
			foreach (string entry in input)
			{
				if (CTaskInfo.ServerIsShare(entry))
				{
					paths.Add(new SharePath(entry));
					continue;
				}
				string server = CTaskInfo.ServerOf(entry);
				foreach (string share in new Shares(server, null).GetShares(WithHiddenShares))
					paths.Add(new SharePath(share));
				serversOut.Add(server);
			}
			return paths;
		}

		/// <summary>
		/// One node a share path: the server, the share and the local folder that holds it.
		/// </summary>
		public List<Node> BuildNodeList(List<SharePath> paths)
		{
			List<Node> nodes = new List<Node>();
			foreach (SharePath path in paths)
			{
				Node node = new Node();
				node.Server = path.Server;
				node.Share = path.Share;
				node.LocalPath = NetWrixLib.Net.FileServer.MapUncPath(path.GetUncPath()) ?? string.Empty;
				nodes.Add(node);
			}
			return nodes;
		}

		// There is no DFS here: each path is its own effective path.
		public List<SharePath> GetDfsEffectivePathList(List<Node> nodes, List<SharePath> paths)
		{
			return new List<SharePath>(paths);
		}

		// The local paths on the servers of the nodes whose share holds the share path.
		public List<LocalPath> ConvertSharePathToLocal(List<Node> nodes, string sharePath, bool a, bool b)
		{
			List<LocalPath> paths = new List<LocalPath>();
			foreach (Node node in nodes)
			{
				string share = "\\\\" + node.Server + "\\" + node.Share;
				if (node.LocalPath.Length == 0 || !(sharePath + "\\").StartsWith(share + "\\", StringComparison.OrdinalIgnoreCase))
					continue;
				LocalPath path = new LocalPath();
				path.Server = node.Server;
				path.PathOnServer = node.LocalPath + sharePath.Substring(share.Length).Replace('\\', System.IO.Path.DirectorySeparatorChar);
				paths.Add(path);
			}
			return paths;
		}

		public LocalPath SelectLocalPathByServer(List<LocalPath> paths, string server)
		{
			return paths.Find(delegate (LocalPath path) { return string.Equals(path.Server, server, StringComparison.OrdinalIgnoreCase); });
		}

		// The file-server stand-in has no volumes: no server has a volume map.
		public FSCRLib.VolumeManagement.VolumesMap GetVolumesMapByServer(List<Node> nodes, string server)
		{
			return null;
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
			return string.Equals(Funcs.RemoveTrailingSlash(a), Funcs.RemoveTrailingSlash(b), StringComparison.OrdinalIgnoreCase);
		}
	}
}
