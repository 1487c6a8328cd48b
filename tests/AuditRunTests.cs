using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The audit run as the scheduler starts it: FSCR.exe with the task parameters, twice, mailing to a local sink.
public class AuditRunTests
{
	/// <summary>
	/// These fields are shared by every test, which works only because the assembly attribute above
	/// runs the tests one at a time.
	/// </summary>
	private static string root, app, docs, pub;

	private static SmtpSink Prepare(string extraExclusion)
	{
		root = TestEnvironment.TempDir();
		string host = TestEnvironment.HostWithShares(root, "docs", "public");
		app = TestEnvironment.ProgramCopy(root, host);
		if (extraExclusion != null)
			File.AppendAllText(Path.Combine(app, "exclude_paths.txt"), extraExclusion + "\n");
		docs = Path.Combine(root, "docs");
		pub = Path.Combine(root, "public");
		File.WriteAllText(Path.Combine(docs, "kept.txt"), "one");
		File.WriteAllText(Path.Combine(docs, "gone.txt"), "two");
		Directory.CreateDirectory(Path.Combine(pub, "locked"));
		Directory.CreateDirectory(Path.Combine(pub, "temp"));
		return new SmtpSink();
	}

	private static string[] Task(SmtpSink sink, string disposition)
	{
		return new string[] { "/server:FS01", "/smtp:127.0.0.1", "/port:" + sink.Port, "/to:admin@example.com", "/disposition:" + disposition };
	}

	// Snapshots are named by the second they are taken in.
	private static void ChangeTheShares()
	{
		// Without the wait, both runs could fall in the same second and their snapshots would
		// share a name.
		System.Threading.Thread.Sleep(1100);
		File.AppendAllText(Path.Combine(docs, "kept.txt"), " more");
		File.Delete(Path.Combine(docs, "gone.txt"));
		File.WriteAllText(Path.Combine(pub, "new.txt"), "new");
		File.WriteAllText(Path.Combine(pub, "temp", "scratch.txt"), "x");
		// chmod 700 drops the group and Everyone rights, so the folder's security descriptor
		// changes and the report lists it under Permissions.
		System.Diagnostics.Process.Start("chmod", "700 \"" + Path.Combine(pub, "locked") + "\"").WaitForExit();
	}

	[Fact]
	public void SecondRunMailsEachChangeWithItsDetails()
	{
		using (SmtpSink sink = Prepare(null))
		{
			TestEnvironment.Run(app, Task(sink, "Attach"));
			// The first run has nothing to compare against, and its mail says so.
			Assert.Contains("no previous snapshot of FS01", sink.Messages[0]);
			ChangeTheShares();
			TestEnvironment.Run(app, Task(sink, "Attach"));

			// The report is the next-to-last message, not the last.
			string report = sink.Messages[sink.Messages.Count - 2];
			Assert.Contains("Subject: File Server Change Reporter: change report", report);
			Assert.Contains("<td>Added</td><td>File</td><td>\\\\FS01\\public\\new.txt</td>", report);
			Assert.Contains("<td>Removed</td><td>File</td><td>\\\\FS01\\docs\\gone.txt</td>", report);
			Assert.Contains("<td>Modified</td><td>File</td><td>\\\\FS01\\docs\\kept.txt</td><td>whenChanged", report);
			// "one" is 3 bytes, and after the append "one more" is 8.
			Assert.Contains("size: 3 &rarr; 8", report);
			Assert.Contains("<td>Modified</td><td>Folder</td><td>\\\\FS01\\public\\locked</td><td>Permissions:", report);
		}
	}

	// FS02 beside FS01 in the share map.
	[Fact]
	public void TwoServersGiveOneTableWithTheRowsOfBoth()
	{
		using (SmtpSink sink = Prepare(null))
		{
			string data = Path.Combine(root, "data");
			Directory.CreateDirectory(data);
			File.AppendAllText(Path.Combine(root, "host", "Shares.txt"), "FS02\tdata\t" + data + "\n");
			string[] task = { "/server:FS01", "/server:FS02", "/smtp:127.0.0.1", "/port:" + sink.Port, "/to:admin@example.com" };
			TestEnvironment.Run(app, task);
			ChangeTheShares();
			File.WriteAllText(Path.Combine(data, "fs02.txt"), "x");
			TestEnvironment.Run(app, task);

			string report = sink.Messages[sink.Messages.Count - 2];
			// Only the first table is searched, so the rows of both servers must share it.
			string table = report.Substring(report.IndexOf("<table"));
			table = table.Substring(0, table.IndexOf("</table>"));
			Assert.Contains("\\\\FS01\\public\\new.txt", table);
			Assert.Contains("\\\\FS02\\data\\fs02.txt", table);
		}
	}

	// localhost is in the local directory (src/directory/start.sh) with a policy that audits changes; FS01 is not.
	[Fact]
	public void AuditProblemsOfOneServerLeaveTheNextServersReportWhole()
	{
		using (SmtpSink sink = Prepare(null))
		{
			string data = Path.Combine(root, "data");
			Directory.CreateDirectory(data);
			File.AppendAllText(Path.Combine(root, "host", "Shares.txt"), "localhost\tdata\t" + data + "\n");
			// Points this process at the program copy's host folder before WizardTests.Policy is
			// called.
			NetWrixLib.HostSettings.Folder = Path.Combine(root, "host");
			WizardTests.Policy(WizardTests.DefaultDomainPolicy, "1");
			// The domain argument is percent-encoded: %3A, %2F and %2C stand for ':', '/' and ',',
			// giving the host:port/base DN form.
			string[] task = { "/server:FS01", "/server:localhost", "/domain:localhost%3A3890%2Fdc%3Dfscr%2Cdc%3Dtest", "/smtp:127.0.0.1", "/port:" + sink.Port, "/to:admin@example.com", "/disposition:Link" };
			TestEnvironment.Run(app, task);
			ChangeTheShares();
			File.WriteAllText(Path.Combine(data, "new.txt"), "x");
			TestEnvironment.Run(app, task);

			string report = sink.Messages[sink.Messages.Count - 2];
			Assert.Contains("FS01: the audit settings are incomplete.", report);
			Assert.Contains("The report of localhost is in the attached file.", report);
		}
	}

	// The scheduled task's line says Scheduling: a run that saves changes leaves it to process the snapshots next.
	[Fact]
	public void RunThatSavesChangesSetsTheNextModeOfTheScheduledTask()
	{
		using (SmtpSink sink = Prepare(null))
		{
			string tasks = Path.Combine(root, "host", "ScheduledTasks.txt");
			// The task's stored line ends in /mode:Scheduling; after the SaveChanges run the same
			// line must carry /mode:ProcessSnapshots.
			File.WriteAllText(tasks, "File Server Change Reporter\t" + string.Join(" ", Task(sink, "Attach")) + " /mode:Scheduling\n");
			TestEnvironment.Run(app, string.Join(" ", Task(sink, "Attach")), "/mode:SaveChanges");
			Assert.Contains("/mode:ProcessSnapshots", File.ReadAllText(tasks));
		}
	}

	[Fact]
	public void ExcludedPathsAreLeftOut()
	{
		// The trailing * matches the temp folder and everything under it, so scratch.txt must not
		// appear.
		using (SmtpSink sink = Prepare("\\\\FS01\\public\\temp*"))
		{
			TestEnvironment.Run(app, Task(sink, "Attach"));
			ChangeTheShares();
			TestEnvironment.Run(app, Task(sink, "Attach"));

			string report = sink.Messages[sink.Messages.Count - 2];
			Assert.Contains("\\\\FS01\\public\\new.txt", report);
			Assert.DoesNotContain("\\\\FS01\\public\\temp", report);
		}
	}

	[Fact]
	public void AttachAndLinkDispositionsCarryTheReportFileOrItsZip()
	{
		using (SmtpSink sink = Prepare(null))
		{
			TestEnvironment.Run(app, Task(sink, "Attach"));
			ChangeTheShares();
			TestEnvironment.Run(app, Task(sink, "Attach"));
			Assert.Contains("name=ChangesReport.html", sink.Messages[sink.Messages.Count - 2]);

			// Waits for a new second again, so the third snapshot gets its own name.
			System.Threading.Thread.Sleep(1100);
			File.WriteAllText(Path.Combine(docs, "third.txt"), "3");
			TestEnvironment.Run(app, Task(sink, "Link"));
			string linked = sink.Messages[sink.Messages.Count - 2];
			Assert.Contains("name=ChangesReport.zip", linked);
		}
	}
}
