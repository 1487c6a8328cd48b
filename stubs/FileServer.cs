// Stand-in for the Windows file servers (share enumeration, admin shares, NTFS permissions): Shares.txt in the
// HostSettings folder maps each server's shares to local folders, one share a line: server, a tab, share, a tab,
// the local folder. A UNC path \\server\share\rest reaches the local folder through that map. Each object's owner
// and permissions come from the local file's owner and mode, in a security-descriptor text: entries separated by
// ';', "O:<owner SID>", "G:<group SID>", then "A:<access mask>:<SID>" for the owner, the group and Everyone
// (S-1-1-0), with the Unix accounts as S-1-22-1-<uid> and S-1-22-2-<gid>.
using System;
using System.Collections.Generic;
using System.IO;
using Mono.Unix;

namespace NetWrixLib.Net
{
	public static class FileServer
	{
		public const int ReadMask = 0x120089;
		public const int WriteMask = 0x100116;
		public const int ExecuteMask = 0x1200a0;

		public static string MapPath
		{
			get { return Path.Combine(HostSettings.Folder, "Shares.txt"); }
		}

		// server -> share -> local folder
		private static Dictionary<string, Dictionary<string, string>> ReadMap()
		{
			Dictionary<string, Dictionary<string, string>> map = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
			if (File.Exists(MapPath))
				foreach (string line in File.ReadAllLines(MapPath))
				{
					string[] parts = line.Split('\t');
					if (parts.Length != 3 || line.StartsWith(";"))
						continue;
					if (!map.ContainsKey(parts[0]))
						map[parts[0]] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					map[parts[0]][parts[1]] = parts[2];
				}
			return map;
		}

		public static void AddShare(string server, string share, string folder)
		{
			File.AppendAllText(MapPath, server + "\t" + share + "\t" + folder + Environment.NewLine);
		}

		// The share names of a server; the server must be known, else "the network path was not found".
		public static List<string> GetShares(string server)
		{
			Dictionary<string, string> shares;
			if (!ReadMap().TryGetValue(server, out shares))
				throw new IOException("The network path \\\\" + server + " was not found.");
			return new List<string>(shares.Keys);
		}

		// The local path of a UNC path \\server\share\rest, or null when the share is not known.
		public static string MapUncPath(string uncPath)
		{
			string[] parts = uncPath.TrimStart('\\').Split(new char[] { '\\' }, 3);
			Dictionary<string, string> shares;
			string folder;
			if (parts.Length < 2 || !ReadMap().TryGetValue(parts[0], out shares) || !shares.TryGetValue(parts[1], out folder))
				return null;
			return parts.Length == 2 || parts[2].Length == 0 ? folder : Path.Combine(folder, parts[2].Replace('\\', Path.DirectorySeparatorChar));
		}

		// The local path of a UNC path known to the map; any other path as it is.
		public static string Local(string path)
		{
			return (path.StartsWith("\\\\") ? MapUncPath(path) : null) ?? path;
		}

		public static string GetOwner(string localPath)
		{
			return "S-1-22-1-" + UnixFileSystemInfo.GetFileSystemEntry(localPath).OwnerUserId;
		}

		public static string GetSecurityDescriptor(string localPath)
		{
			UnixFileSystemInfo info = UnixFileSystemInfo.GetFileSystemEntry(localPath);
			FileAccessPermissions mode = info.FileAccessPermissions;
			string owner = "S-1-22-1-" + info.OwnerUserId;
			string group = "S-1-22-2-" + info.OwnerGroupId;
			return "O:" + owner + ";G:" + group +
				";A:" + Mask(mode, FileAccessPermissions.UserRead, FileAccessPermissions.UserWrite, FileAccessPermissions.UserExecute) + ":" + owner +
				";A:" + Mask(mode, FileAccessPermissions.GroupRead, FileAccessPermissions.GroupWrite, FileAccessPermissions.GroupExecute) + ":" + group +
				";A:" + Mask(mode, FileAccessPermissions.OtherRead, FileAccessPermissions.OtherWrite, FileAccessPermissions.OtherExecute) + ":S-1-1-0";
		}

		private static string Mask(FileAccessPermissions mode, FileAccessPermissions read, FileAccessPermissions write, FileAccessPermissions execute)
		{
			int mask = ((mode & read) != 0 ? ReadMask : 0) | ((mode & write) != 0 ? WriteMask : 0) | ((mode & execute) != 0 ? ExecuteMask : 0);
			return "0x" + mask.ToString("x");
		}
	}
}
