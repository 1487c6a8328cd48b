/*
 * Holds one monitoring task: the entered servers and shares with the reports each asks for, the
 * share paths and nodes derived from them, the processing mode, the SMTP and report-delivery
 * settings, and history retention. DefaultLoad resets most of it, taking the domain from the
 * Domain app setting or else from the current user's domain. The static ServerOf and ServerIsShare
 * split an entered name, and the lookup methods build on them to list unique servers, drop
 * servers, find the entry for a name and list a server's shares. strError and WarningGlobalMessage
 * are static, so every instance and CmdLineParser share them.
 */
using System;
using System.Collections.Generic;
using FSCRLib.ShareAnalysis;

namespace FSCRLib
{
	/// <summary>
	/// CmdLineParser writes and reads these values by name. FileSystemReport writes an attachment
	/// file for Link when it has rows, and an MHT file for EmailMHTM.
	/// </summary>
	public enum EmailReportDisposition
	{
		EmailHTML = 0,
		Attach = 1,
		Link = 2,
		EmailMHTM = 3
	}

	public enum ServerType
	{
		Undefined = 0,
		Windows2003,
		NetBox,
		EMC,
		Cluster,
		SERVER_LOCAL,
		SERVER_UNC_NAME,
		SERVER_FILER
	}

	public enum DialogMode
	{
		Other,
		Add,
		Edit
	}

	/// <summary>
	/// The monitoring task: servers and shares, e-mail settings, report disposition and where the data is kept.
	/// </summary>
	public class CTaskInfo
	{
		/// <summary>
		/// Only Scheduling makes NeedProcessEventsOnly true and NeedCollectDumps false; the other
		/// three modes collect snapshots.
		/// </summary>
		public enum ProcessingMode
		{
			CollectData,
			SaveChanges,
			Scheduling,
			ProcessSnapshots
		}

		/// <summary>
		/// One entered name, either a server or \\server\share; CmdLineParser writes its four
		/// report flags as four 0/1 characters in field order.
		/// </summary>
		public class ServerShare
		{
			public string enterName;
			public bool changesReport = true;
			public bool accessReport;
			public bool failtureAccessReport;
			public bool changesFailureReport;
			public ServerType ServerType = ServerType.Windows2003;

			public ServerShare()
			{
			}

			public ServerShare(string name)
			{
				enterName = name;
			}
		}

		public static string strError = string.Empty;
		public static string WarningGlobalMessage = string.Empty;
		public string strErrorGP = string.Empty;

		public List<ServerShare> ServerList = new List<ServerShare>();
		public List<SharePath> SharePaths = new List<SharePath>();
		public List<Node> NodeList = new List<Node>();
		public ProcessingMode ProcMode = ProcessingMode.CollectData;
		public string profileName = string.Empty;
		public string strLocalSavePath = string.Empty;
		public string strDomainName = string.Empty;
		public bool useAdminShares;

		public string strSmtpServer = string.Empty;
		public int iSmtpPort = 25;
		public string strMailFrom = string.Empty;
		public string strMailTo = string.Empty;
		public bool SmtpAuth;
		public string strSmtpUser = string.Empty;
		public string strSmtpPass = string.Empty;
		public bool SmtpUseSSL;
		public EmailReportDisposition ReportDisposition = EmailReportDisposition.Attach;
		public bool bSaveHistory;
		public int iMonthsToSave;

		/// <summary>
		/// Leaves profileName and strLocalSavePath unchanged.
		/// </summary>
		public void DefaultLoad()
		{
			ServerList.Clear();
			SharePaths.Clear();
			NodeList.Clear();
			ProcMode = ProcessingMode.CollectData;
			strSmtpServer = "localhost";
			iSmtpPort = 25;
			strMailFrom = string.Empty;
			strMailTo = string.Empty;
			SmtpAuth = false;
			strSmtpUser = string.Empty;
			strSmtpPass = string.Empty;
			SmtpUseSSL = false;
			ReportDisposition = EmailReportDisposition.Attach;
			bSaveHistory = false;
			iMonthsToSave = 0;
			useAdminShares = false;
			strDomainName = System.Configuration.ConfigurationManager.AppSettings["Domain"];
			if (string.IsNullOrEmpty(strDomainName))
				strDomainName = Environment.UserDomainName;
		}

		/// <summary>
		/// The server part of a server or share name (\\server\share or server).
		/// </summary>
		public static string ServerOf(string name)
		{
			// Leading backslashes are removed first, so \\srv\docs gives srv and a bare srv stays
			// srv.
			string trimmed = name.TrimStart('\\');
			int slash = trimmed.IndexOf('\\');
			return slash < 0 ? trimmed : trimmed.Substring(0, slash);
		}

		public static bool ServerIsShare(string name)
		{
			// True only when a backslash is left inside after trimming both ends: \\srv\docs\
			// becomes srv\docs and gives true, while \\srv\ becomes srv and gives false.
			return name.TrimStart('\\').TrimEnd('\\').IndexOf('\\') > 0;
		}

		public List<string> GetUserInput()
		{
			List<string> input = new List<string>();
			foreach (ServerShare share in ServerList)
				input.Add(share.enterName);
			return input;
		}

		public List<string> GetUniqueServers()
		{
			List<string> servers = new List<string>();
			foreach (ServerShare share in ServerList)
			{
				string server = ServerOf(share.enterName);
				if (!servers.Exists(delegate (string s) { return s.Equals(server, StringComparison.OrdinalIgnoreCase); }))
					servers.Add(server);
			}
			return servers;
		}

		public void RemoveOddServers(List<string> servers)
		{
			// Drops every entry, whether server or share, whose server matches one in the list,
			// ignoring case.
			ServerList.RemoveAll(delegate (ServerShare share)
			{
				return servers.Exists(delegate (string s) { return s.Equals(ServerOf(share.enterName), StringComparison.OrdinalIgnoreCase); });
			});
		}

		public ServerShare GetServerShareByName(string name)
		{
			// An exact match, ignoring case and trailing backslashes, returns at once; otherwise
			// the last server-only entry on the same server is kept. For \\srv\docs with entries
			// srv and \\srv\pub, the srv entry is returned; with neither entry present, the result
			// is null.
			ServerShare byServer = null;
			foreach (ServerShare share in ServerList)
			{
				if (share.enterName.TrimEnd('\\').Equals(name.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase))
					return share;
				if (!ServerIsShare(share.enterName) && ServerOf(share.enterName).Equals(ServerOf(name), StringComparison.OrdinalIgnoreCase))
					byServer = share;
			}
			return byServer;
		}

		/// <summary>
		/// The shares of the task on a server, as share names (the task's own shares of it, or all its shares).
		/// </summary>
		public string[] ServerShareToString(string server)
		{
			List<string> shares = new List<string>();
			foreach (ServerShare share in ServerList)
				if (ServerIsShare(share.enterName) && ServerOf(share.enterName).Equals(server, StringComparison.OrdinalIgnoreCase))
					shares.Add(share.enterName.TrimStart('\\').Substring(server.Length).Trim('\\'));
			// Only when the task names no share of the server are all its shares enumerated,
			// including hidden ones when useAdminShares is set. Each keeps the name after its last
			// backslash, and enumeration errors surface as NetShareEnumException.
			if (shares.Count == 0)
				shares.AddRange(new Shares(server, this).GetShares(useAdminShares, false, false, false).ConvertAll(delegate (string s) { return s.Substring(s.LastIndexOf('\\') + 1); }));
			return shares.ToArray();
		}

		public bool NeedCollectDumps()
		{
			return ProcMode != ProcessingMode.Scheduling;
		}

		public bool NeedProcessEventsOnly()
		{
			return ProcMode == ProcessingMode.Scheduling;
		}
	}
}
