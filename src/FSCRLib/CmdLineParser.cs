/*
 * Turns a CTaskInfo into one parameter line and back, and the line is kept as the scheduled task's
 * parameters. ToParamsLine writes every setting as /name:value and percent-escapes each value so
 * that no token holds a space. ParseParams splits the line on spaces and tabs, unescapes each
 * value and assigns the settings switch by switch. ParseParams reports failure by returning false
 * with the reason in CTaskInfo.strError, and ParseParamsProfile turns that into an
 * ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NetWrixLib.TaskScheduler;

namespace FSCRLib
{
	/// <summary>
	/// Reads and writes the task's parameter line: switches /name:value separated by spaces, values escaped with
	/// %XX (Uri.EscapeDataString), one /server switch a server or share (name;reports;server type).
	/// </summary>
	public static class CmdLineParser
	{
		/// <summary>
		/// Switches before a failing one are already assigned to info. ServerList is replaced only
		/// after the whole line has parsed, and settings with no switch keep their values.
		/// </summary>
		public static bool ParseParams(string line, ref CTaskInfo info)
		{
			if (string.IsNullOrEmpty(line) || line.Trim().Length == 0)
			{
				CTaskInfo.strError = "The task has no parameters.";
				return false;
			}
			try
			{
				List<CTaskInfo.ServerShare> servers = new List<CTaskInfo.ServerShare>();
				foreach (string token in line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
				{
					int colon = token.IndexOf(':');
					// The first colon ends the name and must be at index 2 or later, so /port:25
					// passes while /:25 and port:25 fail.
					if (!token.StartsWith("/") || colon < 2)
						throw new FormatException("Not a switch: " + token);
					// Names ignore case. A space inside a value must arrive as %20, because tokens
					// are split on whitespace.
					string name = token.Substring(1, colon - 1).ToLowerInvariant();
					string value = Uri.UnescapeDataString(token.Substring(colon + 1));
					switch (name)
					{
						case "server": servers.Add(ParseServer(value)); break;
						case "smtp": info.strSmtpServer = value; break;
						case "port": info.iSmtpPort = int.Parse(value); break;
						case "from": info.strMailFrom = value; break;
						case "to": info.strMailTo = value; break;
						case "auth": info.SmtpAuth = value == "1"; break;
						case "user": info.strSmtpUser = value; break;
						case "password": info.strSmtpPass = value; break;
						case "ssl": info.SmtpUseSSL = value == "1"; break;
						// Enum.Parse ignores case; an unknown name throws, which fails the whole
						// line.
						case "disposition": info.ReportDisposition = (EmailReportDisposition)Enum.Parse(typeof(EmailReportDisposition), value, true); break;
						case "savepath": info.strLocalSavePath = value; break;
						case "profile": info.profileName = value; break;
						// A positive month count turns history on; zero or less turns it off.
						case "history": info.iMonthsToSave = int.Parse(value); info.bSaveHistory = info.iMonthsToSave > 0; break;
						case "mode": info.ProcMode = (CTaskInfo.ProcessingMode)Enum.Parse(typeof(CTaskInfo.ProcessingMode), value, true); break;
						case "domain": info.strDomainName = value; break;
						case "adminshares": info.useAdminShares = value == "1"; break;
						default: throw new FormatException("Unknown switch: " + token);
					}
				}
				// A line without any /server switch is rejected, so a parsed task has at least one
				// entry.
				if (servers.Count == 0)
					throw new FormatException("No /server switch.");
				info.ServerList = servers;
				return true;
			}
			catch (Exception e)
			{
				CTaskInfo.strError = "Wrong task parameters: " + e.Message;
				System.Diagnostics.Trace.TraceError(CTaskInfo.strError);
				return false;
			}
		}

		/// <summary>
		/// The value has the form name;flags;type, and the last two fields are optional. For
		/// \\srv\docs;1010;EMC, changesReport and failtureAccessReport are on, the other two flags
		/// are off, and the type is EMC. Omitted fields keep the ServerShare defaults: only
		/// changesReport on, and type Windows2003.
		/// </summary>
		private static CTaskInfo.ServerShare ParseServer(string value)
		{
			string[] parts = value.Split(';');
			CTaskInfo.ServerShare share = new CTaskInfo.ServerShare(parts[0]);
			// An empty name or more than three fields is rejected.
			if (parts[0].Length == 0 || parts.Length > 3)
				throw new FormatException("Wrong server: " + value);
			if (parts.Length > 1)
			{
				// Trimming every 0 and 1 leaves nothing only when all four characters are 0 or 1.
				if (parts[1].Length != 4 || parts[1].Trim('0', '1').Length != 0)
					throw new FormatException("Wrong report flags: " + value);
				share.changesReport = parts[1][0] == '1';
				share.accessReport = parts[1][1] == '1';
				share.failtureAccessReport = parts[1][2] == '1';
				share.changesFailureReport = parts[1][3] == '1';
			}
			if (parts.Length > 2)
				share.ServerType = (ServerType)Enum.Parse(typeof(ServerType), parts[2], true);
			return share;
		}

		/// <summary>
		/// Writes the servers first, each with all three fields, then every other switch, all in
		/// the form ParseParams reads.
		/// </summary>
		public static string ToParamsLine(CTaskInfo info)
		{
			StringBuilder line = new StringBuilder();
			foreach (CTaskInfo.ServerShare s in info.ServerList)
				Append(line, "server", s.enterName + ";" + (s.changesReport ? "1" : "0") + (s.accessReport ? "1" : "0") +
					(s.failtureAccessReport ? "1" : "0") + (s.changesFailureReport ? "1" : "0") + ";" + s.ServerType);
			Append(line, "smtp", info.strSmtpServer);
			Append(line, "port", info.iSmtpPort.ToString());
			Append(line, "from", info.strMailFrom);
			Append(line, "to", info.strMailTo);
			Append(line, "auth", info.SmtpAuth ? "1" : "0");
			Append(line, "user", info.strSmtpUser);
			Append(line, "password", info.strSmtpPass);
			Append(line, "ssl", info.SmtpUseSSL ? "1" : "0");
			Append(line, "disposition", info.ReportDisposition.ToString());
			Append(line, "savepath", info.strLocalSavePath);
			Append(line, "profile", info.profileName);
			// History that is off is written as 0, which ParseParams reads back as off whatever
			// iMonthsToSave held.
			Append(line, "history", info.bSaveHistory ? info.iMonthsToSave.ToString() : "0");
			Append(line, "mode", info.ProcMode.ToString());
			Append(line, "domain", info.strDomainName);
			Append(line, "adminshares", info.useAdminShares ? "1" : "0");
			// Drops the space that follows the last switch.
			return line.ToString().TrimEnd();
		}

		private static void Append(StringBuilder line, string name, string value)
		{
			// A null value becomes an empty one, so a switch such as /to: is written with nothing
			// after it and parsed back as an empty string.
			line.Append('/').Append(name).Append(':').Append(Uri.EscapeDataString(value ?? string.Empty)).Append(' ');
		}

		/// <summary>
		/// Reads the task's parameter line kept for the profile (the scheduled task's parameters).
		/// </summary>
		public static void ParseParamsProfile(string profileKey, ref CTaskInfo info)
		{
			// CTaskInfo.strError still holds the reason parsing failed.
			if (!ParseParams(CScheduledTaskMaster.GetCmdLineParameters(), ref info))
				throw new ArgumentException("No parameters are kept for the profile " + profileKey);
		}

		/// <summary>
		/// Keeps the task's parameter line for the profile, as the scheduled task's parameters.
		/// </summary>
		public static void GetParamsLineProfile(CTaskInfo info)
		{
			CScheduledTaskMaster.SetCmdLineParameters(ToParamsLine(info));
		}
	}
}
