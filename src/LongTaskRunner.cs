/*
 * Wraps one ScanReporter snapshot-processing run in the NetWrixLib.ILongTask interface, capturing
 * the range, time list, task info and server name when it is constructed. RunTask passes these to
 * ProcessSnapshots and then completes the optional progress bar. CancelTask sets a local flag that
 * IsCancelRequested reads, and also passes the cancellation on to the reporter.
 */
using System;
using System.Windows.Forms;

internal sealed class LongTaskRunner : NetWrixLib.ILongTask
{
	private NetWrixLib.ProgressBarF progressBar;
	private ScanReporter reporter;
	private System.Int32 lowerBound;
	private System.Int32 upperBound;
	private System.Collections.Generic.List<System.DateTime> timeCollection;
	private FSCRLib.CTaskInfo taskInfo;
	private System.Boolean cancelled = false;
	private System.String serverName = System.String.Empty;

	public LongTaskRunner(NetWrixLib.ProgressBarF p, ScanReporter reporter, System.Int32 currentPass, System.Int32 totalPasses, System.Int32 lowerBound, System.Int32 upperBound, System.Collections.Generic.List<System.DateTime> cTimeCollection, FSCRLib.CTaskInfo cTaskInfo, System.String serverName)
	{
		this.lowerBound = lowerBound;
		this.upperBound = upperBound;
		this.timeCollection = cTimeCollection;
		this.taskInfo = cTaskInfo;
		this.serverName = serverName;

		// The progress bar is optional: when p is null the field stays null and RunTask skips
		// completing it.
		if (p != null)
		{
			progressBar = p;
		}

		this.reporter = reporter;

		reporter.ItemsTotal = currentPass;
		reporter.ItemsDone = totalPasses;
	}

	public System.Boolean IsCancelRequested()
	{
		return this.cancelled;
	}

	public void RunTask()
	{
		reporter.ProcessSnapshots(this.lowerBound, this.upperBound, this.timeCollection, this.taskInfo, this.serverName);
		if (progressBar != null)
		{

			progressBar.Complete();
			// Clearing the field makes a repeated RunTask call skip Complete.
			progressBar = null;
		}
	}

	public void CancelTask()
	{
		this.cancelled = true;
		reporter.SetCancelled(true);
	}
}
