using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FSCRLib;
using FSCRLib.ShareAnalysis;
using NetWrixLib.Net;

/// <summary>
/// Takes one snapshot of every share of every server of the task: one file a server, one line an object (the share,
/// its folders and files, depth first, names in ordinal order), in the form ObjectPathInfo reads:
/// key#type#label~value#label~value..., the key being the object's UNC path.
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

	/// <summary>
	/// Takes the snapshots of the task's share paths, one file a server, at one time.
	/// </summary>
	public void TakeSnapshots()
	{
		// One time for all servers, so every file of the run gets the same name.
		DateTime now = DateTime.UtcNow;
		// Server names are grouped ignoring case, so "FS1" and "fs1" share one file, and they are
		// taken in sorted order.
		SortedDictionary<string, List<SharePath>> servers = new SortedDictionary<string, List<SharePath>>(StringComparer.OrdinalIgnoreCase);
		foreach (SharePath path in task.SharePaths)
		{
			if (!servers.ContainsKey(path.Server))
				servers[path.Server] = new List<SharePath>();
			servers[path.Server].Add(path);
		}
		foreach (KeyValuePair<string, List<SharePath>> server in servers)
		{
			string dir = FSSnapFunctions.GetDumpDir(task.strLocalSavePath, AppStartup.GetProfileName(), server.Key);
			Directory.CreateDirectory(dir);
			string file = Path.Combine(dir, FSSnapFunctions.ConstructFileName(now));
			WriteSnapshot(server.Value.ConvertAll(delegate (SharePath path) { return path.GetUncPath(); }), file);
			fileNames.Add(file);
			// A server with no previous snapshot gets a warning that points at its file through
			// the index in fileNames.
			if (FSSnapFunctions.GetPreviousDump(file).Length == 0)
				information.Add(new SessionEntry("This is the first snapshot of " + server.Key + ": there is no previous snapshot to compare it with.", false, fileNames.Count - 1));
		}
	}

	/// <summary>
	/// Writes the snapshot of the given shares (or folders) of a server, \\\\server\\share[\\folder], to the file; the
	/// agent installed on a server writes its snapshots with it too.
	/// </summary>
	public static void WriteSnapshot(List<string> uncPaths, string file)
	{
		// The caller's list is sorted in place, so the order of shares in the file does not change
		// between runs.
		uncPaths.Sort(StringComparer.Ordinal);
		try
		{
			// The file is overwritten, in UTF-8 with a byte order mark and CRLF line ends.
			using (StreamWriter writer = new StreamWriter(file, false, new UTF8Encoding(true)))
			{
				writer.NewLine = "\r\n";
				foreach (string uncPath in uncPaths)
				{
					string local = FileServer.MapUncPath(uncPath);
					// An unreachable share fails the whole file, which the catch below deletes.
					if (local == null || !Directory.Exists(local))
						throw new NetShareEnumException("The share " + uncPath + " cannot be reached.");
					WriteObject(writer, uncPath, local, new SharePath(uncPath).Folder.Length == 0 ? "Share" : StringTable.Get(1212693950));
				}
			}
		}
		catch
		{
			// A part of a snapshot would later be compared as the whole.
			File.Delete(file);
			throw;
		}
	}

	private static string Escape(string value)
	{
		// "%" is replaced first, so the escapes added after it are not escaped again: "50%#"
		// becomes "50%25%23".
		return value.Replace("%", "%25").Replace("#", "%23").Replace("~", "%7E").Replace(";", "%3B");
	}

	public static string SnapshotLine(string key, string local, string type)
	{
		FileSystemInfo info = type == StringTable.Get(1212693939) ? (FileSystemInfo)new FileInfo(local) : new DirectoryInfo(local);
		List<string> attributes = new List<string>();
		foreach (FileAttributes flag in Enum.GetValues(typeof(FileAttributes)))
			if ((info.Attributes & flag) != 0)
				attributes.Add(flag.ToString());
		StringBuilder line = new StringBuilder();
		// Only "#" is escaped in the key, as the key is the first field.
		line.Append(key.Replace("#", "%23")).Append('#').Append(type);
		line.Append('#').Append(StringTable.Get(1212696688)).Append("~top;").Append(type);
		line.Append('#').Append(StringTable.Get(1212696678)).Append('~').Append(Escape(local));
		line.Append("#whenChanged~").Append(info.LastWriteTimeUtc.ToString("yyyy-MM-dd HH:mm:ss"));
		// Only files get a size field.
		if (info is FileInfo)
			line.Append("#size~").Append(((FileInfo)info).Length);
		line.Append("#attributes~").Append(string.Join(";", attributes.ToArray()));
		line.Append('#').Append(StringTable.Get(1212708763)).Append('~').Append(FileServer.GetSecurityDescriptor(local));
		return line.ToString();
	}

	private static void WriteObject(StreamWriter writer, string key, string local, string type)
	{
		writer.WriteLine(SnapshotLine(key, local, type));
		if (type == StringTable.Get(1212693939))
			return;
		// Children are ordered by name, ordinal, so the depth-first order stays the same between
		// snapshots.
		SortedDictionary<string, string> children = new SortedDictionary<string, string>(StringComparer.Ordinal);
		foreach (string entry in Directory.GetFileSystemEntries(local))
			children[Path.GetFileName(entry)] = entry;
		foreach (KeyValuePair<string, string> child in children)
		{
			// Reparse points, such as links and junctions, are skipped with everything under them,
			// so a loop is never followed.
			bool isLink = (File.GetAttributes(child.Value) & FileAttributes.ReparsePoint) != 0;
			if (!isLink)
				WriteObject(writer, key + "\\" + child.Key, child.Value, Directory.Exists(child.Value) ? StringTable.Get(1212693950) : StringTable.Get(1212693939));
		}
	}

	/// <summary>
	/// The share analysis: the snapshots of the servers of the task, with their admin shares when the task says so.
	/// </summary>
	public void AnalyzeShares()
	{
		ShareHelper helper = new ShareHelper();
		helper.WithHiddenShares = task.useAdminShares;
		// SharePaths and NodeList are replaced before the snapshot, which reads SharePaths.
		task.SharePaths = helper.BuildSharePaths(task.GetUserInput(), new List<string>());
		task.NodeList = helper.BuildNodeList(task.SharePaths);
		TakeSnapshots();
	}

	/// <summary>
	/// Drops the snapshots of the same server (and the changes kept beside them) taken more than the given number of
	/// days before this one; none when the task keeps no history.
	/// </summary>
	public static void DeleteOldSnapshots(string fileName, int daysToKeep)
	{
		// Zero or a negative number of days keeps every file.
		if (daysToKeep <= 0)
			return;
		// The limit counts back from this snapshot's time in its name, not from now: 30 days back
		// from a snapshot on the 31st drops the files dated before the 1st.
		DateTime limit = FSSnapFunctions.ParseDateTime(fileName).AddDays(-daysToKeep);
		// The pattern matches any name containing the extension, which takes in the change files
		// kept beside the snapshots.
		foreach (string file in Directory.GetFiles(Path.GetDirectoryName(fileName), "*" + FSSnapFunctions.GetSnapshotFileExt() + "*"))
			if (FSSnapFunctions.ParseDateTime(file) < limit)
				File.Delete(file);
	}
}
