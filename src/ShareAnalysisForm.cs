/*
 * Runs share analysis for the servers typed into a one-column grid, then lists the stored
 * snapshots available for comparison. The constructor builds the controls, seeds the grid with an
 * empty row, and fills the server combo box before the snapshot-time combo boxes, because
 * loadSnapshotMoments reads the selected server's text. Changing the selected server reloads the
 * time lists. The UpdateAD button copies the grid rows into the shared AppStartup.TaskConfig, runs
 * SessionBatch.AnalyzeShares, and reloads both lists. Progress lines and timestamps are appended
 * to listBox1 as a running log.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FSCRLib;
using NetWrixLib.DataBase.FS;
using NetWrixLib.TaskScheduler;
using System.ComponentModel;

public sealed class ShareAnalysisForm : Form
{
    /// <summary>
    /// Snapshot times for the currently selected server, in the same order as the entries of both
    /// time combo boxes. Each loadSnapshotMoments call replaces it.
    /// </summary>
    List<DateTime> availableSnapshotsDateTimes;
    /// <summary>
    /// Names of servers with saved snapshots under the task's local save path and the current
    /// profile. They are mirrored into cbSnapshotServers.
    /// </summary>
    string[] availableSnapshotsServers;

    public ShareAnalysisForm()
    {
        // Controls must exist before the grid or the combo boxes can be filled.
        initializeComponent();
        // Gives the user one blank server row to type into.
        serverGrid.Rows.Add(new object[] { "" });
        // Servers load first. Setting SelectedIndex there raises SelectedIndexChanged, which
        // already calls loadSnapshotMoments. The explicit call below still runs when there are no
        // servers, and then looks up times for an empty server name.
        loadSnapshotServers();
        loadSnapshotMoments();
    }
    private void loadSnapshotServers()
    {
        // Servers are looked up by the task's local save path and the current profile name.
        availableSnapshotsServers = FSSnapFunctions.GetAvailableSnapshotServer(AppStartup.TaskConfig.strLocalSavePath, AppStartup.GetProfileName());
        // The box is cleared before refilling so that repeated calls, such as after each analysis
        // run, do not duplicate entries.
        cbSnapshotServers.Items.Clear();
        if (availableSnapshotsServers.Length >= 1)
        {
            for (int i = 0; i < availableSnapshotsServers.Length; i++)
                cbSnapshotServers.Items.Add(availableSnapshotsServers[i]);
            // A server is selected only when at least one exists. With none, the box stays empty
            // and its Text is an empty string.
            cbSnapshotServers.SelectedIndex = 0;
        }
    }
    private void loadSnapshotMoments()
    {
        // Times are looked up for whatever server name the combo box currently shows.
        availableSnapshotsDateTimes = FSSnapFunctions.GetAvailableSnapshotsByMO(AppStartup.TaskConfig.strLocalSavePath, AppStartup.GetProfileName(), cbSnapshotServers.Text);
        // Both lists are cleared first, so a server with too few snapshots leaves them empty
        // rather than showing the previous server's times.
        cbFirstSnapshot.Items.Clear();
        cbSecondSnapshot.Items.Clear();

        // A comparison needs two snapshots. With fewer than two, both lists stay empty and the
        // no-snapshots warning is logged instead.
        if (availableSnapshotsDateTimes.Count >= 2)
        {
            foreach (DateTime availableSnapshot in availableSnapshotsDateTimes)
            {
                // Each time is shown converted to local time. Entry i of each box matches
                // availableSnapshotsDateTimes[i].
                cbFirstSnapshot.Items.Add(availableSnapshot.ToLocalTime().ToString());
                cbSecondSnapshot.Items.Add(availableSnapshot.ToLocalTime().ToString());
            }
            // Defaults to the last two entries of the list. With 5 snapshots, the first box
            // selects index 3 and the second selects index 4.
            cbFirstSnapshot.SelectedIndex = availableSnapshotsDateTimes.Count - 2;
            cbSecondSnapshot.SelectedIndex = availableSnapshotsDateTimes.Count - 1;
        }
        else
        {
            string reportWarning = CScheduledTaskMaster.GetReportWarningNoSnapshots();
            // A blank line separates the warning from earlier log output.
            listBox1.Items.Add(string.Empty);
            listBox1.Items.Add(CScheduledTaskMaster.GetReportWarningNoSnapshots());
        }
    }

    /// <summary>
    /// Logs a start timestamp, builds a ChangeComparer from the shared task configuration, runs
    /// CompareFiles with the fixed arguments shown, then logs an end timestamp.
    /// </summary>
    private void cmdCreateReport_Click(object sender, EventArgs e)
    {
        listBox1.Items.Add(string.Empty);
        listBox1.Items.Add(string.Empty);
        listBox1.Items.Add("run snapshot from: " + DateTime.Now.ToLongTimeString());
        // Update repaints the list box immediately, so the start line is visible while the
        // comparison blocks the UI thread.
        listBox1.Update();


        ChangeComparer comparer = new ChangeComparer(AppStartup.TaskConfig);
        FSChanges changes = comparer.CompareFiles("0", string.Empty, string.Empty);

        listBox1.Items.Add(DateTime.Now.ToLongTimeString());
        listBox1.Update();
    }

    /// <summary>
    /// Disposes the components container when disposing is true and the container exists, then lets
    /// the base form release its own resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    
    /// <summary>
    /// Creates every control, sets layout and tab order, and wires the event handlers.
    /// SuspendLayout/ResumeLayout and BeginInit/EndInit batch the changes, so layout and grid
    /// initialization run once at the end.
    /// </summary>
    private void initializeComponent()
    {
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
        this.button1 = new System.Windows.Forms.Button();
        this.cmdCreateReport = new System.Windows.Forms.Button();
        this.listBox1 = new System.Windows.Forms.ListBox();
        this.testUoauthenticate = new System.Windows.Forms.Button();
        this.getSnapshots = new System.Windows.Forms.CheckBox();
        this.cbSnapshotServers = new System.Windows.Forms.ComboBox();
        this.cbFirstSnapshot = new System.Windows.Forms.ComboBox();
        this.cbSecondSnapshot = new System.Windows.Forms.ComboBox();
        this.label8 = new System.Windows.Forms.Label();
        this.label7 = new System.Windows.Forms.Label();
        this.serverGrid = new System.Windows.Forms.DataGridView();
        this.Server = new System.Windows.Forms.DataGridViewTextBoxColumn();
        ((System.ComponentModel.ISupportInitialize)(this.serverGrid)).BeginInit();
        this.SuspendLayout();
        // 
        // button1
        // 
        this.button1.Location = new System.Drawing.Point(8, 12);
        this.button1.Name = "button1";
        this.button1.Size = new System.Drawing.Size(102, 23);
        this.button1.TabIndex = 0;
        this.button1.Text = "UpdateAD";
        this.button1.UseVisualStyleBackColor = true;
        // Runs synchronously on the UI thread, so the window does not respond until AnalyzeShares
        // returns.
        this.button1.Click += new System.EventHandler(delegate(object sender, EventArgs e)
        {
            CTaskInfo mtask = AppStartup.TaskConfig;
            // The server list is rebuilt from the grid on every click, so rows removed from the
            // grid are dropped from the task.
            mtask.ServerList.Clear();
            // RowCount - 1 skips the grid's trailing new-row placeholder, which AllowUserToAddRows
            // shows by default. With only the seeded row left blank, one server with an empty name
            // is added.
            for (int i = 0; i < serverGrid.RowCount - 1; i++)
            {
                // Convert.ToString returns an empty string for a null cell value, so blank rows
                // still produce entries.
                mtask.ServerList.Add(new CTaskInfo.ServerShare(Convert.ToString(serverGrid.Rows[i].Cells[0].Value)));
            }
            // The check box captioned Use Admin shares sets useAdminShares.
            mtask.useAdminShares = getSnapshots.Checked;

            listBox1.Items.Add(DateTime.Now.ToLongTimeString());
            listBox1.Update();


            try
            {
                SessionBatch mainInstance = new SessionBatch(mtask);

                mainInstance.AnalyzeShares();

                // The lists are reloaded only after a successful analysis, so newly written
                // snapshots appear. If an exception is thrown, the lists keep their previous
                // contents.
                loadSnapshotServers();
                loadSnapshotMoments();

                listBox1.Items.Add("process ends");
                listBox1.Items.Add(string.Empty);
            }
            catch (FSCRLib.ShareAnalysis.NetShareEnumException ex)
            {
                // Share enumeration failures show only their message. Any other exception shows
                // its full text, including the stack trace.
                MessageBox.Show(ex.Message);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            // These lines run whether analysis succeeded or failed, because both catches handle
            // the exception.
            listBox1.Items.Add(string.Empty);
            listBox1.Items.Add(DateTime.Now.ToLongTimeString());
            listBox1.Update();
        });
        // 
        // cmdCreateReport
        // 
        this.cmdCreateReport.Location = new System.Drawing.Point(725, 14);
        this.cmdCreateReport.Name = "cmdCreateReport";
        this.cmdCreateReport.Size = new System.Drawing.Size(75, 23);
        this.cmdCreateReport.TabIndex = 5;
        this.cmdCreateReport.Text = "GenerateRepo";
        this.cmdCreateReport.UseVisualStyleBackColor = true;
        this.cmdCreateReport.Click += new System.EventHandler(this.cmdCreateReport_Click);
        // 
        // listBox1
        // 
        this.listBox1.FormattingEnabled = true;
        this.listBox1.Location = new System.Drawing.Point(212, 68);
        this.listBox1.Name = "listBox1";
        this.listBox1.Size = new System.Drawing.Size(602, 446);
        this.listBox1.TabIndex = 4;
        // 
        // testUoauthenticate
        // 
        this.testUoauthenticate.Location = new System.Drawing.Point(116, 12);
        this.testUoauthenticate.Name = "testUoauthenticate";
        this.testUoauthenticate.Size = new System.Drawing.Size(91, 23);
        this.testUoauthenticate.TabIndex = 7;
        this.testUoauthenticate.Text = "Import Server";
        this.testUoauthenticate.UseVisualStyleBackColor = true;
        this.testUoauthenticate.Click += new System.EventHandler(delegate(object sender, EventArgs e)
        {
            return;
        });
        // 
        // getSnapshots
        // 
        this.getSnapshots.AutoSize = true;
        this.getSnapshots.Location = new System.Drawing.Point(8, 41);
        this.getSnapshots.Name = "getSnapshots";
        this.getSnapshots.Size = new System.Drawing.Size(112, 17);
        this.getSnapshots.TabIndex = 6;
        this.getSnapshots.Text = "Use Admin shares";
        this.getSnapshots.UseVisualStyleBackColor = true;
        // 
        // cbSecondSnapshot
        // 
        this.cbSecondSnapshot.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cbSecondSnapshot.FormattingEnabled = true;
        this.cbSecondSnapshot.Location = new System.Drawing.Point(7, 177);
        this.cbSecondSnapshot.Name = "cbSecondSnapshot";
        this.cbSecondSnapshot.Size = new System.Drawing.Size(200, 21);
        this.cbSecondSnapshot.TabIndex = 9;
        // 
        // cbFirstSnapshot
        // 
        this.cbFirstSnapshot.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cbFirstSnapshot.FormattingEnabled = true;
        this.cbFirstSnapshot.Location = new System.Drawing.Point(7, 150);
        this.cbFirstSnapshot.Name = "cbFirstSnapshot";
        this.cbFirstSnapshot.Size = new System.Drawing.Size(200, 21);
        this.cbFirstSnapshot.TabIndex = 8;
        // 
        // cbSnapshotServers
        // 
        this.cbSnapshotServers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cbSnapshotServers.FormattingEnabled = true;
        this.cbSnapshotServers.Location = new System.Drawing.Point(7, 92);
        this.cbSnapshotServers.Name = "cbSnapshotServers";
        this.cbSnapshotServers.Size = new System.Drawing.Size(200, 21);
        this.cbSnapshotServers.TabIndex = 10;
        // Each change of server reloads both time lists for that server.
        this.cbSnapshotServers.SelectedIndexChanged += new System.EventHandler(delegate(object sender, EventArgs e)
        {
            loadSnapshotMoments();
        });
        // 
        // label8
        // 
        this.label8.AutoSize = true;
        this.label8.Location = new System.Drawing.Point(5, 76);
        this.label8.Name = "label8";
        this.label8.Size = new System.Drawing.Size(70, 13);
        this.label8.TabIndex = 11;
        this.label8.Text = "Snapshot List";
        // 
        // label7
        // 
        this.label7.AutoSize = true;
        this.label7.Location = new System.Drawing.Point(4, 134);
        this.label7.Name = "label7";
        this.label7.Size = new System.Drawing.Size(60, 13);
        this.label7.TabIndex = 12;
        this.label7.Text = "Compare 2";
        // 
        // serverGrid
        // 
        dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
        dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
        dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
        dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
        dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
        dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
        dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
        this.serverGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
        this.serverGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.serverGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Server});
        this.serverGrid.Location = new System.Drawing.Point(7, 223);
        this.serverGrid.Name = "serverGrid";
        this.serverGrid.RowHeadersWidth = 25;
        this.serverGrid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
        this.serverGrid.Size = new System.Drawing.Size(182, 150);
        this.serverGrid.TabIndex = 41;
        // 
        // Server
        // 
        this.Server.HeaderText = "Server";
        this.Server.Name = "Server";
        this.Server.Width = 155;
        // 
        // CMainForm3
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(812, 514);
        this.Controls.Add(this.serverGrid);
        this.Controls.Add(this.label7);
        this.Controls.Add(this.label8);
        this.Controls.Add(this.cbSnapshotServers);
        this.Controls.Add(this.cbSecondSnapshot);
        this.Controls.Add(this.cbFirstSnapshot);
        this.Controls.Add(this.testUoauthenticate);
        this.Controls.Add(this.getSnapshots);
        this.Controls.Add(this.cmdCreateReport);
        this.Controls.Add(this.listBox1);
        this.Controls.Add(this.button1);
        this.Name = "CMainForm3";
        this.Text = "FSCR";
        // FSCR_Load is attached to the Load event but has an empty body.
        this.Load += new System.EventHandler(this.FSCR_Load);
        ((System.ComponentModel.ISupportInitialize)(this.serverGrid)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private void FSCR_Load(object sender, EventArgs e)
    {
    }

    private Button button1;
    private ListBox listBox1;
    private Button cmdCreateReport;
    private Button testUoauthenticate;
    private CheckBox getSnapshots;
    private ComboBox cbSnapshotServers;
    private ComboBox cbFirstSnapshot;
    private ComboBox cbSecondSnapshot;
    private Label label8;
    private Label label7;
    /// <summary>
    /// Never assigned in this class, so the null check in Dispose skips it.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private DataGridView serverGrid;
    private DataGridViewTextBoxColumn Server;
}
