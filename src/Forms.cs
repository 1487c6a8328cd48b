/*
 * Windows Forms dialogs of the task console and their shared control helpers. ReportForm edits the
 * CTaskInfo it is given in place: its Add and Edit open ShareDialog and copy the result into
 * ServerList entries through Keep, and Save writes the form's fields back before building the
 * parameter line. ServiceForm and StatusForm each pick a server from a list built off
 * AppStartup.TaskConfig. ServiceForm hands that server to AgentInstaller, while StatusForm hands
 * chosen event files and the server's data folder to EventTaskRunner. WizardPage gives wizard
 * pages empty hooks to override.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using FSCRLib;

/// <summary>
/// A page of the audit configuration wizard.
/// </summary>
public abstract class WizardPage : UserControl
{
	/// <summary>
	/// Each hook does nothing by default, so a page overrides only the steps it needs to handle.
	/// </summary>
	public virtual void OnActivate(CancelEventArgs e) { }
	public virtual void OnNext(TextCancelEventArgs e) { }
	public virtual void OnBack(TextCancelEventArgs e) { }
	public virtual void OnFinish(CancelEventArgs e) { }
	public virtual void OnClosing(CancelEventArgs e) { }
}

/// <summary>
/// Labels, buttons and the server list of the program's small dialogs.
/// </summary>
internal static class DialogControls
{
	/// <summary>
	/// Text is set before SetBounds because PreferredWidth is measured from it; the extra 4 pixels
	/// keep the caption from clipping on one fixed 18-pixel line.
	/// </summary>
	public static Label AddLabel(Control parent, string text, int x, int y)
	{
		Label label = new Label();
		label.Text = text;
		label.SetBounds(x, y, label.PreferredWidth + 4, 18);
		parent.Controls.Add(label);
		return label;
	}

	/// <summary>
	/// Every button gets the same 84 by 26 size. A null click handler adds nothing, which
	/// NetAppSettings uses for OK and Cancel, since those close the form through their
	/// DialogResult.
	/// </summary>
	public static Button AddButton(Control parent, string text, int x, int y, EventHandler click)
	{
		Button button = new Button();
		button.SetBounds(x, y, 84, 26);
		button.Text = text;
		button.Click += click;
		parent.Controls.Add(button);
		return button;
	}

	// A list of the task's servers, and of the servers with snapshots when asked, the first chosen.
	public static ComboBox AddServers(Control parent, int x, int y, int width, bool withSnapshotServers)
	{
		ComboBox servers = new ComboBox();
		servers.SetBounds(x, y, width, 22);
		servers.DropDownStyle = ComboBoxStyle.DropDownList;
		foreach (string server in AppStartup.TaskConfig.GetUniqueServers())
			servers.Items.Add(server);
		// A snapshot server is appended only when the list lacks it. Items.Contains compares
		// strings ordinally, so "SRV1" from the task and "srv1" from the snapshot folders both
		// appear.
		if (withSnapshotServers)
			foreach (string server in FSSnapFunctions.GetAvailableSnapshotServer(AppStartup.TaskConfig.strLocalSavePath, AppStartup.GetProfileName()))
				if (!servers.Items.Contains(server))
					servers.Items.Add(server);
		// With no servers nothing is selected and SelectedIndex stays -1, which the Install and
		// Import handlers check before acting.
		if (servers.Items.Count > 0)
			servers.SelectedIndex = 0;
		parent.Controls.Add(servers);
		return servers;
	}
}

/// <summary>
/// The task console: the task's servers and shares (Add and Edit through ShareDialog), the e-mail settings, the audit
/// configuration wizard, and Save, which keeps the task's parameter line for the scheduled runs.
/// </summary>
public sealed class ReportForm : Form
{
	private readonly CTaskInfo task;
	private readonly ListBox servers = new ListBox();
	private readonly TextBox smtpServer = new TextBox();
	private readonly TextBox smtpPort = new TextBox();
	private readonly TextBox mailTo = new TextBox();
	private readonly TextBox mailFrom = new TextBox();
	private readonly ComboBox disposition = new ComboBox();
	private readonly NumericUpDown history = new NumericUpDown();

	public ReportForm(CTaskInfo task)
	{
		this.task = task;
		Text = AppStartup.ProductName;
		Icon = LocalizedText.GetIcon();
		ClientSize = new Size(480, 390);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		DialogControls.AddLabel(this, "Servers and shares to audit:", 12, 10);
		servers.SetBounds(12, 30, 360, 140);
		// A double-click runs the same handler as Edit, so it also does nothing when no row is
		// selected.
		servers.DoubleClick += OnEditClick;
		Controls.Add(servers);
		DialogControls.AddButton(this, "&Add...", 380, 30, OnAddClick);
		DialogControls.AddButton(this, "&Edit...", 380, 62, OnEditClick);
		DialogControls.AddLabel(this, "SMTP server:", 12, 186);
		smtpServer.SetBounds(120, 184, 180, 20);
		DialogControls.AddLabel(this, "Port:", 310, 186);
		smtpPort.SetBounds(350, 184, 60, 20);
		DialogControls.AddLabel(this, "Send reports to:", 12, 216);
		mailTo.SetBounds(120, 214, 290, 20);
		DialogControls.AddLabel(this, "From:", 12, 246);
		mailFrom.SetBounds(120, 244, 290, 20);
		DialogControls.AddLabel(this, "Report file:", 12, 276);
		disposition.SetBounds(120, 274, 100, 22);
		disposition.DropDownStyle = ComboBoxStyle.DropDownList;
		disposition.Items.AddRange(new object[] { "Attach", "Link" });
		DialogControls.AddLabel(this, "Months of snapshots kept:", 230, 276);
		history.SetBounds(380, 274, 50, 20);
		history.Maximum = 120;
		Controls.AddRange(new Control[] { smtpServer, smtpPort, mailTo, mailFrom, disposition, history });
		// Both dialogs get this same task object, so what they change is already in it when Save
		// runs.
		DialogControls.AddButton(this, "E-&mail...", 12, 310, delegate { using (SmtpSettingsForm form = new SmtpSettingsForm(task)) form.ShowDialog(this); });
		DialogControls.AddButton(this, "&Wizard...", 102, 310, delegate { using (WizardForm wizard = ResultsPage.CreateWizard(task)) wizard.ShowDialog(this); });
		DialogControls.AddButton(this, "&Save", 290, 352, OnSaveClick);
		Button close = DialogControls.AddButton(this, "&Close", 380, 352, delegate { Close(); });
		CancelButton = close;
		// The fields are filled only after every control exists and is added to the form.
		smtpServer.Text = task.strSmtpServer;
		smtpPort.Text = task.iSmtpPort.ToString();
		mailTo.Text = task.strMailTo;
		mailFrom.Text = task.strMailFrom;
		// Only the Link disposition selects the second item; any other value shows as Attach.
		disposition.SelectedIndex = task.ReportDisposition == EmailReportDisposition.Link ? 1 : 0;
		// When history is off the box shows 0, and a larger month count is capped at the box's
		// maximum, e.g. 200 months shows as 120.
		history.Value = task.bSaveHistory ? Math.Min(task.iMonthsToSave, history.Maximum) : 0;
		ShowServers();
	}

	/// <summary>
	/// The list is rebuilt in ServerList order, so a row index is also the entry's index in
	/// ServerList, which OnEditClick relies on.
	/// </summary>
	private void ShowServers()
	{
		servers.Items.Clear();
		foreach (CTaskInfo.ServerShare share in task.ServerList)
			servers.Items.Add(share.enterName);
	}

	/// <summary>
	/// Keeps what the share dialog settled into the task's entry (a new one when there is none yet).
	/// </summary>
	internal static CTaskInfo.ServerShare Keep(ShareAuditor settings, CTaskInfo.ServerShare share)
	{
		// On Edit the existing entry is passed in and changed in place, so the task's list keeps
		// the same object; only Add creates a new one.
		if (share == null)
			share = new CTaskInfo.ServerShare();
		share.enterName = settings.EnteredName;
		share.changesReport = settings.ChangesReport;
		share.accessReport = settings.AccessReport;
		share.failtureAccessReport = settings.FailureAccessReport;
		share.changesFailureReport = settings.ChangesFailureReport;
		// The free edition refuses every kind but the local one, yet its radio handlers set the refused kind.
		if (settings.ServerKind != ServerType.Undefined)
			share.ServerType = AppStartup.FullVersion ? settings.ServerKind : ServerType.SERVER_LOCAL;
		return share;
	}

	/// <summary>
	/// The entry is appended only on OK, but the list is refreshed either way.
	/// </summary>
	private void OnAddClick(object sender, EventArgs e)
	{
		using (ShareDialog dialog = new ShareDialog(false))
			if (dialog.ShowDialog(this) == DialogResult.OK)
				task.ServerList.Add(Keep(dialog.settings, null));
		ShowServers();
	}

	private void OnEditClick(object sender, EventArgs e)
	{
		if (servers.SelectedIndex < 0)
			return;
		// The selected row maps straight to ServerList through the order ShowServers keeps.
		CTaskInfo.ServerShare share = task.ServerList[servers.SelectedIndex];
		using (ShareDialog dialog = new ShareDialog(false, true, share.enterName, share))
			if (dialog.ShowDialog(this) == DialogResult.OK)
				Keep(dialog.settings, share);
		ShowServers();
	}

	private void OnSaveClick(object sender, EventArgs e)
	{
		int port;
		// At least one server, an SMTP server, a port that parses as an integer and some
		// recipients are required. The sender may stay empty, in which case ReportMailer builds
		// one from the machine name.
		if (task.ServerList.Count == 0 || smtpServer.Text.Trim().Length == 0 || !int.TryParse(smtpPort.Text, out port) || mailTo.Text.Trim().Length == 0)
		{
			MessageBox.Show("Add a server, and give the SMTP server, its port and the recipients.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			return;
		}
		task.strSmtpServer = smtpServer.Text.Trim();
		task.iSmtpPort = port;
		task.strMailTo = mailTo.Text.Trim();
		task.strMailFrom = mailFrom.Text.Trim();
		task.ReportDisposition = disposition.SelectedIndex == 1 ? EmailReportDisposition.Link : EmailReportDisposition.Attach;
		task.iMonthsToSave = (int)history.Value;
		// Zero months turns history off, so the same box sets both fields.
		task.bSaveHistory = task.iMonthsToSave > 0;
		// This must come after the fields are copied, so that the parameter line is built from the
		// values just saved.
		CmdLineParser.GetParamsLineProfile(task);
		MessageBox.Show("The task is saved; its scheduled runs use it.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
	}
}

/// <summary>
/// The agent deployment: installs and starts the agent on a server of the task, which takes the server's snapshot.
/// </summary>
public sealed class ServiceForm : Form
{
	private readonly ComboBox servers;

	public ServiceForm()
	{
		Text = "Install the agent";
		Icon = LocalizedText.GetIcon();
		ClientSize = new Size(380, 96);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		DialogControls.AddLabel(this, "Server:", 12, 14);
		// Only the task's own servers are offered here, not servers that merely have snapshots.
		servers = DialogControls.AddServers(this, 80, 12, 288, false);
		DialogControls.AddButton(this, "&Install", 186, 58, OnInstallClick);
		CancelButton = DialogControls.AddButton(this, "&Close", 280, 58, delegate { Close(); });
	}

	private void OnInstallClick(object sender, EventArgs e)
	{
		if (servers.SelectedIndex < 0)
			return;
		// The install runs on the UI thread, and the wait cursor marks that the form is blocked
		// until it returns.
		Cursor = Cursors.WaitCursor;
		AgentInstaller installer = new AgentInstaller(servers.Text);
		bool installed = installer.InstallAndStartAgent();
		Cursor = Cursors.Default;
		if (installed)
			MessageBox.Show("The agent runs on " + installer.ServerName + "; its snapshot is " + installer.ResultFilePath + ".", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
		else
			MessageBox.Show(installer.LastError, LocalizedText.GetText089(), MessageBoxButtons.OK, MessageBoxIcon.Error);
	}
}

/// <summary>
/// The event import: saved event files of a server go through the collect engine into the server's data folder,
/// where their accesses join the changes kept beside the snapshots.
/// </summary>
public sealed class StatusForm : Form
{
	private readonly ListBox files = new ListBox();
	private readonly ComboBox servers;

	public StatusForm()
	{
		Text = "Import saved events";
		Icon = LocalizedText.GetIcon();
		ClientSize = new Size(460, 250);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		DialogControls.AddLabel(this, "Saved event files:", 12, 10);
		files.SetBounds(12, 30, 340, 130);
		Controls.Add(files);
		DialogControls.AddButton(this, "&Add...", 360, 30, OnAddClick);
		DialogControls.AddLabel(this, "Server:", 12, 172);
		// Servers that only have snapshot folders are offered too, since imports go into those
		// folders.
		servers = DialogControls.AddServers(this, 80, 170, 272, true);
		DialogControls.AddButton(this, "&Import", 264, 212, OnImportClick);
		CancelButton = DialogControls.AddButton(this, "&Close", 360, 212, delegate { Close(); });
	}

	private void OnAddClick(object sender, EventArgs e)
	{
		using (OpenFileDialog dialog = new OpenFileDialog())
		{
			// Several files can be picked at once, and each pick is appended to what the list
			// already holds.
			dialog.Multiselect = true;
			dialog.Filter = "Event files (*.evt)|*.evt|All files (*.*)|*.*";
			if (dialog.ShowDialog(this) == DialogResult.OK)
				files.Items.AddRange(dialog.FileNames);
		}
	}

	private void OnImportClick(object sender, EventArgs e)
	{
		if (files.Items.Count == 0 || servers.SelectedIndex < 0)
		{
			MessageBox.Show("Choose the saved event files and the server.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			return;
		}
		// The target is the server's folder under the current profile, the same folder in which
		// its snapshots are kept.
		string dataDir = FSSnapFunctions.GetDumpDir(AppStartup.TaskConfig.strLocalSavePath, AppStartup.GetProfileName(), servers.Text);
		// The folder must already hold at least one file that matches the pattern from the string
		// table; otherwise the import stops with a message.
		if (!Directory.Exists(dataDir) || Directory.GetFiles(dataDir, StringTable.GetString(1212679161)).Length == 0)
		{
			MessageBox.Show("No events of " + servers.Text + " have been collected into its data folder yet, so there is nothing to import them into.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			return;
		}
		// The list box items are copied into a string list, which is the form ProcessTasks takes.
		List<string> list = new List<string>();
		foreach (string file in files.Items)
			list.Add(file);
		Cursor = Cursors.WaitCursor;
		// Processing blocks the UI thread until every file has been handled.
		new EventTaskRunner().ProcessTasks(list, dataDir, servers.Text, AppStartup.TaskConfig);
		Cursor = Cursors.Default;
	}
}
