using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Text;
using NetWrixLib.DataBase.FS;
using FSCRLib;

/// <summary>
/// Sends a report by e-mail through the task's SMTP server: the HTML report in the body, and with the attach
/// disposition also as an attached HTML file; the files inserted (the zipped report, the warnings) as attachments.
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

	/// <summary>
	/// ConfigSnapshots shares the access subject; any other type gets its name appended.
	/// </summary>
	public static string Subject(ReportCompareType type)
	{
		switch (type)
		{
			case ReportCompareType.Changes: return "File Server Change Reporter: change report";
			case ReportCompareType.ConfigSnapshots:
			case ReportCompareType.Access: return "File Server Change Reporter: access report";
			case ReportCompareType.UnlicensedServersChanges: return "File Server Change Reporter: licence";
			default: return "File Server Change Reporter: " + type;
		}
	}

	public void SendReportByType(ReportCompareType type)
	{
		using (MailMessage message = new MailMessage())
		{
			// A blank sender becomes an address made from the lower-cased machine name.
			message.From = new MailAddress(string.IsNullOrEmpty(task.strMailFrom) ? "fscr@" + Environment.MachineName.ToLowerInvariant() + ".local" : task.strMailFrom);
			// Recipients may be separated by commas or semicolons; empty parts are dropped and
			// each one is trimmed.
			foreach (string to in task.strMailTo.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
				message.To.Add(to.Trim());
			// With no recipients it throws before anything is built or sent.
			if (message.To.Count == 0)
				throw new InvalidOperationException("The task has no e-mail recipients.");
			message.Subject = Subject(type);
			message.IsBodyHtml = true;
			// UTF-8 without a byte order mark.
			message.BodyEncoding = new UTF8Encoding(false);
			message.Body = body;
			// Only the Attach disposition sends the body a second time as an HTML file; its name
			// depends on whether the report is an access or a change report.
			if (task.ReportDisposition == EmailReportDisposition.Attach)
			{
				string name = StringTable.Get(type == ReportCompareType.ConfigSnapshots || type == ReportCompareType.Access ? 1212685046 : 1212684820);
				message.Attachments.Add(new Attachment(new MemoryStream(new UTF8Encoding(false).GetBytes(body)), name, "text/html"));
			}
			foreach (string file in files)
				message.Attachments.Add(new Attachment(new MemoryStream(File.ReadAllBytes(file)), Path.GetFileName(file)));
			using (SmtpClient client = new SmtpClient(task.strSmtpServer, task.iSmtpPort))
			{
				client.EnableSsl = task.SmtpUseSSL;
				// The password is kept encoded in the task and is decoded only into the
				// credential.
				if (task.SmtpAuth)
					client.Credentials = new NetworkCredential(task.strSmtpUser, NetWrixLib.AD_Utils.DecodeString(task.strSmtpPass));
				client.Send(message);
			}
		}
	}
}

public static class ReportPublisher
{
	// Builds the report of the export dialog.
	public static void Publish(FileSystemReport report)
	{
		FSChanges changes = null;
		FSAccesses accesses = null;
		// Both start as null, for Generate to fill through the references.
		report.Generate(ref changes, ref accesses);
	}
}

/// <summary>
/// A named set of changes and accesses at one stage of the run (traced), and the access mask of the events that make
/// changes, which the event filter keeps.
/// </summary>
public sealed class ChangeSet
{
	private readonly string name;
	private int changeCount;
	private int accessCount;

	public ChangeSet(string name)
	{
		this.name = name;
	}

	public void AddChanges(FSChanges value)
	{
		// The counts add up over calls, so each trace line gives the running total of this set.
		changeCount += value.changes.Count;
		System.Diagnostics.Trace.TraceInformation(name + ": " + changeCount + " changes");
	}

	public void AddAccesses(FSAccesses value)
	{
		accessCount += value.changes.Count;
		System.Diagnostics.Trace.TraceInformation(name + ": " + accessCount + " accesses");
	}

	public string GetChangingAccesses()
	{
		// The eight values are joined with commas and no spaces.
		return string.Join(",", new string[] { StringTable.Get(1212693545), StringTable.Get(1212693681), StringTable.Get(1212693746), StringTable.Get(1212693757),
			StringTable.Get(1212693736), StringTable.Get(1212693723), StringTable.Get(1212693511), StringTable.Get(1212693524) });
	}
}

public sealed class ChangeStore
{
	private readonly CTaskInfo task;

	public ChangeStore(CTaskInfo task)
	{
		this.task = task;
	}

	/// <summary>
	/// The domains of the accounts named in the period's event files, each with its DNS name: the task's domain's
	/// where that name's first label is the domain, else the name as the events give it. Empty with no event.
	/// </summary>
	public Hashtable GetDomainDNS(List<string> logNames)
	{
		Hashtable domains = new Hashtable(StringComparer.OrdinalIgnoreCase);
		string taskDomain = task.strDomainName ?? string.Empty;
		// When the domain has a slash after its first character, only the part after the slash
		// goes through DnsName; otherwise the domain is used as it is.
		string dnsName = taskDomain.IndexOf('/') > 0 ? NetWrixLib.ADChangeSecure.DnsName(taskDomain.Substring(taskDomain.IndexOf('/') + 1)) : taskDomain;
		foreach (string logName in logNames)
			foreach (string line in File.ReadAllLines(logName))
			{
				// Every line is read as a Windows2003 record, whatever the server's kind.
				ChangeRecord record = new ChangeRecord(line, ServerType.Windows2003);
				if (!string.IsNullOrEmpty(record.OwnerName))
					domains[record.OwnerName] = dnsName.StartsWith(record.OwnerName + ".", StringComparison.OrdinalIgnoreCase) ? dnsName : record.OwnerName;
			}
		return domains;
	}
}

public sealed class ShareChangeProcessor
{
	private readonly CTaskInfo task;

	public ShareChangeProcessor(CTaskInfo task)
	{
		this.task = task;
	}

	/// <summary>
	/// Drops the details whose old and new values are the same, and the modified objects left without details.
	/// </summary>
	public static void FilterChangeDetails(FSChanges changes)
	{
		// Both loops run backwards, so RemoveAt never skips an element.
		for (int i = changes.changes.Count - 1; i >= 0; i--)
		{
			FSChangeElem change = (FSChangeElem)changes.changes[i];
			for (int d = change.arrDetails.Count - 1; d >= 0; d--)
			{
				FSChangeDetails detail = (FSChangeDetails)change.arrDetails[d];
				// Values equal except for case count as unchanged.
				if (string.Equals(detail.strOldVal, detail.strNewVal, StringComparison.OrdinalIgnoreCase))
					change.arrDetails.RemoveAt(d);
			}
			// Only a Modified object is dropped when left without details; other change types
			// stay.
			if (change.ctChangeType == NetWrixLib.DataBase.ChangeType.Modified && change.arrDetails.Count == 0)
				changes.changes.RemoveAt(i);
		}
	}

	/// <summary>
	/// Gives each access the UNC path of its object through the shares of the server (the task's nodes); an access
	/// outside every share moves from result to filtered.
	/// </summary>
	public void RemapSharePaths(ref ArrayList filtered, ref ArrayList result, string replDN, string changesPath)
	{
		List<FSCRLib.ShareAnalysis.Node> nodes = task.NodeList;
		// Nodes built here are used for this call only and are not kept in the task.
		if (nodes.Count == 0)
		{
			FSCRLib.ShareAnalysis.ShareHelper helper = new FSCRLib.ShareAnalysis.ShareHelper();
			nodes = helper.BuildNodeList(helper.BuildSharePaths(task.GetUserInput(), new List<string>()));
		}
		for (int i = result.Count - 1; i >= 0; i--)
		{
			FSAccessElem access = (FSAccessElem)result[i];
			string local = access.strObjectPath_Local.TrimEnd('/', '\\');
			foreach (FSCRLib.ShareAnalysis.Node node in nodes)
			{
				string root = node.LocalPath.TrimEnd('/', '\\');
				// Each node must match the server, have a non-empty root, and match the path
				// exactly or at a separator, so "D:\Data2" never falls under "D:\Data".
				if (node.Server.Equals(replDN, StringComparison.OrdinalIgnoreCase) && root.Length > 0 &&
					(string.Equals(local, root, StringComparison.OrdinalIgnoreCase) || local.StartsWith(root + "/", StringComparison.OrdinalIgnoreCase) || local.StartsWith(root + "\\", StringComparison.OrdinalIgnoreCase)))
				{
					// Example: server "FS1", share "Docs", root "D:\Data" turn "D:\Data\a/b.txt"
					// into "\\FS1\Docs\a\b.txt". The first matching node wins, so node order
					// matters.
					access.strObjectPath = "\\\\" + node.Server + "\\" + node.Share + local.Substring(root.Length).Replace('/', '\\');
					break;
				}
			}
			// An access whose strObjectPath was already set stays in result even when no node
			// matched.
			if (string.IsNullOrEmpty(access.strObjectPath))
			{
				filtered.Add(access);
				result.RemoveAt(i);
			}
		}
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

	private string copy;

	// A copy of the event file to parse, so that the repository may rotate the file meanwhile.
	public string CopyForParsing()
	{
		// A fresh GUID folder keeps the copy's name unique, so File.Copy never meets an existing
		// file.
		string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		copy = Path.Combine(folder, Path.GetFileName(path));
		File.Copy(path, copy);
		return copy;
	}

	public void DeleteCopy()
	{
		// This deletes the whole temporary folder; nothing happens when no copy was made.
		if (copy != null)
			Directory.Delete(Path.GetDirectoryName(copy), true);
	}
}
