/*
 * Tests the checks that decide whether a share's audit settings leave gaps in the reports, and the
 * wizard that shows their results. LocalhostTask builds a host folder whose share map serves
 * server localhost and points the task's domain at a local directory. Policy then writes audit
 * templates into that same host folder, so it must run after LocalhostTask has set
 * HostSettings.Folder. The tests change policies, the directory address and the shares, and read
 * what Shares.ListAuditProblemShares returns. The wizard test drives the private buttons through
 * reflection.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using FSCRLib;
using Xunit;

// The audit configuration checks against the local directory (src/directory/start.sh, port 3890): the server
// localhost of the domain fscr.test gets the Default Domain Policy and the file servers' policy.
public class WizardTests
{
	/// <summary>
	/// Internal so that other test classes can write this policy too.
	/// </summary>
	internal const string DefaultDomainPolicy = "{31B2F340-016D-11D2-945F-00C04FB984F9}";
	private const string FileServersPolicy = "{6AC1786C-016F-11D2-945F-00C04FB984F9}";

	private static CTaskInfo LocalhostTask()
	{
		string root = TestEnvironment.TempDir();
		string host = Path.Combine(root, "host");
		Directory.CreateDirectory(host);
		Directory.CreateDirectory(Path.Combine(root, "docs"));
		File.WriteAllText(Path.Combine(host, "Shares.txt"), "localhost\tdocs\t" + Path.Combine(root, "docs") + "\n");
		NetWrixLib.HostSettings.Folder = host;
		CTaskInfo task = new CTaskInfo();
		// The domain is given as host:port followed by the base name of the directory.
		task.strDomainName = "localhost:3890/dc=fscr,dc=test";
		task.ServerList.Add(new CTaskInfo.ServerShare("localhost"));
		AppStartup.TaskConfig = task;
		return task;
	}

	// The policy's template audits file-system objects with the given setting (1 success, 2 failure).
	internal static void Policy(string guid, string auditing)
	{
		string folder = Path.Combine(Path.Combine(NetWrixLib.HostSettings.Folder, "Policies"), guid);
		Directory.CreateDirectory(folder);
		// The template is written in UTF-16 under an Application Log section, with its key taken
		// from the string table.
		File.WriteAllText(Path.Combine(folder, "GptTmpl.inf"), "[Application Log]\r\n" + StringTable.GetString(1212687762) + "=" + auditing + "\r\n", Encoding.Unicode);
	}

	[Fact]
	public void AuditModeOfThePoliciesDecidesWhatTheReportsMiss()
	{
		CTaskInfo task = LocalhostTask();
		List<string> shares = new List<string>(new string[] { "\\\\localhost\\docs" });
		Policy(DefaultDomainPolicy, "1");

		// With only success auditing in the default policy, this combination of flags yields
		// exactly one problem, while the next combination yields none.
		Shares.AuditProblem successOnly = Assert.Single(Shares.ListAuditProblemShares(shares, task, false, true, true, false));
		Assert.EndsWith(LocalizedText.GetText083(), successOnly.problemDesc);
		Assert.Empty(Shares.ListAuditProblemShares(shares, task, true, true, false, false));

		// Failure auditing from the file servers' policy is added to success auditing, so even the
		// call with all four flags set finds nothing.
		Policy(FileServersPolicy, "2");
		Assert.Empty(Shares.ListAuditProblemShares(shares, task, true, true, true, true));

		// No directory answers on port 1, so the policies cannot be read and that is reported as
		// the problem.
		task.strDomainName = "localhost:1/dc=fscr,dc=test";
		Assert.Contains("could not be read", Assert.Single(Shares.ListAuditProblemShares(shares, task, false, true, false, false)).problemDesc);

		// The gone share points at a folder that is never created.
		File.AppendAllText(Path.Combine(NetWrixLib.HostSettings.Folder, "Shares.txt"), "localhost\tgone\t" + Path.Combine(NetWrixLib.HostSettings.Folder, "gone") + "\n");
		shares[0] = "\\\\localhost\\gone";
		Assert.Equal("the share cannot be reached", Assert.Single(Shares.ListAuditProblemShares(shares, task, true, false, false, false)).problemDesc);
	}

	// A share entry is checked alone, with its own flags, though its server has another share.
	[Fact]
	public void WizardGoesFromTheServersToTheirResultsAndFinishes()
	{
		CTaskInfo task = LocalhostTask();
		Directory.CreateDirectory(Path.Combine(NetWrixLib.HostSettings.Folder, "extra"));
		File.AppendAllText(Path.Combine(NetWrixLib.HostSettings.Folder, "Shares.txt"), "localhost\textra\t" + Path.Combine(NetWrixLib.HostSettings.Folder, "extra") + "\n");
		// The entry names a single share, so the extra share on the same server must not appear in
		// the results.
		task.ServerList[0] = new CTaskInfo.ServerShare("\\\\localhost\\docs");
		task.ServerList[0].failtureAccessReport = true;
		Policy(DefaultDomainPolicy, "1");
		WizardForm wizard = ResultsPage.CreateWizard(task);
		Button next = (Button)typeof(WizardForm).GetField("_buttonNext", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wizard);
		Button back = (Button)typeof(WizardForm).GetField("_buttonBack", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wizard);
		Button finish = (Button)typeof(WizardForm).GetField("_buttonFinish", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wizard);
		wizard.Show();
		// The server list is the second control on the first page.
		CheckedListBox servers = (CheckedListBox)wizard.GetPages()[0].Controls[1];

		servers.SetItemChecked(0, false);
		// With no server checked, Next raises a message box, which is closed here, and the wizard
		// stays on the first page.
		MessageBoxes.Closing(delegate { next.PerformClick(); });
		Assert.True(wizard.GetPages()[0].Visible);
		servers.SetItemChecked(0, true);
		next.PerformClick();
		Assert.True(wizard.GetPages()[1].Visible);
		// Exactly one result is expected, for the checked share entry alone.
		AuditEntry entry = Assert.Single(wizard.reportItems);
		Assert.Equal("\\\\localhost\\docs", entry.GetServer());
		Assert.EndsWith(LocalizedText.GetText083(), entry.GetTitle());
		back.PerformClick();
		Assert.True(wizard.GetPages()[0].Visible);
		// After going back, Next is pressed again before Finish.
		next.PerformClick();
		finish.PerformClick();

		// Finish closes the wizard with an OK result.
		Assert.Equal(DialogResult.OK, wizard.DialogResult);
		Assert.False(wizard.Visible);
	}
}
