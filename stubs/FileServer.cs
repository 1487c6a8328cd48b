// Stand-in for the Windows file servers (share enumeration, admin shares, NTFS permissions): Shares.txt in the
// HostSettings folder maps each server's shares to local folders, one share a line: server, a tab, share, a tab,
// the local folder. The stand-in gives each object's owner and permissions as security-descriptor text.
using System;
using System.Collections.Generic;
using System.IO;

namespace NetWrixLib.Net
{
	public static class FileServer
	{
		public static string MapPath
		{
			get { return Path.Combine(HostSettings.Folder, "Shares.txt"); }
		}
	}
}
