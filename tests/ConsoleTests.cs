/*
 * Drives the console's forms without showing them. Private controls are reached by reflection, and
 * private click handlers are invoked with a null sender and null arguments. Message boxes raised
 * during a delegate are closed by MessageBoxes.Closing, which returns their texts. Each test then
 * saves the task's parameter line and reads it into a fresh task.
 */
using System.Reflection;
using System.Windows.Forms;
using FSCRLib;
using Xunit;

// The task console's dialogs: what they settle goes into the task and comes back from the kept parameter line.
public class ConsoleTests
{
	/// <summary>
	/// Throws NullReferenceException if the form has no private instance field of that name, so
	/// renaming a designer field breaks these tests.
	/// </summary>
	private static T Field<T>(object form, string name)
	{
		return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
	}

	/// <summary>
	/// Sets the job name first because the stub keys the stored parameters by it. The "=" carries
	/// no profile name, unlike the parser tests, which append task.profileName.
	/// </summary>
	private static CTaskInfo SavedAndRead(CTaskInfo task)
	{
		NetWrixLib.TaskScheduler.CScheduledTaskMaster.SetJobName(AppStartup.JobName);
		CmdLineParser.GetParamsLineProfile(task);
		CTaskInfo read = new CTaskInfo();
		CmdLineParser.ParseParamsProfile("=", ref read);
		return read;
	}

	[Fact]
	public void ServerAddedAndEditedThroughTheShareDialogSettingsIsKeptInTheTask()
	{
		NetWrixLib.HostSettings.Folder = TestEnvironment.TempDir();
		CTaskInfo task = new CTaskInfo();
		ShareAuditor added = new ShareAuditor();
		Assert.Equal(DialogResult.OK, added.ProcessPath("FS01", false));
		// With null, Keep builds a new entry from the dialog and returns it.
		task.ServerList.Add(ReportForm.Keep(added, null));

		ShareAuditor edited = new ShareAuditor();
		// The settings must be assigned before LoadFromShareSettings copies them into the dialog.
		edited.ShareSettings = task.ServerList[0];
		edited.LoadFromShareSettings();
		edited.AccessReport = true;
		edited.SetServerKind(ServerType.SERVER_FILER);
		Assert.Equal(DialogResult.OK, edited.ProcessPath("\\\\FS01\\docs", false));
		// The return value is dropped, so Keep must update the given entry in place for the saved
		// task to show the edit.
		ReportForm.Keep(edited, task.ServerList[0]);

		CTaskInfo.ServerShare kept = Assert.Single(SavedAndRead(task).ServerList);
		Assert.Equal("\\\\FS01\\docs", kept.enterName);
		// changesReport still holds from the first dialog; only AccessReport was set in the
		// second.
		Assert.True(kept.changesReport && kept.accessReport && !kept.failtureAccessReport);
		Assert.Equal(ServerType.SERVER_LOCAL, kept.ServerType);
	}

	[Fact]
	public void ConsoleSavesTheSenderTheReportFileAndTheMonthsKept()
	{
		NetWrixLib.HostSettings.Folder = TestEnvironment.TempDir();
		// OnSaveClick stores the parameters under the job name, which must be set before it runs.
		NetWrixLib.TaskScheduler.CScheduledTaskMaster.SetJobName(AppStartup.JobName);
		CTaskInfo task = new CTaskInfo();
		task.ServerList.Add(new CTaskInfo.ServerShare("FS01"));
		task.strSmtpServer = "127.0.0.1";
		task.strMailTo = "admin@example.com";
		using (ReportForm form = new ReportForm(task))
		{
			Field<TextBox>(form, "mailFrom").Text = "fscr@example.com";
			// Index 1 of the disposition list reads back as Link.
			Field<ComboBox>(form, "disposition").SelectedIndex = 1;
			Field<NumericUpDown>(form, "history").Value = 3;
			MethodInfo save = typeof(ReportForm).GetMethod("OnSaveClick", BindingFlags.NonPublic | BindingFlags.Instance);
			MessageBoxes.Closing(delegate { save.Invoke(form, new object[] { null, null }); });
		}

		CTaskInfo read = new CTaskInfo();
		CmdLineParser.ParseParamsProfile("=", ref read);
		Assert.Equal("fscr@example.com", read.strMailFrom);
		Assert.Equal(EmailReportDisposition.Link, read.ReportDisposition);
		Assert.Equal(3, read.iMonthsToSave);
		// Reopening the form with the read task must show the kept months again.
		using (ReportForm again = new ReportForm(read))
			Assert.Equal(3, Field<NumericUpDown>(again, "history").Value);
	}

	[Fact]
	public void SmtpSettingsKeepAnEncodedPasswordAndRefuseAnEmptyUser()
	{
		NetWrixLib.HostSettings.Folder = TestEnvironment.TempDir();
		CTaskInfo task = new CTaskInfo();
		task.ServerList.Add(new CTaskInfo.ServerShare("FS01"));
		using (SmtpSettingsForm form = new SmtpSettingsForm(task))
		{
			Field<CheckBox>(form, "checkSmtp").Checked = true;
			Field<TextBoxBase>(form, "tbSmtpPass").Text = "s3cret";
			MethodInfo ok = typeof(SmtpSettingsForm).GetMethod("btnSmtpOk_Click", BindingFlags.NonPublic | BindingFlags.Instance);
			// With no user, OK shows the message of GetText089 and leaves SmtpAuth off.
			Assert.Contains(LocalizedText.GetText089(), MessageBoxes.Closing(delegate { ok.Invoke(form, new object[] { null, null }); }));
			Assert.False(task.SmtpAuth);
			Field<TextBoxBase>(form, "tbSmtpUser").Text = "mailer";
			// Not wrapped in Closing: with a user set, OK is expected to finish without a message
			// box.
			ok.Invoke(form, new object[] { null, null });
		}
		Assert.DoesNotContain("s3cret", NetWrixLib.TaskScheduler.CScheduledTaskMaster.GetCmdLineParameters() + CmdLineParser.ToParamsLine(task));

		CTaskInfo read = SavedAndRead(task);
		Assert.True(read.SmtpAuth);
		Assert.Equal("mailer", read.strSmtpUser);
		using (SmtpSettingsForm again = new SmtpSettingsForm(read))
			Assert.Equal("s3cret", Field<TextBoxBase>(again, "tbSmtpPass").Text);
	}
}
