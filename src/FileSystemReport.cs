/*
 * Builds one server's report between two snapshots and renders it as HTML pieces. The caller sets
 * the options and fills the report through CollectChanges and CollectAccesses; Generate collects
 * the changes itself when nobody did. Generate then filters, counts, renders the rows and writes a
 * report file for the Link and MHT dispositions. The text methods return the header, server info,
 * table head, rows, closing tag and totals, which the caller concatenates. compareType decides
 * whether changes or accesses are listed and whether change rows carry details. The cross-report
 * totals and the attachment folder are static, so every instance in the process shares them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NetWrixLib;
using NetWrixLib.DataBase;
using NetWrixLib.DataBase.FS;
using FSCRLib;

/// <summary>
/// The report of one server between two snapshots: the changes (through ChangeComparer), the accesses (from the
/// security events), and the HTML texts SnapshotReportWriter assembles into the mail. With the link disposition the
/// details go to an attachment file, one table row a line; with the MHT disposition to an MHT file.
/// </summary>
public sealed class FileSystemReport
{
	public FSAccesses accessSet = new FSAccesses();
	public ReportCompareType compareType = ReportCompareType.Changes;
	public bool isFullScan;
	public ProgressBarF progressBar;
	public DateTime rangeStart;
	public DateTime rangeEnd;
	public ProductWorkingType workingType;

	/// <summary>
	/// These sum the counts of every report with accumulateTotals set; only ResetTotals clears
	/// them.
	/// </summary>
	private static int totalAdded, totalRemoved, totalModified, totalSuccess, totalFailure;
	private static string attachmentFolder;

	private readonly string prevDumpPath;
	private readonly string currentDumpPath;
	private readonly CTaskInfo task;
	private FSChanges changes = new FSChanges();
	private readonly List<string> errors = new List<string>();
	private string serverName = string.Empty;
	private string attachmentPath = string.Empty;
	private string detailRows = string.Empty;
	private bool accumulateTotals;
	private bool applyFilter;
	private bool hasPriorRun;
	private bool monitorOnly;
	private bool collected;
	private bool aborted;
	/// <summary>
	/// This report's own counts, recomputed from scratch by CountLocal.
	/// </summary>
	private int added, removed, modified, success, failure;

	public FileSystemReport(string prevDumpPath, string currentDumpPath, CTaskInfo info)
	{
		// Null paths become empty, so the Length checks below need no null tests.
		this.prevDumpPath = prevDumpPath ?? string.Empty;
		this.currentDumpPath = currentDumpPath ?? string.Empty;
		task = info;
	}

	public FileSystemReport(string profileName, CTaskInfo info) : this(string.Empty, string.Empty, info)
	{
		// This report has no snapshot paths and is marked collected, so Generate does not try to
		// compare.
		collected = true;
	}

	public FSChanges ChangeResult() { return changes; }
	public void SetServerName(string name) { serverName = name; changes.strServerName = name; }
	public void SetAccumulateTotals(bool value) { accumulateTotals = value; }
	public void SetApplyFilter(bool value) { applyFilter = value; }
	public void SetHasPriorRun(bool value) { hasPriorRun = value; }
	public bool HasPriorRun() { return hasPriorRun; }
	public void SetMonitorOnly(bool value) { monitorOnly = value; }
	public bool IsMonitorOnly() { return monitorOnly; }
	public List<string> Errors() { return errors; }
	public bool IsAborted() { return aborted; }
	public string AttachmentPath() { return attachmentPath; }

	// The export's "Changes" lists the changes without their details.
	private bool WithDetails
	{
		// TableHeader and ChangeRows both read this, so the Details column appears in both of them
		// or in neither.
		get { return compareType != ReportCompareType.Actions; }
	}

	private bool IsAccessReport
	{
		// Six of the thirteen compare types make an access report; the other seven list changes.
		get { return compareType == ReportCompareType.Access || compareType == ReportCompareType.ConfigSnapshots || compareType == ReportCompareType.ADChangesWithDetails || compareType == ReportCompareType.AddAfterChange || compareType == ReportCompareType.RemoveBeforeChange || compareType == ReportCompareType.Overview; }
	}

	/// <summary>
	/// Call this before the reports of one mail so that its totals start from zero.
	/// </summary>
	public static void ResetTotals()
	{
		totalAdded = totalRemoved = totalModified = totalSuccess = totalFailure = 0;
	}

	/// <summary>
	/// Compares the previous snapshot with the current one; the first snapshot of a server has nothing to compare.
	/// </summary>
	public void CollectChanges()
	{
		// Set first, so Generate does not collect again even when there is nothing to compare.
		collected = true;
		if (prevDumpPath.Length == 0 || !File.Exists(prevDumpPath) || !File.Exists(currentDumpPath))
			return;
		ChangeComparer comparer = new ChangeComparer(task);
		comparer.ProgressBar = progressBar;
		try
		{
			// An ApplicationException marks the report aborted and keeps its message; any other
			// exception propagates.
			changes = comparer.CompareWithAccesses(prevDumpPath, currentDumpPath, currentDumpPath, accessSet, changes);
		}
		catch (ApplicationException e)
		{
			aborted = true;
			errors.Add(e.Message);
		}
		// The comparer returns the set that replaces changes, so the server name is set on that
		// set again.
		changes.strServerName = serverName;
		// WhenChanged is read as UTC in the form yyyy-MM-dd HH:mm:ss; a value in any other format
		// leaves when at DateTime.MinValue.
		foreach (FSChangeElem change in changes.changes)
			DateTime.TryParseExact(change.WhenChanged, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture,
				System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out change.when);
	}

	/// <summary>
	/// Loads the accesses of the server's event files (beside the current snapshot) of the period between the two
	/// snapshots.
	/// </summary>
	public void CollectAccesses()
	{
		// Needs a previous snapshot path and an existing current snapshot; the event files are
		// looked up in the current snapshot's folder.
		if (prevDumpPath.Length == 0 || !File.Exists(currentDumpPath))
			return;
		string folder = Path.GetDirectoryName(currentDumpPath);
		List<string> events = RepositoryLib.Repository.GetEventLogNames(folder, TimeOf(prevDumpPath, DateTime.MinValue), TimeOf(currentDumpPath, DateTime.MaxValue));
		AccessEventLoader loader = new AccessEventLoader(currentDumpPath, task);
		loader.progressBar = progressBar;
		try
		{
			// Entries are added to any already in accessSet, so a second call adds them again.
			accessSet.changes.AddRange(loader.LoadEntries(events, folder));
		}
		catch (ApplicationException e)
		{
			aborted = true;
			errors.Add(e.Message);
		}
	}

	private void CountLocal()
	{
		// Change types other than Added, Removed and Modified are not counted, and every access
		// that is not a Failure counts as a success.
		added = removed = modified = success = failure = 0;
		foreach (FSChangeElem change in changes.changes)
		{
			if (change.ctChangeType == ChangeType.Added) added++;
			else if (change.ctChangeType == ChangeType.Removed) removed++;
			else if (change.ctChangeType == ChangeType.Modified) modified++;
		}
		foreach (FSAccessElem access in accessSet.changes)
		{
			if (access.etEventType == EventType.Failure) failure++;
			else success++;
		}
	}

	// The time of a snapshot or event file by its name; a file named otherwise leaves that end of the period open.
	private static DateTime TimeOf(string dumpPath, DateTime open)
	{
		// Only these two exceptions fall back; any other exception from ParseFileName propagates.
		try
		{
			return RepositoryLib.Repository.ParseFileName(dumpPath);
		}
		catch (FormatException)
		{
			return open;
		}
		catch (ArgumentException)
		{
			return open;
		}
	}

	// Both reports of a server share one access set: each adds to the totals only what it lists.
	public void CountChangeTypes()
	{
		// Each call adds this report's counts to the totals again, so it is meant to run once per
		// report.
		CountLocal();
		if (accumulateTotals && !IsAccessReport)
		{
			totalAdded += added;
			totalRemoved += removed;
			totalModified += modified;
		}
	}

	public void CountAccessResults()
	{
		CountLocal();
		// Mirrors CountChangeTypes for the success and failure totals, which are counted only for
		// access reports.
		if (accumulateTotals && IsAccessReport)
		{
			totalSuccess += success;
			totalFailure += failure;
		}
	}

	/// <summary>
	/// Builds the report: collects the changes if nobody did, filters them when asked, renders the rows and, for the
	/// link and MHT dispositions, writes the report file. The refs receive the report's changes and accesses.
	/// </summary>
	public void Generate(ref FSChanges changeSet, ref FSAccesses accesses)
	{
		// Access reports never collect here, so their accesses must come from CollectAccesses
		// before Generate runs.
		if (!collected && !IsAccessReport)
			CollectChanges();
		// Filtering comes before counting and rendering, so the counts and the rows describe the
		// filtered lists.
		if (applyFilter)
			ApplyFilters();
		CountLocal();
		detailRows = IsAccessReport ? AccessRows() : ChangeRows();
		// A Link report with no rows writes no file and gets no attachment, while the MHT file is
		// written even when there are no rows.
		if (HasAttachment())
			WriteAttachment();
		else if (task.ReportDisposition == EmailReportDisposition.EmailMHTM)
			WriteMht();
		changeSet = changes;
		accesses = accessSet;
	}

	private void ApplyFilters()
	{
		// The changes are filtered in place first; accessSet is touched only by
		// FilterExcludedAccesses at the end.
		ChangeComparer comparer = new ChangeComparer(task);
		new ChangeFilter(StringTable.Get(1212708201)).ProcessChanges(changes.changes);
		comparer.FilterExcludedChanges(changes);
		ShareChangeProcessor.FilterChangeDetails(changes);
		comparer.TranslatePropertyNames(changes);
		comparer.FilterExcludedAccesses(accessSet);
	}

	public void ReleaseDumps()
	{
		// The caches are static on ChangeComparer, so clearing them drops them for every comparer
		// in the process.
		ChangeComparer.LeftEntryCache = null;
		ChangeComparer.RightEntryCache = null;
	}

	public bool HasAttachment()
	{
		// This is meaningful only after Generate has filled detailRows; before that it is false.
		return task.ReportDisposition == EmailReportDisposition.Link && detailRows.Length > 0;
	}

	public ReportStatus CurrentStatus()
	{
		// Errors outrank warnings: an aborted or failed report is Error even when hasPriorRun or
		// monitorOnly is set.
		if (errors.Count > 0 || aborted)
			return ReportStatus.Error;
		if (hasPriorRun || monitorOnly)
			return ReportStatus.Warning;
		return ReportStatus.Success;
	}

	private static string Html(string text)
	{
		// Null becomes an empty string before encoding.
		return System.Net.WebUtility.HtmlEncode(text ?? string.Empty);
	}

	private string Who(FSChangeElem change)
	{
		List<string> who = new List<string>();
		// Collects the distinct users of non-failure accesses to the same path, ignoring case and
		// trailing slashes, in first-seen order. For example, accesses by A, B and A on
		// \\srv\docs\a.txt give A, B.
		foreach (FSAccessElem access in accessSet.changes)
			if (access.etEventType != EventType.Failure && !who.Contains(access.WhoChanged) &&
				string.Equals(Funcs.RemoveTrailingSlash(access.strObjectPath), Funcs.RemoveTrailingSlash(change.strObjectPath), StringComparison.OrdinalIgnoreCase))
				who.Add(access.WhoChanged);
		return string.Join(", ", who.ToArray());
	}

	private string ChangeRows()
	{
		StringBuilder rows = new StringBuilder();
		ArrayList sorted = new ArrayList(changes.changes);
		sorted.Sort(new ChangeTimeComparer());
		// The columns match TableHeader: change, object type, object, details when WithDetails is
		// set, who and when. The change type is written as its ToString text.
		foreach (FSChangeElem change in sorted)
			rows.Append("<tr><td>").Append(change.ctChangeType).Append("</td><td>").Append(Html(change.strObjectType)).Append("</td><td>")
				.Append(Html(change.strObjectPath)).Append(WithDetails ? "</td><td>" + Details(change) : string.Empty).Append("</td><td>").Append(Html(Who(change)))
				.Append("</td><td>").Append(Html(change.WhenChanged)).Append("</td></tr>").Append(Environment.NewLine);
		return rows.ToString();
	}

	private static string Details(FSChangeElem change)
	{
		StringBuilder details = new StringBuilder();
		ArrayList sortedDetails = new ArrayList(change.arrDetails);
		sortedDetails.Sort(new ChangeDetailsComparer());
		// One line per property, in the form name: old → new.
		foreach (FSChangeDetails detail in sortedDetails)
			details.Append(Html(detail.strPropName)).Append(": ").Append(Html(detail.strOldVal)).Append(" &rarr; ").Append(Html(detail.strNewVal)).Append("<br/>");
		return details.ToString();
	}

	private string AccessRows()
	{
		StringBuilder rows = new StringBuilder();
		// The accesses are sorted in a separate list, so the order of accessSet itself stays
		// unchanged.
		List<FSAccessElem> sorted = new List<FSAccessElem>((FSAccessElem[])accessSet.changes.ToArray(typeof(FSAccessElem)));
		sorted.Sort(new AccessElemComparer());
		foreach (FSAccessElem access in sorted)
		{
			List<DateTime> when = access.GetWhenAccessedList();
			when.Sort();
			// Each access's times are sorted and printed as they are, with no time-zone
			// conversion.
			List<string> times = when.ConvertAll(delegate (DateTime d) { return d.ToString("yyyy-MM-dd HH:mm:ss"); });
			// The object falls back to the local path when the UNC path is empty, and the Access
			// column always reads Delete.
			rows.Append("<tr><td>").Append(access.etEventType == EventType.Failure ? "Failure" : "Success").Append("</td><td>")
				.Append(Html(access.strObjectType)).Append("</td><td>").Append(Html(string.IsNullOrEmpty(access.strObjectPath) ? access.strObjectPath_Local : access.strObjectPath))
				.Append("</td><td>Delete</td><td>").Append(Html(access.WhoChanged)).Append("</td><td>").Append(string.Join(", ", times.ToArray()))
				.Append("</td></tr>").Append(Environment.NewLine);
		}
		return rows.ToString();
	}

	private string Period()
	{
		// Snapshot times, parsed as UTC from the file names, are shown in local time. Otherwise
		// the range fields are shown as they were set, provided either one is set; with neither,
		// MailInfo omits the period.
		if (prevDumpPath.Length > 0 && currentDumpPath.Length > 0)
			return FSSnapFunctions.ParseDateTime(prevDumpPath).ToLocalTime() + " - " + FSSnapFunctions.ParseDateTime(currentDumpPath).ToLocalTime();
		if (rangeStart != DateTime.MinValue || rangeEnd != DateTime.MinValue)
			return rangeStart + " - " + rangeEnd;
		return string.Empty;
	}

	public string HeaderText()
	{
		string kind = IsAccessReport ? "Access report" : "Change report";
		List<string> notes = new List<string>();
		if (monitorOnly)
			notes.Add("the audit settings of some shares of " + Html(serverName) + " are incomplete");
		if (hasPriorRun)
			notes.Add("no previous snapshot of " + Html(serverName) + " to compare with");
		if (errors.Count > 0)
			notes.Add("errors on " + Html(serverName));
		// With no notes the title ends in "of File Server Change Reporter"; otherwise the notes
		// follow a colon, joined by semicolons.
		return "<h3>" + kind + (notes.Count > 0 ? ": " + string.Join("; ", notes.ToArray()) : " of File Server Change Reporter") + "</h3>" + Environment.NewLine;
	}

	public string MailInfo()
	{
		return "<p>Server: " + Html(serverName) + (Period().Length > 0 ? "<br/>Period: " + Html(Period()) : string.Empty) + "</p>" + Environment.NewLine;
	}

	public string TableHeader()
	{
		return IsAccessReport
			? "<table border=\"1\"><tr><th>Result</th><th>Object type</th><th>Object</th><th>Access</th><th>Who</th><th>When</th></tr>" + Environment.NewLine
			: "<table border=\"1\"><tr><th>Change</th><th>Object type</th><th>Object</th>" + (WithDetails ? "<th>Details</th>" : string.Empty) + "<th>Who</th><th>When</th></tr>" + Environment.NewLine;
	}

	public string DetailRows()
	{
		return detailRows;
	}

	public string StatusText()
	{
		if (CurrentStatus() == ReportStatus.Error)
			return "<p>" + Html(serverName) + ": " + Html(string.Join("; ", errors.ToArray())) + "</p>" + Environment.NewLine;
		// Outside errors, hasPriorRun selects the first-snapshot text and anything else selects
		// the audit-settings text.
		return "<p>" + Html(serverName) + ": " + (hasPriorRun ? "this is the first snapshot; there is no previous snapshot to compare with." : "the audit settings are incomplete.") + "</p>" + Environment.NewLine;
	}

	public string NotesText()
	{
		return HasAttachment()
			? "<p>The report of " + Html(serverName) + " is in the attached file.</p>" + Environment.NewLine
			: "<p>No " + (IsAccessReport ? "accesses" : "changes") + " on " + Html(serverName) + ".</p>" + Environment.NewLine;
	}

	// Closes the table that the rows of every server of the mail went into.
	public string LogText()
	{
		return "</table>" + Environment.NewLine;
	}

	private string totalsSummary = string.Empty;

	public void AppendTotalsSummary()
	{
		// Accumulating reports show the running totals of all reports counted so far; other
		// reports show their own counts from the last CountLocal.
		totalsSummary = IsAccessReport
			? "<p>Accesses: " + (accumulateTotals ? totalSuccess : success) + " successful, " + (accumulateTotals ? totalFailure : failure) + " failed.</p>"
			: "<p>Added: " + (accumulateTotals ? totalAdded : added) + ", removed: " + (accumulateTotals ? totalRemoved : removed) + ", modified: " + (accumulateTotals ? totalModified : modified) + ".</p>";
		totalsSummary += Environment.NewLine;
	}

	public string SummaryText()
	{
		return totalsSummary;
	}

	public string ConnectionInfo()
	{
		return "<p>Generated by File Server Change Reporter on " + Html(Environment.MachineName) + " at " + DateTime.Now + ".</p>" + Environment.NewLine;
	}

	/// <summary>
	/// The report text of the export dialog: title, period, rows and totals.
	/// </summary>
	public string BuildReportText()
	{
		AppendTotalsSummary();
		// Refreshes the totals line first; WriteMht also uses this text.
		return HeaderText() + MailInfo() + TableHeader() + DetailRows() + LogText() + SummaryText();
	}

	private static string AttachmentFolder()
	{
		// One randomly named temp folder per process, created on first use and shared by every
		// attachment.
		if (attachmentFolder == null)
		{
			attachmentFolder = Path.Combine(Path.GetTempPath(), "FSCR-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(attachmentFolder);
		}
		return attachmentFolder;
	}

	// The first line holds the head of the table; each following line is one row (appended reports skip the head).
	private void WriteAttachment()
	{
		attachmentPath = Path.Combine(AttachmentFolder(), Guid.NewGuid().ToString("N") + ".html");
		// The rows follow the opening tags, with no closing table, body or html tag.
		File.WriteAllText(attachmentPath, "<html><head><meta charset=\"utf-8\"></head><body>" + TableHeader() + detailRows, Encoding.UTF8);
	}

	private void WriteMht()
	{
		attachmentPath = Path.Combine(AttachmentFolder(), Guid.NewGuid().ToString("N") + ".mht");
		// The whole report is wrapped as a single-part multipart/related MHTML message under a
		// random boundary. The HTML is base64-encoded with line breaks, so ASCII covers every byte
		// of the file.
		string html = "<html><head><meta charset=\"utf-8\"></head><body>" + BuildReportText() + "</body></html>";
		string boundary = "----=_FSCR_" + Guid.NewGuid().ToString("N");
		StringBuilder mht = new StringBuilder();
		mht.Append("MIME-Version: 1.0\r\nContent-Type: multipart/related; type=\"text/html\"; boundary=\"").Append(boundary).Append("\"\r\n\r\n");
		mht.Append("--").Append(boundary).Append("\r\nContent-Type: text/html; charset=\"utf-8\"\r\nContent-Transfer-Encoding: base64\r\nContent-Location: report.html\r\n\r\n");
		mht.Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(html), Base64FormattingOptions.InsertLineBreaks)).Append("\r\n");
		mht.Append("--").Append(boundary).Append("--\r\n");
		File.WriteAllText(attachmentPath, mht.ToString(), Encoding.ASCII);
	}
}
