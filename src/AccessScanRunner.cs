/*
 * Runs a scan pass by creating a progress window, handing it to the reporter, and running a
 * LongTaskRunner inside that window. The caller learns afterwards whether the task was cancelled.
 */
using System;
using System.Collections.Generic;

using NetWrixLib;

using FSCRLib;

/// <summary>
/// Runs a scan as a long task behind the progress window
/// </summary>
internal static class AccessScanRunner
{
	internal static bool RunScan( ScanReporter reporter, int lowerBound, int upperBound, List<DateTime> dates, CTaskInfo oInfo, string serverName )
	{
		// A single scan is treated as pass 1 of 1.
		return RunScanWithProgress( reporter, 1, 1, lowerBound, upperBound, dates, oInfo, serverName );
	}

	internal static bool RunScanWithProgress( ScanReporter reporter, int currentPass, int totalPasses, int lowerBound, int upperBound, List<DateTime> dates, CTaskInfo oInfo, string serverName )
	{
		ProgressBarF progress = new ProgressBarF();
		// The reporter gets the same window the task reports to, so both update one progress
		// display.
		reporter.ProgressBar = progress;

		LongTaskRunner task = new LongTaskRunner( progress, reporter, currentPass, totalPasses, lowerBound, upperBound, dates, oInfo, serverName );
		progress.Do( task );

		// Read after progress.Do returns, so it reflects whether the task ended by cancellation.
		return task.IsCancelRequested();
	}
}
