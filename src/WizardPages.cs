using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FSCRLib;

/// <summary>
/// The audit configuration wizard's first page: the servers of the task whose audit settings are checked.
/// </summary>
public sealed class ServersPage : WizardPage
{
	private readonly WizardForm wizard;
	private readonly CheckedListBox servers = new CheckedListBox();

	public ServersPage(WizardForm wizard)
	{
		this.wizard = wizard;
		Name = "servers";
		Size = new Size(464, 250);
		Label label = new Label();
		label.SetBounds(200, 12, 250, 34);
		label.Text = "Choose the servers whose audit settings the wizard checks:";
		servers.SetBounds(200, 50, 250, 180);
		servers.CheckOnClick = true;
		// Every server starts checked.
		foreach (string server in wizard.GetTaskInfo().GetUniqueServers())
			servers.Items.Add(server, true);
		Controls.AddRange(new Control[] { label, servers });
	}

	public override void OnActivate(CancelEventArgs e)
	{
		wizard.ApplyButtonFlags(ButtonFlags.Forward | ButtonFlags.Cancel);
	}

	public override void OnNext(TextCancelEventArgs e)
	{
		// The selection is rebuilt on each Next, so going back and forward again takes the current
		// checks.
		wizard.selectedItems.Clear();
		foreach (object server in servers.CheckedItems)
			wizard.selectedItems.Add(server);
		if (wizard.selectedItems.Count == 0)
		{
			MessageBox.Show("Choose at least one server.", wizard.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			e.Cancel = true;
		}
	}
}

/// <summary>
/// The wizard's last page: the audit checks of the chosen servers' shares (the audit policy for the reports each
/// server's entry asks for, and the share settings), their results, and the list of them in the report dialog.
/// </summary>
public sealed class ResultsPage : WizardPage
{
	private readonly WizardForm wizard;
	private readonly TextBox results = new TextBox();

	public ResultsPage(WizardForm wizard)
	{
		this.wizard = wizard;
		Name = "results";
		Size = new Size(464, 250);
		results.SetBounds(200, 12, 250, 190);
		results.Multiline = true;
		results.ReadOnly = true;
		results.ScrollBars = ScrollBars.Vertical;
		Button details = new Button();
		details.SetBounds(350, 210, 100, 26);
		details.Text = "&Details...";
		details.Click += delegate { using (ReportDialog dialog = new ReportDialog(wizard.reportItems)) dialog.ShowDialog(this); };
		Controls.AddRange(new Control[] { results, details });
	}

	public override void OnActivate(CancelEventArgs e)
	{
		CTaskInfo task = wizard.GetTaskInfo();
		// The checks run again on every activation, replacing the earlier items.
		wizard.reportItems.Clear();
		int problems = 0;
		// Each task entry of a chosen server with its own report flags: a share alone, a server through its shares.
		foreach (string server in wizard.selectedItems)
		foreach (CTaskInfo.ServerShare entry in task.ServerList)
		{
			// An entry belongs to a chosen server when the server part of its name matches,
			// ignoring case.
			if (!CTaskInfo.ServerOf(entry.enterName).Equals(server, StringComparison.OrdinalIgnoreCase))
				continue;
			List<Shares.AuditProblem> found;
			List<string> shares;
			try
			{
				// A share entry is checked alone as one UNC path; a server entry is checked
				// through all its shares.
				shares = CTaskInfo.ServerIsShare(entry.enterName) ? new List<string>(new string[] { "\\\\" + entry.enterName.TrimStart('\\') }) : new Shares(server, task).GetShares(false);
				found = Shares.ListAuditProblemShares(shares, task, entry.changesReport, entry.accessReport, entry.failtureAccessReport, entry.changesFailureReport);
			}
			catch (FSCRLib.ShareAnalysis.NetShareEnumException exception)
			{
				// When the shares cannot be listed, the server itself becomes the one object, with
				// the error as its problem, and counts toward the total.
				shares = new List<string>(new string[] { server });
				Shares.AuditProblem problem = new Shares.AuditProblem();
				problem.problemObject = server;
				problem.problemDesc = exception.Message;
				found = new List<Shares.AuditProblem>(new Shares.AuditProblem[] { problem });
			}
			foreach (string share in shares)
			{
				// Problems are matched to shares by exact, case-sensitive path; a share without
				// one reads "No problem found."
				Shares.AuditProblem problem = found.Find(delegate (Shares.AuditProblem p) { return p.problemObject == share; });
				AuditEntry item = new AuditEntry();
				item.SetServer(share);
				item.SetIsShare(true);
				item.SetTitle(problem == null ? "No problem found." : problem.problemDesc.Trim());
				wizard.reportItems.Add(item);
			}
			problems += found.Count;
		}
		// The first check passes only when no problem was found at all.
		wizard.preferences.FirstPassed = problems == 0;
		results.Text = (problems == 0 ? "The audit settings support the chosen reports." : problems + " objects need audit settings:") + Environment.NewLine;
		foreach (AuditEntry item in wizard.reportItems)
			results.Text += Environment.NewLine + item.GetServer() + ": " + item.GetTitle();
		wizard.ApplyButtonFlags(ButtonFlags.Backward | ButtonFlags.Finish | ButtonFlags.Cancel);
	}

	/// <summary>
	/// The audit configuration wizard of a task, with its pages.
	/// </summary>
	public static WizardForm CreateWizard(CTaskInfo task)
	{
		WizardForm wizard = new WizardForm(task);
		// Pages run in the order added: the servers first, then the results.
		wizard.GetPages().Add(new ServersPage(wizard));
		wizard.GetPages().Add(new ResultsPage(wizard));
		return wizard;
	}
}
