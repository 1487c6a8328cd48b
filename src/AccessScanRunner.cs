using System;
using System.Collections.Generic;

using NetWrixLib;

using FSCRLib;

/// <summary>
/// Runs a scan as a long task behind the progress window
/// </summary>
internal static class AccessScanRunner
{
	internal static bool RunScan( ScanReporter reporter, int lowerBound, int upperBound, List<DateTime> dates, CTaskInfo oInfo, string strPath )
	{
		return RunScanWithProgress( reporter, 1, 1, lowerBound, upperBound, dates, oInfo, strPath );
	}

	internal static bool RunScanWithProgress( ScanReporter reporter, int currentPass, int totalPasses, int lowerBound, int upperBound, List<DateTime> dates, CTaskInfo oInfo, string strPath )
	{
		ProgressBarF progress = new ProgressBarF();
		reporter.ProgressBar = progress;

		LongTaskRunner task = new LongTaskRunner( progress, reporter, currentPass, totalPasses, lowerBound, upperBound, dates, oInfo, strPath );
		progress.Do( task );

		return task.IsCancelRequested();
	}
}
