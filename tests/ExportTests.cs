/*
 * Exports change reports between two snapshots in two ways. The first starts the program with
 * /exportreport, as the scheduler would, and reads the changes kept by three audit runs. The
 * second uses ReportExportForm in export mode, which compares two share-analysis snapshots and
 * writes an MHT file.
 */
using System;
using System.IO;
using FSCRLib;
using Xunit;

public class ExportTests
{
	private static string Arg(string snapshot)
	{
		// Gives the snapshot time taken from its file path as the date, '#' and the time, so the
		// argument holds no space.
		return FSSnapFunctions.ParseDateTime(snapshot).ToString("yyyy-MM-dd#HH:mm:ss");
	}

	// The scheduled export as the scheduler starts it, after three audit runs over a changing share.
	[Fact]
	public void ScheduledExportListsTheChangesOfEveryStepBetweenTheTwoSnapshots()
	{
		string root = TestEnvironment.TempDir();
		string host = TestEnvironment.HostWithShares(root, "docs");
		string app = TestEnvironment.ProgramCopy(root, host);
		File.WriteAllText(Path.Combine(root, "docs", "first.txt"), "1");
		TestEnvironment.AuditRuns(app, delegate { File.WriteAllText(Path.Combine(root, "docs", "second.txt"), "2"); },
			delegate { File.Delete(Path.Combine(root, "docs", "first.txt")); });
		string profile = Path.Combine(host, "RepositoryFree", "Changes", "Default");
		string[] snapshots = Directory.GetFiles(Path.Combine(profile, "FS01"), "*.FSCR");
		// Name order is taken as time order, so [0] is the first run and [2] the last.
		Array.Sort(snapshots);
		string output = Path.Combine(root, "report.html");

		// The two steps between the first and last snapshots cover both the added and the removed
		// file. The next-to-last argument turns the Details column on when it is "1", as the
		// second export checks.
		TestEnvironment.Run(app, "/exportreport", Arg(snapshots[0]), Arg(snapshots[2]), output, "console", "FS01", profile, "0", "0");

		string report = File.ReadAllText(output);
		Assert.Contains("<td>Added</td><td>File</td><td>\\\\FS01\\docs\\second.txt</td>", report);
		Assert.Contains("<td>Removed</td><td>File</td><td>\\\\FS01\\docs\\first.txt</td>", report);
		Assert.DoesNotContain("<th>Details</th>", report);
		TestEnvironment.Run(app, "/exportreport", Arg(snapshots[0]), Arg(snapshots[2]), output, "console", "FS01", profile, "1", "0");
		Assert.Contains("<th>Details</th>", File.ReadAllText(output));
	}

	// Snapshots of the share analysis have no changes kept beside them: the export compares the two snapshots.
	[Fact]
	public void ExportBetweenSnapshotsWithoutKeptChangesComparesThemIntoAnMhtFile()
	{
		string root = TestEnvironment.TempDir();
		NetWrixLib.HostSettings.Folder = TestEnvironment.HostWithShares(root, "docs");
		CTaskInfo task = new CTaskInfo();
		task.strLocalSavePath = Path.Combine(root, "repository");
		task.ServerList.Add(new CTaskInfo.ServerShare("FS01"));
		AppStartup.TaskConfig = task;
		new SessionBatch(task).AnalyzeShares();
		// Keeps the two analyses more than a second apart, so their snapshots get different times.
		System.Threading.Thread.Sleep(1100);
		File.WriteAllText(Path.Combine(root, "docs", "added.txt"), "new");
		new SessionBatch(task).AnalyzeShares();
		var dates = FSSnapFunctions.GetAvailableSnapshotsByMO(task.strLocalSavePath, task.profileName, "FS01");
		string output = Path.Combine(root, "report.mht");

		task.ReportDisposition = EmailReportDisposition.EmailMHTM;
		// isExportMode is static: constructing the form in this mode does the export. It is reset
		// in finally so that later forms open normally.
		ReportExportForm.isExportMode = true;
		ReportExportForm.FromDate = dates[0];
		ReportExportForm.ToDate = dates[1];
		ReportExportForm.exportServerName = "FS01";
		ReportExportForm.exportFileName = output;
		ReportExportForm.defaultCompareIndex = 0;
		try
		{
			new ReportExportForm(task).Dispose();
		}
		finally
		{
			ReportExportForm.isExportMode = false;
		}

		string mht = File.ReadAllText(output);
		Assert.StartsWith("MIME-Version: 1.0", mht);
		// The MHT parts are split at blank lines. The third part is the Base64 HTML body, which
		// ends at the first '-': Base64 never uses that character, and the next boundary begins
		// there.
		string html = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(mht.Split(new string[] { "\r\n\r\n" }, StringSplitOptions.None)[2].Split('-')[0]));
		Assert.Contains("<td>Added</td><td>File</td><td>\\\\FS01\\docs\\added.txt</td>", html);
	}
}
