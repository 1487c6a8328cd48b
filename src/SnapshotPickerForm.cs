/*
 * Lets the user choose a module that has stored snapshots and two of its snapshots, then runs a
 * scan between them. The constructor fills ProductsCombobox with modules holding more than one
 * snapshot. UpdateSnaps then loads that module's snapshot times into both snapshot lists and into
 * the shared _dbExistingSnaps. If either step leaves nothing to compare, a warning is shown and
 * the form closes. Changing the module reloads the lists, and OK checks the database version
 * before passing the chosen indices and _dbExistingSnaps to AccessScanRunner.RunScan.
 * ChangeDetailsComparer orders FSChangeDetails by who, then by when.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using FSCRLib;
using NetWrixLib;
using NetWrixLib.DataBase.FS;
using NetWrixLib.TaskScheduler;

#endregion

public sealed class SnapshotPickerForm : Form
{
    #region Private Fields

    /// <summary>
    /// Snapshot times of the selected module as returned by GetAvailableSnapshotsByMO; both
    /// snapshot combo boxes list them in the same order, so a selected index there is a position in
    /// this list.
    /// </summary>
    private List<DateTime> _dbExistingSnaps;
    /// <summary>
    /// Every module with snapshots, including those with a single snapshot that
    /// TryFillProductsCombobox leaves out of the combo box.
    /// </summary>
    private string[] _existingProducts;
    private IContainer _iContainer = null;
    public CTaskInfo TaskInfo;
    private ComboBox cBeforeSnap;
    private ComboBox cAfterSnap;
    private Label label3;
    private PictureBox logo;
    private Label l_beforeSnap;
    private Label l_afterSnap;
    private LinkLabel l_LearnMore;
    private LinkLabel l_Update;
    private Label l_Copyright;
    private Button b_OK;
    private Button b_Browse;
    private Label l_Browse;
    private Label l_OKb;
    private Label l_Cancel1;
    private LinkLabel l_WBtemplate;
    private Label l_WBtemplate2;
    private Label l_Cancel2;
    private Button b_Cancel;
    private Label l_anotherDomain;
    private Label l_currentDomain;
    private Label l_AvailableProductsOnDomain;
    private ComboBox ProductsCombobox;

    #endregion Private Fields

    #region Public Constructors

    public SnapshotPickerForm(CTaskInfo taskInf)
    {
        try
        {
            InitializeComponent();

            TaskInfo = taskInf;

            // Reading Handle creates the window handle here, so AppendSystemMenu gets a valid
            // handle before the form is shown.
            IntPtr hwnd = Handle;
            About.AppendSystemMenu(hwnd.ToInt32());

            if (AppStartup.FullVersion)
            {
                l_Cancel1.Visible = false;
                l_WBtemplate.Visible = false;
                l_WBtemplate2.Visible = false;
            }

            AcceptButton = b_OK;
            CancelButton = b_Cancel;
            logo.Image = LocalizedText.GetIcon().ToBitmap();

            // Setting SelectedIndex inside this call raises ProductChanged, so UpdateSnaps already
            // runs once here and runs again below.
            bool prodValid = TryFillProductsCombobox();
            if (!prodValid)
            {
                // When no module has two snapshots but some module exists, setup goes on, and
                // UpdateSnaps, called with an empty module text, makes the final decision.
                prodValid = _existingProducts.Length != 0;
                if (!prodValid)
                {
                    var msg = CScheduledTaskMaster.GetReportWarningNoSnapshots();
                    MessageBox.Show(msg,
                        LocalizedText.GetText167(),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    Close();
                    return;
                }
            }

            prodValid = UpdateSnaps();
            if (!prodValid)
            {
                var msg = CScheduledTaskMaster.GetReportWarningNoSnapshots();
                MessageBox.Show(msg,
                    LocalizedText.GetText167(),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                Close();
                return;
            }

            l_anotherDomain.Text = taskInf.strDomainName;

            Updater updater = new Updater(
                About.title,
                About.productCode,
                About.version,
                AppStartup.ProductName);

            updater.StartUpdate(AppStartup.License, AppStartup.BackgroundMode);
        }
        catch (Exception ex)
        {
            string msg = String.Format(
                LocalizedText.GetText062(),
                taskInf.strDomainName,
                ex.Message);
            MessageBox.Show(msg, MessageCaptions.GetProductName(),
                MessageBoxButtons.OK, MessageBoxIcon.Error);

            Close();
        }
    }

    #endregion Public Constructors

    #region Private Methods

    /// <summary>
    /// Lists only modules whose snapshot count is above one, since a comparison needs two. Example:
    /// module A with 3 snapshots and module B with 1 give a box holding A alone, A selected, and a
    /// result of true; with no such module it returns false and the box stays empty.
    /// </summary>
    private bool TryFillProductsCombobox()
    {
        _existingProducts = FSSnapFunctions.GetAvailableSnapshotServer(TaskInfo.strLocalSavePath, AppStartup.GetProfileName());

        this.ProductsCombobox.Items.Clear();
        for (int i = 0; i < _existingProducts.Length; i++)
        {
            var snaps = FSSnapFunctions.GetAvailableSnapshotsByMO(
                TaskInfo.strLocalSavePath,
                AppStartup.GetProfileName(), _existingProducts[i]);
            if (snaps.Count > 1)
            {
                ProductsCombobox.Items.Add(_existingProducts[i]);
            }
        }
        if (ProductsCombobox.Items.Count > 0)
        {
            ProductsCombobox.SelectedIndex = 0;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fills both snapshot boxes with the same local-time strings and preselects the last two: with
    /// 5 snapshots Before gets index 3 and After gets index 4. With fewer than two, both boxes stay
    /// empty and it returns false. _dbExistingSnaps keeps the unconverted values that OK later
    /// passes on.
    /// </summary>
    private bool UpdateSnaps()
    {
        bool prodIsValid = true;

        _dbExistingSnaps = FSSnapFunctions.GetAvailableSnapshotsByMO(
            TaskInfo.strLocalSavePath,
            AppStartup.GetProfileName(), ProductsCombobox.Text);

        this.cBeforeSnap.Items.Clear();
        this.cAfterSnap.Items.Clear();
        if (_dbExistingSnaps.Count >= 2)
        {
            foreach (DateTime item in (_dbExistingSnaps))
            {
                cBeforeSnap.Items.Add(item.ToLocalTime().ToString());
                cAfterSnap.Items.Add(item.ToLocalTime().ToString());
            }

            cBeforeSnap.SelectedIndex = _dbExistingSnaps.Count - 2;
            cAfterSnap.SelectedIndex = _dbExistingSnaps.Count - 1;
        }
        else
        {
            prodIsValid = false;
        }
        return prodIsValid;
    }
    private void ProductChanged(object sender, EventArgs e)
    {
        // The result is ignored here, so a module with under two snapshots just leaves both boxes
        // empty until OK rejects the choice.
        UpdateSnaps();
    }

    #endregion Private Methods

    #region ____Events_______

    /// <summary>
    /// Requires the Before index to be strictly below the After index in list order; equal picks,
    /// and the -1 of two empty boxes, show an error and return. Valid indices go to RunScan
    /// together with _dbExistingSnaps.
    /// </summary>
    private void b_OK_Click(object sender, EventArgs e)
    {
        //inv chk
        if (cBeforeSnap.SelectedIndex >= cAfterSnap.SelectedIndex)
        {
            MessageBox.Show(LocalizedText.GetText061() + LocalizedText.GetText063(), MessageCaptions.GetProductName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }

        int iFirst = cBeforeSnap.SelectedIndex;
        int iSecond = cAfterSnap.SelectedIndex;

        // The database name is the job name, a StringTable string and the profile name, the same
        // name that b_Browse_Click configures; a false result leads to the warning branch below.
        var checkResult = DB_Utils.CheckDBVersionBeforeSaveProductChanges(
            MessageCaptions.GetDbType(),
            AppStartup.JobName + StringTable.GetString(1212688901) + AppStartup.GetProfileName(),
            AppStartup.DefaultWorkerLimit);
        if (checkResult)
        {
            Cursor oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            ScanReporter expClass = new ScanReporter();
            try
            {
                AccessScanRunner.RunScan(expClass, iFirst, iSecond, _dbExistingSnaps, TaskInfo, ProductsCombobox.Text);
                if (expClass.GetCancelled() || expClass.ProgressBar.doCancel)
                {
                    MessageBox.Show(LocalizedText.GetText092(),
                        MessageCaptions.GetProductName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show(LocalizedText.GetText055(), MessageCaptions.GetProductName(),
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(LocalizedText.GetText061() + ex.Message, MessageCaptions.GetProductName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Exceptions from the scan are caught above, so the wait cursor is restored on both
            // success and failure.
            Cursor.Current = oldCursor;
        }
        else
        {
            if (!String.IsNullOrEmpty(DB_Utils.UncompatibleDB))
            {
                MessageBox.Show(LocalizedText.GetText092() + StringTable.GetString(1212687568) + DB_Utils.UncompatibleDB,
                    LocalizedText.GetText167(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                MessageBox.Show(LocalizedText.GetText092(),
                    LocalizedText.GetText167(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

    }

    private void b_Browse_Click(object sender, EventArgs e)
    {
        // Opens database configuration for the same name the OK check uses, passing Owner.
        DB_Utils.ConfigureDB(MessageCaptions.GetDbType(),
            AppStartup.JobName + StringTable.GetString(1212688901) + AppStartup.GetProfileName(),
            false,
            AppStartup.DefaultWorkerLimit,
            AppStartup.DefaultIoLimit,
            Owner);
    }

    private void l_Update_LinkClicked(object sender,
                                      LinkLabelLinkClickedEventArgs e)
    {
        // Marks the link visited first; any failure to start the StringTable target is swallowed,
        // as in the other link handlers.
        l_Update.LinkVisited = true;
        try
        {
            Process.Start(StringTable.GetString(1212690509));
        }
        catch (Exception)
        {
        }
    }

    private void l_WBtemplate_Click(object sender, EventArgs e)
    {
        l_WBtemplate.LinkVisited = true;
        try
        {
            Process.Start(StringTable.GetString(1212692192));
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Also wired to b_Cancel.Click; b_Cancel is the CancelButton, so Escape reaches here too.
    /// </summary>
    private void l_Cancel2_Click(object sender, EventArgs e)
    {
        Close();
    }

    protected override void WndProc(ref Message m)
    {
        try
        {
            // The base handler runs first; then a WM_SYSCOMMAND (0x112) carrying 775 in WParam
            // opens About. Exceptions here are swallowed.
            base.WndProc(ref m);
            if ((m.Msg == 0x112) && (m.WParam.ToInt32() == 775))
            {
                About.Show();
            }
        }
        catch (Exception)
        {
        }
    }

    private void l_LearnMore_LinkClicked(object sender,
                                        LinkLabelLinkClickedEventArgs e)
    {
        l_LearnMore.LinkVisited = true;
        try
        {
            Process.Start(StringTable.GetString(1212692076));
        }
        catch (Exception)
        {
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (_iContainer != null))
        {
            _iContainer.Dispose();
        }
        base.Dispose(disposing);
    }

    #endregion ____Events_______

    #region

    /// <summary>
    /// Creates and lays out the controls and wires ProductsCombobox.SelectedIndexChanged to
    /// ProductChanged, so it must run before TryFillProductsCombobox in the constructor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SnapshotPickerForm));
        this.cBeforeSnap = new System.Windows.Forms.ComboBox();
        this.cAfterSnap = new System.Windows.Forms.ComboBox();
        this.label3 = new System.Windows.Forms.Label();
        this.logo = new System.Windows.Forms.PictureBox();
        this.l_beforeSnap = new System.Windows.Forms.Label();
        this.l_afterSnap = new System.Windows.Forms.Label();
        this.l_LearnMore = new System.Windows.Forms.LinkLabel();
        this.l_Update = new System.Windows.Forms.LinkLabel();
        this.l_Copyright = new System.Windows.Forms.Label();
        this.b_OK = new System.Windows.Forms.Button();
        this.b_Browse = new System.Windows.Forms.Button();
        this.l_Browse = new System.Windows.Forms.Label();
        this.l_OKb = new System.Windows.Forms.Label();
        this.l_Cancel1 = new System.Windows.Forms.Label();
        this.l_WBtemplate = new System.Windows.Forms.LinkLabel();
        this.l_WBtemplate2 = new System.Windows.Forms.Label();
        this.l_Cancel2 = new System.Windows.Forms.Label();
        this.b_Cancel = new System.Windows.Forms.Button();
        this.l_anotherDomain = new System.Windows.Forms.Label();
        this.l_currentDomain = new System.Windows.Forms.Label();
        this.l_AvailableProductsOnDomain = new System.Windows.Forms.Label();
        this.ProductsCombobox = new System.Windows.Forms.ComboBox();
        ((System.ComponentModel.ISupportInitialize)(this.logo)).BeginInit();
        this.SuspendLayout();
        // 
        // cBeforeSnap
        // 
        this.cBeforeSnap.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cBeforeSnap.FormattingEnabled = true;
        this.cBeforeSnap.Location = new System.Drawing.Point(143, 84);
        this.cBeforeSnap.Name = "cBeforeSnap";
        this.cBeforeSnap.Size = new System.Drawing.Size(199, 21);
        this.cBeforeSnap.TabIndex = 1;
        // 
        // cAfterSnap
        // 
        this.cAfterSnap.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cAfterSnap.FormattingEnabled = true;
        this.cAfterSnap.Location = new System.Drawing.Point(143, 111);
        this.cAfterSnap.Name = "cAfterSnap";
        this.cAfterSnap.Size = new System.Drawing.Size(199, 21);
        this.cAfterSnap.TabIndex = 2;
        // 
        // label3
        // 
        this.label3.Location = new System.Drawing.Point(50, 10);
        this.label3.Name = "label3";
        this.label3.Size = new System.Drawing.Size(283, 45);
        this.label3.TabIndex = 27;
        this.label3.Text = "File Server Change Reporter ® is now running Change Reporter Data Collection.";
        // 
        // logo
        // 
        this.logo.BackColor = System.Drawing.SystemColors.Control;
        this.logo.Location = new System.Drawing.Point(12, 12);
        this.logo.Name = "logo";
        this.logo.Size = new System.Drawing.Size(32, 32);
        this.logo.TabIndex = 32;
        this.logo.TabStop = false;
        // 
        // l_beforeSnap
        // 
        this.l_beforeSnap.AutoSize = true;
        this.l_beforeSnap.Location = new System.Drawing.Point(10, 87);
        this.l_beforeSnap.Name = "l_beforeSnap";
        this.l_beforeSnap.Size = new System.Drawing.Size(75, 13);
        this.l_beforeSnap.TabIndex = 33;
        this.l_beforeSnap.Text = "Before Snap";
        // 
        // l_afterSnap
        // 
        this.l_afterSnap.AutoSize = true;
        this.l_afterSnap.Location = new System.Drawing.Point(9, 114);
        this.l_afterSnap.Name = "l_afterSnap";
        this.l_afterSnap.Size = new System.Drawing.Size(76, 13);
        this.l_afterSnap.TabIndex = 34;
        this.l_afterSnap.Text = "After Snap";
        // 
        // l_LearnMore
        // 
        this.l_LearnMore.AutoSize = true;
        this.l_LearnMore.Location = new System.Drawing.Point(11, 295);
        this.l_LearnMore.Name = "l_LearnMore";
        this.l_LearnMore.Size = new System.Drawing.Size(262, 13);
        this.l_LearnMore.TabIndex = 7;
        this.l_LearnMore.TabStop = true;
        this.l_LearnMore.Text = "Learn more about Example Software Inc. and Change Reporter";
        this.l_LearnMore.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.l_LearnMore_LinkClicked);
        // 
        // l_Update
        // 
        this.l_Update.AutoSize = true;
        this.l_Update.Location = new System.Drawing.Point(198, 264);
        this.l_Update.Name = "l_Update";
        this.l_Update.Size = new System.Drawing.Size(121, 13);
        this.l_Update.TabIndex = 6;
        this.l_Update.TabStop = true;
        this.l_Update.Text = "Update available! Click to view.";
        this.l_Update.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.l_Update_LinkClicked);
        // 
        // l_Copyright
        // 
        this.l_Copyright.AutoSize = true;
        this.l_Copyright.Location = new System.Drawing.Point(11, 264);
        this.l_Copyright.Name = "l_Copyright";
        this.l_Copyright.Size = new System.Drawing.Size(195, 13);
        this.l_Copyright.TabIndex = 37;
        this.l_Copyright.Text = "Copyright © Example Software Inc. All rights reserved.";
        // 
        // b_OK
        // 
        this.b_OK.DialogResult = System.Windows.Forms.DialogResult.None;
        this.b_OK.Location = new System.Drawing.Point(267, 167);
        this.b_OK.Name = "b_OK";
        this.b_OK.Size = new System.Drawing.Size(75, 23);
        this.b_OK.TabIndex = 4;
        this.b_OK.Text = "OK";
        this.b_OK.UseVisualStyleBackColor = true;
        this.b_OK.Click += new System.EventHandler(this.b_OK_Click);
        // 
        // b_Browse
        // 
        this.b_Browse.DialogResult = System.Windows.Forms.DialogResult.None;
        this.b_Browse.Location = new System.Drawing.Point(267, 138);
        this.b_Browse.Name = "b_Browse";
        this.b_Browse.Size = new System.Drawing.Size(75, 23);
        this.b_Browse.TabIndex = 3;
        this.b_Browse.Text = "DB Setting";
        this.b_Browse.UseVisualStyleBackColor = true;
        this.b_Browse.Click += new System.EventHandler(this.b_Browse_Click);
        // 
        // l_Browse
        // 
        this.l_Browse.AutoSize = true;
        this.l_Browse.Location = new System.Drawing.Point(9, 143);
        this.l_Browse.Name = "l_Browse";
        this.l_Browse.Size = new System.Drawing.Size(219, 13);
        this.l_Browse.TabIndex = 41;
        this.l_Browse.Text = "Click on DB Setting to configure database settings";
        // 
        // l_OKb
        // 
        this.l_OKb.AutoSize = true;
        this.l_OKb.Location = new System.Drawing.Point(9, 172);
        this.l_OKb.Name = "l_OKb";
        this.l_OKb.Size = new System.Drawing.Size(122, 13);
        this.l_OKb.TabIndex = 42;
        this.l_OKb.Text = "Click OK button to continue";
        // 
        // l_Cancel1
        // 
        this.l_Cancel1.Location = new System.Drawing.Point(10, 221);
        this.l_Cancel1.Name = "l_Cancel1";
        this.l_Cancel1.Size = new System.Drawing.Size(341, 43);
        this.l_Cancel1.TabIndex = 43;
        this.l_Cancel1.Text = "The Create Report dialog enables you to run new reports based on report sets that" +
            " you created in the Report Manager. It is recommended for administrators use onl" +
            "y.";
        // 
        // l_WBtemplate
        // 
        this.l_WBtemplate.AutoSize = true;
        this.l_WBtemplate.Location = new System.Drawing.Point(106, 278);
        this.l_WBtemplate.Name = "l_WBtemplate";
        this.l_WBtemplate.Size = new System.Drawing.Size(86, 13);
        this.l_WBtemplate.TabIndex = 8;
        this.l_WBtemplate.TabStop = true;
        this.l_WBtemplate.Text = "Workbook Guide";
        this.l_WBtemplate.Click += new System.EventHandler(this.l_WBtemplate_Click);
        // 
        // l_WBtemplate2
        // 
        this.l_WBtemplate2.Location = new System.Drawing.Point(189, 278);
        this.l_WBtemplate2.Name = "l_WBtemplate2";
        this.l_WBtemplate2.Size = new System.Drawing.Size(144, 17);
        this.l_WBtemplate2.TabIndex = 45;
        this.l_WBtemplate2.Text = "– Learn how to read reports.";
        // 
        // l_Cancel2
        // 
        this.l_Cancel2.AutoSize = true;
        this.l_Cancel2.Location = new System.Drawing.Point(10, 201);
        this.l_Cancel2.Name = "l_Cancel2";
        this.l_Cancel2.Size = new System.Drawing.Size(233, 13);
        this.l_Cancel2.TabIndex = 47;
        this.l_Cancel2.Text = "Click Cancel to close this dialog without running reports.";
        // 
        // b_Cancel
        // 
        this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.b_Cancel.Location = new System.Drawing.Point(267, 196);
        this.b_Cancel.Name = "b_Cancel";
        this.b_Cancel.Size = new System.Drawing.Size(75, 23);
        this.b_Cancel.TabIndex = 5;
        this.b_Cancel.Text = "Cancel";
        this.b_Cancel.UseVisualStyleBackColor = true;
        this.b_Cancel.Click += new System.EventHandler(this.l_Cancel2_Click);
        // 
        // l_anotherDomain
        // 
        this.l_anotherDomain.AutoSize = true;
        this.l_anotherDomain.Location = new System.Drawing.Point(139, 49);
        this.l_anotherDomain.Name = "l_anotherDomain";
        this.l_anotherDomain.Size = new System.Drawing.Size(70, 13);
        this.l_anotherDomain.TabIndex = 50;
        this.l_anotherDomain.Text = "PLaceholder";
        this.l_anotherDomain.Visible = false;
        // 
        // l_currentDomain
        // 
        this.l_currentDomain.AutoSize = true;
        this.l_currentDomain.Location = new System.Drawing.Point(11, 49);
        this.l_currentDomain.Name = "l_currentDomain";
        this.l_currentDomain.Size = new System.Drawing.Size(75, 13);
        this.l_currentDomain.TabIndex = 49;
        this.l_currentDomain.Text = "Placeholder Short descr";
        this.l_currentDomain.Visible = false;
        // 
        // l_AvailableProductsOnDomain
        // 
        this.l_AvailableProductsOnDomain.AutoSize = true;
        this.l_AvailableProductsOnDomain.Location = new System.Drawing.Point(10, 60);
        this.l_AvailableProductsOnDomain.Name = "l_AvailableProductsOnDomain";
        this.l_AvailableProductsOnDomain.Size = new System.Drawing.Size(60, 13);
        this.l_AvailableProductsOnDomain.TabIndex = 52;
        this.l_AvailableProductsOnDomain.Text = "Modules With Data";
        // 
        // ProductsCombobox
        // 
        this.ProductsCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.ProductsCombobox.FormattingEnabled = true;
        this.ProductsCombobox.Location = new System.Drawing.Point(143, 57);
        this.ProductsCombobox.Name = "ProductsCombobox";
        this.ProductsCombobox.Size = new System.Drawing.Size(199, 21);
        this.ProductsCombobox.TabIndex = 0;
        this.ProductsCombobox.SelectedIndexChanged += new System.EventHandler(this.ProductChanged);
        // 
        // frmFSCR
        // 
        this.AcceptButton = this.b_OK;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.b_Cancel;
        this.ClientSize = new System.Drawing.Size(355, 313);
        this.Controls.Add(this.l_AvailableProductsOnDomain);
        this.Controls.Add(this.ProductsCombobox);
        this.Controls.Add(this.l_anotherDomain);
        this.Controls.Add(this.l_currentDomain);
        this.Controls.Add(this.l_Cancel2);
        this.Controls.Add(this.b_Cancel);
        this.Controls.Add(this.l_WBtemplate2);
        this.Controls.Add(this.l_WBtemplate);
        this.Controls.Add(this.l_Cancel1);
        this.Controls.Add(this.l_OKb);
        this.Controls.Add(this.l_Browse);
        this.Controls.Add(this.b_Browse);
        this.Controls.Add(this.l_LearnMore);
        this.Controls.Add(this.l_Update);
        this.Controls.Add(this.l_Copyright);
        this.Controls.Add(this.b_OK);
        this.Controls.Add(this.l_afterSnap);
        this.Controls.Add(this.l_beforeSnap);
        this.Controls.Add(this.logo);
        this.Controls.Add(this.label3);
        this.Controls.Add(this.cAfterSnap);
        this.Controls.Add(this.cBeforeSnap);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.MaximizeBox = false;
        this.Name = "frmFSCR";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "File Server Change Reporter ®";
        ((System.ComponentModel.ISupportInitialize)(this.logo)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
    #endregion
}

#region

/// <summary>
/// Orders FSChangeDetails objects by who, then by when; casting throws for any other type.
/// </summary>
internal sealed class ChangeDetailsComparer : IComparer
{
    #region Public Methods

    public int Compare(object x, object y)
    {
        int retVal = 0;
        // string.Compare is skipped only when both who values are null; with one null, the null
        // side sorts first. Equal or both-null who values fall back to comparing when. Example:
        // who "a" against "b" gives a negative result without looking at when.
        if (((FSChangeDetails)x).who != null || ((FSChangeDetails)y).who != null)
        {
            retVal = string.Compare(((FSChangeDetails)x).who, ((FSChangeDetails)y).who);
        }
        if (retVal == 0)
        {
            retVal = ((FSChangeDetails)x).when.CompareTo(((FSChangeDetails)y).when);
        }
        return retVal;
    }

    #endregion Public Methods
}

#endregion
