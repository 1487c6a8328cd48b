/*
 * Three audit runs give three snapshots of FS01. Each test then saves steps between chosen
 * snapshot indices into a file store and checks the files there. The static fields hold what
 * ThreeRunsAndAStore sets up, and each test calls it first. xUnit runs the tests of one class one
 * after another, so the tests do not overlap on these fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FSCRLib;
using NetWrixLib;
using Xunit;

// Changes to the database as the snapshot picker runs them: three audit runs, then the steps between the first and
// the last snapshot go to the store.
public class DatabaseTests
{
	private static string store;
	private static List<DateTime> snapshots;
	private static CTaskInfo task;

	/// <summary>
	/// The first delegate runs between the first and second runs, and the second between the second
	/// and third. So snapshots[1] is the first to see one.txt, and snapshots[2] the first to see
	/// two.txt.
	/// </summary>
	private static void ThreeRunsAndAStore()
	{
		string root = TestEnvironment.TempDir();
		string host = TestEnvironment.HostWithShares(root, "docs");
		string app = TestEnvironment.ProgramCopy(root, host);
		TestEnvironment.AuditRuns(app, delegate { File.WriteAllText(Path.Combine(root, "docs", "one.txt"), "1"); },
			delegate { File.WriteAllText(Path.Combine(root, "docs", "two.txt"), "2"); });
		HostSettings.Folder = host;
		task = new CTaskInfo();
		// RepositoryFree under the host is where the free-edition program copy keeps its
		// snapshots.
		task.strLocalSavePath = Path.Combine(host, "RepositoryFree");
		task.ServerList.Add(new CTaskInfo.ServerShare("FS01"));
		AppStartup.TaskConfig = task;
		snapshots = FSSnapFunctions.GetAvailableSnapshotsByMO(task.strLocalSavePath, AppStartup.GetProfileName(), "FS01");
		store = Path.Combine(root, "store");
		// The store is keyed by job name and profile; the version check must use the same key to
		// succeed.
		DB_Utils.SetStore(AppStartup.JobName + "\\" + AppStartup.GetProfileName(), store, false);
	}

	[Fact]
	public void EachStepBetweenTheChosenSnapshotsIsSavedBehindTheProgressWindow()
	{
		ThreeRunsAndAStore();
		Assert.True(DB_Utils.CheckDBVersionBeforeSaveProductChanges(MessageCaptions.GetDbType(), AppStartup.JobName + "\\" + AppStartup.GetProfileName(), AppStartup.DefaultWorkerLimit));
		ScanReporter reporter = new ScanReporter();

		// Indices 0 to 2 cover two steps, 0→1 and 1→2, and each step writes one file to the store.
		// The result tells whether the run was cancelled.
		bool cancelled = AccessScanRunner.RunScan(reporter, 0, 2, snapshots, task, "FS01");

		Assert.False(cancelled);
		string[] saved = Directory.GetFiles(store);
		Assert.Equal(2, saved.Length);
		// Directory.GetFiles gives no set order, so the two files are joined before searching.
		string all = File.ReadAllText(saved[0]) + File.ReadAllText(saved[1]);
		// Each saved line is tab-separated: a Change tag, the later snapshot's time in sortable
		// form, the server, the action, the object kind and the UNC path.
		Assert.Contains("Change\t" + snapshots[1].ToString("s") + "\tFS01\tAdded\tFile\t\\\\FS01\\docs\\one.txt", all);
		Assert.Contains("Change\t" + snapshots[2].ToString("s") + "\tFS01\tAdded\tFile\t\\\\FS01\\docs\\two.txt", all);
	}

	// The full edition compares a step whose snapshot has no changes kept beside it (as the share analysis leaves it).
	[Fact]
	public void OnlyTheChosenStepIsSavedAndAStepWithoutKeptChangesIsComparedInTheFullEdition()
	{
		ThreeRunsAndAStore();
		AccessScanRunner.RunScan(new ScanReporter(), 0, 1, snapshots, task, "FS01");
		string first = File.ReadAllText(Assert.Single(Directory.GetFiles(store)));
		Assert.DoesNotContain("two.txt", first);

		string dump = FSSnapFunctions.GetDumpDir(task.strLocalSavePath, AppStartup.GetProfileName(), "FS01");
		// Removing the changes file kept beside snapshots[2] leaves step 1→2 with nothing stored,
		// so that step must be computed by comparing the snapshots.
		File.Delete(Path.Combine(dump, FSSnapFunctions.ConstructFileName(snapshots[2]) + ".changes"));
		AppStartup.FullVersion = true;
		try
		{
			Assert.Empty(MessageBoxes.Closing(delegate { AccessScanRunner.RunScan(new ScanReporter(), 1, 2, snapshots, task, "FS01"); }));
		}
		finally
		{
			// FullVersion is static; it is reset here so that a failing assertion cannot leave
			// later tests in the full edition.
			AppStartup.FullVersion = false;
		}
		string[] saved = Directory.GetFiles(store);
		Assert.Equal(2, saved.Length);
		Assert.Contains("Change\t" + snapshots[2].ToString("s") + "\tFS01\tAdded\tFile\t\\\\FS01\\docs\\two.txt", File.ReadAllText(saved[0]) + File.ReadAllText(saved[1]));
	}

	[Fact]
	public void CancelStopsAfterTheStepUnderWayAndWithoutAStoreTheCheckSaysWhy()
	{
		ThreeRunsAndAStore();
		ScanReporter reporter = new ScanReporter();
		reporter.ProgressBar = new ProgressBarF();
		// Cancelled before processing starts, yet a single saved file shows the first step still
		// completed.
		reporter.ProgressBar.CancelTask();

		reporter.ProcessSnapshots(0, 2, snapshots, task, "FS01");

		Assert.True(reporter.GetCancelled());
		Assert.Single(Directory.GetFiles(store));
		// A key the store was never set for fails the check.
		Assert.False(DB_Utils.CheckDBVersionBeforeSaveProductChanges(MessageCaptions.GetDbType(), "Another product\\profile", AppStartup.DefaultWorkerLimit));
		Assert.Contains("No database store", DB_Utils.UncompatibleDB);
	}
}
