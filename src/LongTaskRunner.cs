using System;
using System.Windows.Forms;

internal sealed class LongTaskRunner : NetWrixLib.ILongTask
{
	private NetWrixLib.ProgressBarF progressBar;
	private ScanReporter reporter;
	private System.Int32 filesCount;
	private System.Int32 filesProcessed;
	private System.Collections.Generic.List<System.DateTime> timeCollection;
	private FSCRLib.CTaskInfo taskInfo;
	private System.Boolean cancelled = false;
	private System.String outPath = System.String.Empty;

	public LongTaskRunner(NetWrixLib.ProgressBarF p, ScanReporter reporter, System.Int32 cAccountsCount, System.Int32 cAccountsProcessed, System.Int32 cFilesCount, System.Int32 cFilesProcessed, System.Collections.Generic.List<System.DateTime> cTimeCollection, FSCRLib.CTaskInfo cTaskInfo, System.String out_path)
	{
		this.filesCount = cFilesCount;
		this.filesProcessed = cFilesProcessed;
		this.timeCollection = cTimeCollection;
		this.taskInfo = cTaskInfo;
		this.outPath = out_path;

		if (p != null)
		{
			progressBar = p;
		}

		this.reporter = reporter;

		reporter.ItemsTotal = cAccountsCount;
		reporter.ItemsDone = cAccountsProcessed;
	}

	public System.Boolean IsCancelRequested()
	{
		return this.cancelled;
	}

	public void RunTask()
	{
		reporter.ProcessSnapshots(this.filesCount, this.filesProcessed, this.timeCollection, this.taskInfo, this.outPath);
		if (progressBar != null)
		{

			progressBar.Complete();
			progressBar = null;
		}
	}

	public void CancelTask()
	{
		this.cancelled = true;
		reporter.SetCancelled(true);
	}
}
