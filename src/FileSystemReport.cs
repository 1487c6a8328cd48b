using System;
using System.Collections.Generic;
using NetWrixLib;
using NetWrixLib.DataBase.FS;
using FSCRLib;

/// <summary>
/// The change report of one server between two snapshots: the changes, the accesses, and the report texts.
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

	private readonly string prevDumpPath;
	private readonly string currentDumpPath;
	private readonly CTaskInfo task;
	private FSChanges changes = new FSChanges();
	private string serverName = string.Empty;
	private bool accumulateTotals;
	private bool applyFilter = true;
	private bool hasPriorRun;
	private bool monitorOnly;

	public FileSystemReport(string prevDumpPath, string currentDumpPath, CTaskInfo info)
	{
		this.prevDumpPath = prevDumpPath;
		this.currentDumpPath = currentDumpPath;
		task = info;
	}

	public FileSystemReport(string currentDumpPath, CTaskInfo info) : this(string.Empty, currentDumpPath, info)
	{
	}

	public FSChanges ChangeResult() { return changes; }
	public void SetServerName(string name) { serverName = name; }
	public void SetAccumulateTotals(bool value) { accumulateTotals = value; }
	public void SetApplyFilter(bool value) { applyFilter = value; }
	public void SetHasPriorRun(bool value) { hasPriorRun = value; }
	public bool HasPriorRun() { return hasPriorRun; }
	public void SetMonitorOnly(bool value) { monitorOnly = value; }
	public bool IsMonitorOnly() { return monitorOnly; }

	public static void ResetTotals() { throw new NotImplementedException("FileSystemReport.ResetTotals (issue 5)"); }
	public void CollectChanges() { throw new NotImplementedException("FileSystemReport.CollectChanges (issue 5)"); }
	public void CollectAccesses() { throw new NotImplementedException("FileSystemReport.CollectAccesses (issue 6)"); }
	public void CountChangeTypes() { throw new NotImplementedException("FileSystemReport.CountChangeTypes (issue 5)"); }
	public void CountAccessResults() { throw new NotImplementedException("FileSystemReport.CountAccessResults (issue 5)"); }
	public void Generate(ref FSChanges changeSet, ref FSAccesses accesses) { throw new NotImplementedException("FileSystemReport.Generate (issue 5)"); }
	public void ReleaseDumps() { throw new NotImplementedException("FileSystemReport.ReleaseDumps (issue 5)"); }
	public bool IsAborted() { throw new NotImplementedException("FileSystemReport.IsAborted (issue 5)"); }
	public string BuildReportText() { throw new NotImplementedException("FileSystemReport.BuildReportText (issue 5)"); }
	public string AttachmentPath() { throw new NotImplementedException("FileSystemReport.AttachmentPath (issue 5)"); }
	public bool HasAttachment() { throw new NotImplementedException("FileSystemReport.HasAttachment (issue 5)"); }
	public List<string> Errors() { throw new NotImplementedException("FileSystemReport.Errors (issue 5)"); }
	public ReportStatus CurrentStatus() { throw new NotImplementedException("FileSystemReport.CurrentStatus (issue 5)"); }
	public string HeaderText() { throw new NotImplementedException("FileSystemReport.HeaderText (issue 5)"); }
	public string MailInfo() { throw new NotImplementedException("FileSystemReport.MailInfo (issue 5)"); }
	public string TableHeader() { throw new NotImplementedException("FileSystemReport.TableHeader (issue 5)"); }
	public string DetailRows() { throw new NotImplementedException("FileSystemReport.DetailRows (issue 5)"); }
	public string StatusText() { throw new NotImplementedException("FileSystemReport.StatusText (issue 5)"); }
	public string NotesText() { throw new NotImplementedException("FileSystemReport.NotesText (issue 5)"); }
	public string LogText() { throw new NotImplementedException("FileSystemReport.LogText (issue 5)"); }
	public string SummaryText() { throw new NotImplementedException("FileSystemReport.SummaryText (issue 5)"); }
	public string ConnectionInfo() { throw new NotImplementedException("FileSystemReport.ConnectionInfo (issue 5)"); }
	public void AppendTotalsSummary() { throw new NotImplementedException("FileSystemReport.AppendTotalsSummary (issue 5)"); }
}
