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
	// Activated.
	public virtual void __nd2b43db8146b0d0bb26a7040(CancelEventArgs e) { }
	// Next.
	public virtual void __n78688414bbb099b420d20309(TextCancelEventArgs e) { }
	// Back.
	public virtual void __n8ddb5072fad40d622fc9068a(TextCancelEventArgs e) { }
	// Finish.
	public virtual void __n7e064f57131b54d81a9595e8(CancelEventArgs e) { }
	// Closing.
	public virtual void __n19bc771ced645f9fb3aaa794(CancelEventArgs e) { }
}

public sealed class ReportForm : Form
{
	public ReportForm(CTaskInfo task)
	{
		throw new NotImplementedException("ReportForm (issue 10)");
	}
}

public sealed class ServiceForm : Form
{
	public ServiceForm()
	{
		throw new NotImplementedException("ServiceForm (issue 12)");
	}
}

/// <summary>
/// The event import: saved event files of a server go through the collect engine into the server's data folder,
/// where their accesses join the changes kept beside the snapshots.
/// </summary>
public sealed class StatusForm : Form
{
	private readonly ListBox files = new ListBox();
	private readonly ComboBox servers = new ComboBox();

	public StatusForm()
	{
		Text = "Import saved events";
		Icon = LocalizedText.GetIcon();
		ClientSize = new Size(460, 250);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		Label filesLabel = new Label();
		filesLabel.SetBounds(12, 10, 300, 18);
		filesLabel.Text = "Saved event files:";
		files.SetBounds(12, 30, 340, 130);
		Button add = new Button();
		add.SetBounds(360, 30, 88, 26);
		add.Text = "&Add...";
		add.Click += OnAddClick;
		Label serverLabel = new Label();
		serverLabel.SetBounds(12, 172, 60, 18);
		serverLabel.Text = "Server:";
		servers.SetBounds(80, 170, 272, 22);
		servers.DropDownStyle = ComboBoxStyle.DropDownList;
		foreach (string server in AppStartup.TaskConfig.GetUniqueServers())
			servers.Items.Add(server);
		foreach (string server in FSSnapFunctions.GetAvailableSnapshotServer(AppStartup.TaskConfig.strLocalSavePath, AppStartup.GetProfileName()))
			if (!servers.Items.Contains(server))
				servers.Items.Add(server);
		if (servers.Items.Count > 0)
			servers.SelectedIndex = 0;
		Button import = new Button();
		import.SetBounds(264, 212, 88, 26);
		import.Text = "&Import";
		import.Click += OnImportClick;
		Button close = new Button();
		close.SetBounds(360, 212, 88, 26);
		close.Text = "&Close";
		close.Click += delegate { Close(); };
		Controls.AddRange(new Control[] { filesLabel, files, add, serverLabel, servers, import, close });
		CancelButton = close;
	}

	private void OnAddClick(object sender, EventArgs e)
	{
		using (OpenFileDialog dialog = new OpenFileDialog())
		{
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
		string dataDir = FSSnapFunctions.GetDumpDir(AppStartup.TaskConfig.strLocalSavePath, AppStartup.GetProfileName(), servers.Text);
		if (!Directory.Exists(dataDir) || Directory.GetFiles(dataDir, StringTable.axn(1212679161)).Length == 0)
		{
			MessageBox.Show("No events of " + servers.Text + " have been collected into its data folder yet, so there is nothing to import them into.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			return;
		}
		List<string> list = new List<string>();
		foreach (string file in files.Items)
			list.Add(file);
		Cursor = Cursors.WaitCursor;
		new EventTaskRunner().ProcessTasks(list, dataDir, servers.Text, AppStartup.TaskConfig);
		Cursor = Cursors.Default;
	}
}
