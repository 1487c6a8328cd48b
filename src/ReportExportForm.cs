/*
 * A dialog for choosing a server, a pair of snapshot dates and a report type, and for exporting a
 * file-system change report as HTML or MHT. The constructor fills the server list and then the
 * date lists; changing the server reloads the dates. The Generate button opens a format menu, and
 * each menu item sets `disposition` and then calls ExportReport. ExportReport collects changes
 * into an FSObjects by merging stored changes files, by comparing two dumps, or by both, and then
 * drives a FileSystemReport. When the static `isExportMode` is set beforehand, the constructor
 * runs one export from the static fields without any dialog and closes the form.
 */
using NetWrixLib;
using NetWrix.ChangeReporterProviderLib;
using NetWrixLib.DataBase.FS;
using NetWrixLib.TaskScheduler;
using sessioninterfaces;
using sessioninterfaces.ChangesManager;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using FSCRLib;

public sealed class ReportExportForm : Form
{
    /// <summary>
    /// Dates for the selected server, in the same order as the items of both date combos, so a
    /// combo's SelectedIndex indexes this list directly.
    /// </summary>
    private List<DateTime> snapshotDates;
    /// <summary>
    /// Every server that has snapshots, including servers with fewer than two, which are left out
    /// of the server combo.
    /// </summary>
    private string[] snapshotServers;
    /// <summary>
    /// When true, the constructor exports at once using the static fields below, ExportReport skips
    /// the save dialog and does not open the result, and the form closes itself.
    /// </summary>
    public static bool isExportMode = false;
    public CTaskInfo TaskInfo;
    /// <summary>
    /// In export mode, FromDate and ToDate are found in snapshotDates by IndexOf, so they must
    /// equal stored snapshot values exactly.
    /// </summary>
    public static DateTime FromDate;
    public static DateTime ToDate;
    /// <summary>
    /// exportStartDate and exportEndDate are copied into the report's rangeStart and rangeEnd only
    /// in export mode.
    /// </summary>
    public static DateTime exportStartDate = DateTime.MinValue;
    public static DateTime exportEndDate = DateTime.MinValue;
    public static string defaultFolder = string.Empty;
    public static string exportFileName = string.Empty;
    public static string exportServerName = string.Empty;
    public static string exportProfilePath = string.Empty;
    /// <summary>
    /// Report type index used in export mode; the valid range is 0 to 3 in the full version and 0
    /// to 1 otherwise.
    /// </summary>
    public static int defaultCompareIndex = 0;
    private ComboBox fromDateComboBox;
    private ComboBox toDateComboBox;
    private Label descriptionLabel;
    /// <summary>
    /// Starts from the task's ReportDisposition and is overwritten by the format menu items; it
    /// selects the save filter, how the report text is built and how the output file is produced.
    /// </summary>
    private EmailReportDisposition disposition = EmailReportDisposition.EmailHTML;
    private PictureBox iconPictureBox;
    private Label fromDateLabel;
    private Label toDateLabel;
    private LinkLabel supportLinkLabel;
    private LinkLabel webSiteLinkLabel;
    private Label contactLabel;
    private Button closeButton;
    private Button generateButton;
    private Label generateHintLabel;
    private Label trialInfoLabel;
    private Label serverLabel;
    private ComboBox serverComboBox;
    private LinkLabel reportsLinkLabel;
    private ComboBox reportTypeComboBox;
    private Label reportTypeLabel;
    private Label noteLabel;
    private Button changesManagerButton;
    private Label purchaseLabel;
    private LinkLabel purchaseLinkLabel;
    private IContainer components = null;
    private ContextMenuStrip formatMenu;
    private ToolStripMenuItem htmlMenuItem;
    private ToolStripMenuItem mhtMenuItem;

    public ReportExportForm(CTaskInfo taskInfo)
    {
        try
        {
            this.InitializeComponent();
            this.generateButton.Image = Funcs.GetTriangleBitmap();
            this.TaskInfo = taskInfo;
            this.disposition = taskInfo.ReportDisposition;
            // Reading Handle creates the window handle so the system menu item can be added;
            // WndProc handles clicks on that item.
            About.AppendSystemMenu(base.Handle.ToInt32());
            if (AppStartup.FullVersion)
            {
                this.trialInfoLabel.Visible = false;
                this.purchaseLinkLabel.Visible = false;
                this.purchaseLabel.Visible = false;
            }
            base.AcceptButton = this.generateButton;
            base.CancelButton = this.closeButton;
            this.noteLabel.Text = LocalizedText.GetText027();
            this.iconPictureBox.Image = LocalizedText.GetIcon().ToBitmap();
            // The item order sets the meaning of each index in ExportReport: index 1 maps to
            // StateOverTime in the full version and to State_Reconvol otherwise.
            if (AppStartup.FullVersion)
            {
                this.reportTypeComboBox.Items.Add(LocalizedText.GetText162());
                this.reportTypeComboBox.Items.Add(LocalizedText.GetText164());
                this.reportTypeComboBox.Items.Add(LocalizedText.GetText161());
                this.reportTypeComboBox.Items.Add(LocalizedText.GetText163());
            }
            else
            {
                this.reportTypeComboBox.Items.Add(LocalizedText.GetText162());
                this.reportTypeComboBox.Items.Add(LocalizedText.GetText161());
            }
            this.reportTypeComboBox.SelectedIndex = 0;
            // Each combo first gets one item holding the preset value; LoadSnapshotDates then
            // replaces the date items for the named server, and ExportReport reselects FromDate
            // and ToDate by lookup. PerformClick on the Cancel button closes the form afterwards.
            if (isExportMode)
            {
                this.serverComboBox.Items.Add(exportServerName);
                this.serverComboBox.Text = exportServerName;
                this.fromDateComboBox.Items.Add(FromDate.ToString());
                this.fromDateComboBox.Text = FromDate.ToString();
                this.toDateComboBox.Items.Add(ToDate.ToString());
                this.toDateComboBox.Text = ToDate.ToString();
                this.reportTypeComboBox.SelectedIndex = defaultCompareIndex;
                this.LoadSnapshotDates();
                this.ExportReport();
                base.CancelButton.PerformClick();
            }
            else
            {
                string text;
                // Warns and stops only when no server qualifies and no server has snapshots at
                // all; if servers exist but none has two snapshots, control falls through to
                // LoadSnapshotDates, which judges by its own count.
                if (!this.LoadSnapshotServers() && (this.snapshotServers.Length == 0))
                {
                    text = CScheduledTaskMaster.GetReportWarningNoSnapshots();
                    MessageBox.Show(text, LocalizedText.GetText167(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    base.Close();
                    return;
                }
                if (!this.LoadSnapshotDates())
                {
                    text = CScheduledTaskMaster.GetReportWarningNoSnapshots();
                    MessageBox.Show(text, LocalizedText.GetText167(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    base.Close();
                }
                else
                {
                    // The update check starts only after the server and date lists have loaded
                    // successfully.
                    Updater updater = new Updater(About.title, About.productCode, About.version, AppStartup.ProductName);
                    updater.StartUpdate(AppStartup.License, AppStartup.BackgroundMode);
                }
            }
        }
        catch (Exception exception)
        {
            // Any failure during setup is reported with its message and closes the form.
            MessageBox.Show(LocalizedText.GetText079() + exception.Message, MessageCaptions.GetTitle(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            base.Close();
        }
    }

    public EmailReportDisposition GetDisposition()
    {
        return this.disposition;
    }

    /// <summary>
    /// Keeps only servers with more than one snapshot, because a report needs two dates. For
    /// example, if server A has 3 snapshots and server B has 1, only A is listed. Selecting index 0
    /// fires SelectedIndexChanged, which loads the dates for that server. Returns false when no
    /// server qualifies.
    /// </summary>
    private bool LoadSnapshotServers()
    {
        this.snapshotServers = FSSnapFunctions.GetAvailableSnapshotServer(this.TaskInfo.strLocalSavePath, this.TaskInfo.profileName);
        this.serverComboBox.Items.Clear();
        for (int index = 0; index < this.snapshotServers.Length; index++)
        {
            if (FSSnapFunctions.GetAvailableSnapshotsByMO(this.TaskInfo.strLocalSavePath, this.TaskInfo.profileName, this.snapshotServers[index]).Count > 1)
            {
                this.serverComboBox.Items.Add(this.snapshotServers[index]);
            }
        }
        if (this.serverComboBox.Items.Count > 0)
        {
            this.serverComboBox.SelectedIndex = 0;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fills both date combos with identical items for the server currently shown and preselects
    /// the last two snapshots; for example, 5 dates give From index 3 and To index 4. With fewer
    /// than two dates the combos stay empty and the result is false.
    /// </summary>
    private bool LoadSnapshotDates()
    {
        bool flag = true;
        this.snapshotDates = FSSnapFunctions.GetAvailableSnapshotsByMO(this.TaskInfo.strLocalSavePath, this.TaskInfo.profileName, this.serverComboBox.Text);
        this.fromDateComboBox.Items.Clear();
        this.toDateComboBox.Items.Clear();
        if (this.snapshotDates.Count >= 2)
        {
            foreach (DateTime time in this.snapshotDates)
            {
                // The combos display local time while snapshotDates keeps the stored values, so a
                // selection is mapped back by index, not by its text.
                this.fromDateComboBox.Items.Add(time.ToLocalTime().ToString());
                this.toDateComboBox.Items.Add(time.ToLocalTime().ToString());
            }
            this.fromDateComboBox.SelectedIndex = this.snapshotDates.Count - 2;
            this.toDateComboBox.SelectedIndex = this.snapshotDates.Count - 1;
        }
        else
        {
            flag = false;
        }
        return flag;
    }

    private void OnCloseClick(object sender, EventArgs e)
    {
        base.Close();
    }

    /// <summary>
    /// An empty server or date selection means there is nothing to compare, so the no-snapshots
    /// warning is shown instead.
    /// </summary>
    private void ExportReport()
    {
        if (string.IsNullOrEmpty(this.serverComboBox.Text) || string.IsNullOrEmpty(this.fromDateComboBox.Text) || string.IsNullOrEmpty(this.toDateComboBox.Text))
        {
            string warning = CScheduledTaskMaster.GetReportWarningNoSnapshots();
            MessageBox.Show(warning, LocalizedText.GetText167(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return;
        }
        SaveFileDialog dialog = new SaveFileDialog();
        // Only HTML and MHT set a filter and a default name; any other disposition leaves the
        // dialog defaults.
        if (this.disposition == EmailReportDisposition.EmailHTML)
        {
            dialog.Filter = StringTable.GetString(1212691615);
            dialog.FileName = StringTable.GetString(1212691811);
        }
        else if (this.disposition == EmailReportDisposition.EmailMHTM)
        {
            dialog.Filter = StringTable.GetString(1212691782);
            dialog.FileName = StringTable.GetString(1212691749);
        }
        dialog.CheckFileExists = false;
        dialog.OverwritePrompt = true;
        dialog.CheckPathExists = true;
        dialog.Title = LocalizedText.GetText147();
        List<DateTime> list = new List<DateTime>();
        FSObjects objects = new FSObjects();
        // Interactively, cancelling the dialog ends the export; in export mode the dialog is never
        // shown and the target comes from exportFileName.
        if (!isExportMode && (dialog.ShowDialog() != DialogResult.OK))
        {
            return;
        }
        if (isExportMode)
        {
            dialog.FileName = exportFileName;
        }
        string fileName = dialog.FileName;
        Cursor current = Cursor.Current;
        Cursor.Current = Cursors.WaitCursor;
        string fromDump = string.Empty;
        string toDump = string.Empty;
        string lastChangesFile = string.Empty;
        string dumpDir = FSSnapFunctions.GetDumpDir(this.TaskInfo.strLocalSavePath, this.TaskInfo.profileName, this.serverComboBox.Text);
        ChangesManager manager = new ChangesManager(dumpDir, eSessionProvider.ChangesManager);
        // `list` holds the snapshot dates that have a stored changes file in this server's dump
        // folder.
        list = manager.GetAvailableChanges(dumpDir, FSSnapFunctions.GetSnapshotFileExt());
        if (isExportMode)
        {
            this.fromDateComboBox.SelectedIndex = this.snapshotDates.IndexOf(FromDate);
            this.toDateComboBox.SelectedIndex = this.snapshotDates.IndexOf(ToDate);
        }
        // Both ends have changes files, so only files are merged, starting one date after From
        // unless From is the last item. For example, dates d0..d4 with From=1 and To=3 merge d2
        // through d3.
        if (list.Contains(this.snapshotDates[this.fromDateComboBox.SelectedIndex]) && list.Contains(this.snapshotDates[this.toDateComboBox.SelectedIndex]))
        {
            int fromIndex = (this.fromDateComboBox.SelectedIndex == (this.fromDateComboBox.Items.Count - 1)) ? this.fromDateComboBox.SelectedIndex : (this.fromDateComboBox.SelectedIndex + 1);
            lastChangesFile = MergeChangesFiles(this.snapshotDates, objects, dumpDir, this.snapshotDates[fromIndex], this.snapshotDates[this.toDateComboBox.SelectedIndex]);
        }
        else if (!list.Contains(this.snapshotDates[this.fromDateComboBox.SelectedIndex]) && list.Contains(this.snapshotDates[this.toDateComboBox.SelectedIndex]))
        {
            fromDump = FSSnapFunctions.GetDumpDir(this.TaskInfo.strLocalSavePath, this.TaskInfo.profileName, this.serverComboBox.Text) + Path.DirectorySeparatorChar + FSSnapFunctions.ConstructFileName(this.snapshotDates[this.fromDateComboBox.SelectedIndex]);
            int index = this.snapshotDates.IndexOf(list[0]);
            // When the first changes date is the very first snapshot, there is no earlier dump to
            // compare with, so only the merge runs.
            if (index > 0)
            {
                toDump = FSSnapFunctions.GetDumpDir(this.TaskInfo.strLocalSavePath, this.TaskInfo.profileName, this.serverComboBox.Text) + Path.DirectorySeparatorChar + FSSnapFunctions.ConstructFileName(this.snapshotDates[index - 1]);
                AppendChangesToObjects(objects, fromDump, toDump);
            }
            lastChangesFile = MergeChangesFiles(this.snapshotDates, objects, dumpDir, this.snapshotDates[index], this.snapshotDates[this.toDateComboBox.SelectedIndex]);
        }
        else
        {
            fromDump = FSSnapFunctions.GetDumpDir(this.TaskInfo.strLocalSavePath, this.TaskInfo.profileName, this.serverComboBox.Text) + Path.DirectorySeparatorChar + FSSnapFunctions.ConstructFileName(this.snapshotDates[this.fromDateComboBox.SelectedIndex]);
            toDump = FSSnapFunctions.GetDumpDir(this.TaskInfo.strLocalSavePath, this.TaskInfo.profileName, this.serverComboBox.Text) + Path.DirectorySeparatorChar + FSSnapFunctions.ConstructFileName(this.snapshotDates[this.toDateComboBox.SelectedIndex]);
            AppendChangesToObjects(objects, fromDump, toDump);
        }
        FileSystemReport report = null;
        this.TaskInfo.ReportDisposition = this.disposition;
        report = new FileSystemReport(this.TaskInfo.profileName, this.TaskInfo);
        // The collected lists are copied into new ArrayLists that the report owns.
        report.ChangeResult().changes = new ArrayList(objects.fso_changes);
        report.accessSet.changes = new ArrayList(objects.fso_access);
        report.workingType = ProductWorkingType.Undefined;
        // fromDump is empty in the merge-only case, so the server name is taken from the last
        // merged changes file whenever one exists.
        if (string.IsNullOrEmpty(lastChangesFile))
        {
            report.SetServerName(FSSnapFunctions.GetServerNameByPathDump(fromDump));
        }
        else
        {
            report.SetServerName(FSSnapFunctions.GetServerNameByPathDump(lastChangesFile));
        }
        report.SetApplyFilter(true);
        if (this.reportTypeComboBox.SelectedIndex == 0)
        {
            report.compareType = ReportCompareType.Actions;
        }
        else if (this.reportTypeComboBox.SelectedIndex == 1)
        {
            if (AppStartup.FullVersion)
            {
                report.compareType = ReportCompareType.StateOverTime;
            }
            else
            {
                report.compareType = ReportCompareType.State_Reconvol;
            }
        }
        else if (this.reportTypeComboBox.SelectedIndex == 2)
        {
            report.compareType = ReportCompareType.State_Reconvol;
        }
        else if (this.reportTypeComboBox.SelectedIndex == 3)
        {
            report.compareType = ReportCompareType.Overview;
        }
        StringBuilder builder = new StringBuilder();
        string arg = string.Empty;
        // Export mode builds the period from the combo text, which is local time, and appends the
        // server name; interactive mode uses the stored snapshot values.
        if (isExportMode)
        {
            arg = MessageTexts.GetPeriodText() + this.fromDateComboBox.Text + StringTable.GetString(1212691721) + this.toDateComboBox.Text + StringTable.GetString(1212691959) + exportServerName;
        }
        else
        {
            arg = MessageTexts.GetPeriodText() + this.snapshotDates[this.fromDateComboBox.SelectedIndex].ToString() + StringTable.GetString(1212691721) + this.snapshotDates[this.toDateComboBox.SelectedIndex].ToString();
        }
        builder.Append(string.Format(LocalizedText.GetText142(), arg));
        // Interactively the report goes through ReportPublisher; in export mode the range and a
        // progress bar are set and Generate runs directly.
        if (!isExportMode)
        {
            ReportPublisher.Publish(report);
        }
        else
        {
            FSChanges changes = new FSChanges();
            FSAccesses accesses = new FSAccesses();
            report.rangeStart = exportStartDate;
            report.rangeEnd = exportEndDate;
            report.workingType = ProductWorkingType.Undefined;
            ProgressBarF.ExportToSharedMemory_Progress = true;
            report.progressBar = new ProgressBarF();
            report.Generate(ref changes, ref accesses);
        }
        Trace.TraceInformation(StringTable.GetString(1212691936));
        // HTML output is the accumulated header plus the report text; MHT uses the file that the
        // report produces at AttachmentPath.
        switch (this.disposition)
        {
            case EmailReportDisposition.EmailHTML:
                builder.Append(report.BuildReportText());
                break;

            case EmailReportDisposition.EmailMHTM:
                break;
        }
        // The dumps are released before any output is written, whether or not the report was
        // aborted.
        report.ReleaseDumps();
        // An aborted report writes nothing and only shows a notice.
        if (report.IsAborted())
        {
            MessageBox.Show(LocalizedText.GetText156(), MessageCaptions.GetTitle(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        else
        {
            FileInfo info = new FileInfo(fileName);
            // Makes sure the target folder exists before the file is written or moved there.
            if (!info.Directory.Exists)
            {
                if (!info.Directory.Parent.Exists)
                {
                    info.Directory.Parent.Create();
                }
                info.Directory.Create();
            }
            switch (this.disposition)
            {
                case EmailReportDisposition.EmailHTML:
                    builder.Append(LocalizedText.GetText141());
                    using (StreamWriter writer = new StreamWriter(fileName))
                    {
                        // Every occurrence of one table string is removed from the final text
                        // before it is written.
                        writer.Write(builder.ToString().Replace(StringTable.GetString(1212691890), string.Empty));
                    }
                    // The file is opened with its default handler only interactively, and any
                    // failure to open it is ignored.
                    if (!isExportMode)
                    {
                        try
                        {
                            Process.Start(fileName);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    break;

                case EmailReportDisposition.EmailMHTM:
                    // File.Move throws if the destination exists, so an existing file is deleted
                    // first; interactively the save dialog has already asked before overwriting.
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                    File.Move(report.AttachmentPath(), fileName);
                    if (!isExportMode)
                    {
                        try
                        {
                            Process.Start(fileName);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    Cursor.Current = current;
                    break;
            }
        }
    }

    /// <summary>
    /// Asks the changes manager for the dates between fromDate and toDate, reads each matching
    /// changes file, and appends its non-null access and change lists to `target`, whose lists must
    /// already exist. A file that cannot be read is traced and skipped, but its path still counts
    /// as the last path. Returns the full path of the last file, or an empty string when the range
    /// yields none.
    /// </summary>
    public static string MergeChangesFiles(List<DateTime> dates, FSObjects target, string dumpDir, DateTime fromDate, DateTime toDate)
    {
        ChangesManager manager = new ChangesManager(dumpDir, eSessionProvider.ChangesManager);
        List<DateTime> fromtoDateChanges = manager.GetfromDatetoDateChanges(dates, fromDate, toDate);
        List<string> changesFiles = new List<string>();
        string lastChangesPath = string.Empty;
        foreach (DateTime time in fromtoDateChanges)
        {
            changesFiles.Add(manager.ConstructChangesFileName(time, FSSnapFunctions.GetSnapshotFileExt()));
        }
        foreach (string changesFile in changesFiles)
        {
            FSObjects objects = null;
            try
            {
                objects = manager.ReadChanges<FSObjects>(changesFile);
            }
            catch (Exception exception)
            {
                Trace.TraceWarning(StringTable.GetString(1212691875) + changesFile + StringTable.GetString(1212687568) + exception.ToString());
            }
            if (objects != null)
            {
                if (objects.fso_access != null)
                {
                    target.fso_access.AddRange(objects.fso_access);
                }
                if (objects.fso_changes != null)
                {
                    target.fso_changes.AddRange(objects.fso_changes);
                }
            }
            lastChangesPath = Path.Combine(dumpDir, changesFile);
        }
        return lastChangesPath;
    }

    /// <summary>
    /// Compares two dumps using the global task configuration with filtering on, then appends the
    /// resulting changes and accesses to `target`. Empty or null results add nothing. ToArray with
    /// a type requires every element to be of that type.
    /// </summary>
    public static void AppendChangesToObjects(FSObjects target, string fromDump, string toDump)
    {
        FileSystemReport report = new FileSystemReport(fromDump, toDump, AppStartup.TaskConfig);
        report.SetApplyFilter(true);
        report.SetServerName(FSSnapFunctions.GetServerNameByPathDump(fromDump));
        FSChanges changes = new FSChanges();
        FSAccesses accesses = new FSAccesses();
        report.Generate(ref changes, ref accesses);
        if (((report != null) && (report.ChangeResult() != null)) && ((report.ChangeResult().changes != null) && (report.ChangeResult().changes.Count != 0)))
        {
            FSChangeElem[] fso_changes = (FSChangeElem[]) report.ChangeResult().changes.ToArray(typeof(FSChangeElem));
            target.fso_changes.AddRange(fso_changes);
        }
        if (((report != null) && (report.accessSet != null)) && ((report.accessSet.changes != null) && (report.accessSet.changes.Count != 0)))
        {
            FSAccessElem[] fso_access = (FSAccessElem[]) report.accessSet.changes.ToArray(typeof(FSAccessElem));
            target.fso_access.AddRange(fso_access);
        }
    }

    /// <summary>
    /// Normal processing runs first. 0x112 is WM_SYSCOMMAND; when its wParam equals the id 0x307,
    /// the About window is shown. Exceptions raised here are swallowed.
    /// </summary>
    protected override void WndProc(ref Message m)
    {
        try
        {
            base.WndProc(ref m);
            if (m.Msg == 0x112)
            {
                if (m.WParam.ToInt32() == 0x307)
                {
                    About.Show();
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Opens a table string through the shell; any failure is ignored.
    /// </summary>
    private void OnWebSiteLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        this.webSiteLinkLabel.LinkVisited = true;
        try
        {
            Process.Start(StringTable.GetString(1212691864));
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Opens a table string through the shell; any failure is ignored.
    /// </summary>
    private void OnSupportLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        this.supportLinkLabel.LinkVisited = true;
        try
        {
            Process.Start(StringTable.GetString(1212692076));
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// In the full version, when the lookup keyed by job name, a separator and profile name reports
    /// it as enabled, this opens the report manager location plus a suffix; otherwise a message is
    /// shown. Exceptions are swallowed.
    /// </summary>
    private void OnReportsLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        this.reportsLinkLabel.LinkVisited = true;
        try
        {
            string text;
            if (AppStartup.FullVersion)
            {
                if (NetWrixLib.DB_Utils.GetAREnabled(MessageCaptions.GetProductKey(), AppStartup.JobName + StringTable.GetString(1212688901) + this.TaskInfo.profileName))
                {
                    Process.Start(NetWrixLib.DB_Utils.GetDBReportManager(MessageCaptions.GetProductKey(), AppStartup.JobName + StringTable.GetString(1212688901) + this.TaskInfo.profileName) + StringTable.GetString(1212692025));
                }
                else
                {
                    text = LocalizedText.GetText030();
                    MessageBox.Show(text, MessageCaptions.GetTitle(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            else
            {
                text = LocalizedText.GetText129();
                MessageBox.Show(text, MessageCaptions.GetTitle(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// A result of 0 disables the button and -1 closes the form; any other value leaves the form
    /// unchanged.
    /// </summary>
    private void OnChangesManagerClick(object sender, EventArgs e)
    {
        int num = NetWrix.ChangeReporterProviderLib.Shared_Methods.Run_NCRM(eSessionProvider.ChangesManager);
        if (num == 0)
        {
            this.changesManagerButton.Enabled = false;
        }
        else if (num == -1)
        {
            base.Close();
        }
    }

    private void OnPurchaseLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        this.purchaseLinkLabel.LinkVisited = true;
        try
        {
            Process.Start(StringTable.GetString(1212692192));
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// The disposition must be set before ExportReport because the export reads the field; the HTML
    /// item does the same in its lambda.
    /// </summary>
    private void OnMhtMenuItemClick(object sender, EventArgs e)
    {
        this.disposition = EmailReportDisposition.EmailMHTM;
        this.ExportReport();
    }

    private void OnFormLoad(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Disposes the designer container, which owns the format menu, before the base form cleanup.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds and places the controls and wires their events; the Generate button opens the format
    /// menu just below itself, and a server change reloads the date lists.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        ComponentResourceManager manager = new ComponentResourceManager(typeof(ReportExportForm));
        this.fromDateComboBox = new ComboBox();
        this.toDateComboBox = new ComboBox();
        this.descriptionLabel = new Label();
        this.iconPictureBox = new PictureBox();
        this.fromDateLabel = new Label();
        this.toDateLabel = new Label();
        this.supportLinkLabel = new LinkLabel();
        this.webSiteLinkLabel = new LinkLabel();
        this.contactLabel = new Label();
        this.closeButton = new Button();
        this.generateButton = new Button();
        this.generateHintLabel = new Label();
        this.trialInfoLabel = new Label();
        this.serverLabel = new Label();
        this.serverComboBox = new ComboBox();
        this.reportsLinkLabel = new LinkLabel();
        this.reportTypeComboBox = new ComboBox();
        this.reportTypeLabel = new Label();
        this.noteLabel = new Label();
        this.changesManagerButton = new Button();
        this.purchaseLabel = new Label();
        this.purchaseLinkLabel = new LinkLabel();
        this.formatMenu = new ContextMenuStrip(this.components);
        this.htmlMenuItem = new ToolStripMenuItem();
        this.mhtMenuItem = new ToolStripMenuItem();
        ((ISupportInitialize)this.iconPictureBox).BeginInit();
        this.formatMenu.SuspendLayout();
        base.SuspendLayout();
        this.fromDateComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.fromDateComboBox.FormattingEnabled = true;
        this.fromDateComboBox.Location = new Point(0x8f, 0x69);
        this.fromDateComboBox.Name = StringTable.GetString(1212688877);
        this.fromDateComboBox.Size = new Size(200, 0x15);
        this.fromDateComboBox.TabIndex = 2;
        this.toDateComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.toDateComboBox.FormattingEnabled = true;
        this.toDateComboBox.Location = new Point(0x8f, 0x85);
        this.toDateComboBox.Name = StringTable.GetString(1212688892);
        this.toDateComboBox.Size = new Size(200, 0x15);
        this.toDateComboBox.TabIndex = 3;
        this.descriptionLabel.Location = new Point(50, 12);
        this.descriptionLabel.Name = StringTable.GetString(1212689308);
        this.descriptionLabel.Size = new Size(0x11b, 0x2f);
        this.descriptionLabel.TabIndex = 0x1b;
        this.descriptionLabel.Text = StringTable.GetString(1212692152);
        this.iconPictureBox.BackColor = SystemColors.Control;
        this.iconPictureBox.Location = new Point(12, 9);
        this.iconPictureBox.Name = StringTable.GetString(1212694179);
        this.iconPictureBox.Size = new Size(0x20, 0x20);
        this.iconPictureBox.TabIndex = 0x20;
        this.iconPictureBox.TabStop = false;
        this.fromDateLabel.AutoSize = true;
        this.fromDateLabel.Location = new Point(13, 108);
        this.fromDateLabel.Name = StringTable.GetString(1212689365);
        this.fromDateLabel.Size = new Size(0x4b, 13);
        this.fromDateLabel.TabIndex = 2;
        this.fromDateLabel.Text = StringTable.GetString(1212692303);
        this.toDateLabel.AutoSize = true;
        this.toDateLabel.Location = new Point(13, 0x88);
        this.toDateLabel.Name = StringTable.GetString(1212688845);
        this.toDateLabel.Size = new Size(0x5d, 13);
        this.toDateLabel.TabIndex = 3;
        this.toDateLabel.Text = StringTable.GetString(1212692256);
        this.supportLinkLabel.AutoSize = true;
        this.supportLinkLabel.Location = new Point(14, 0x113);
        this.supportLinkLabel.Name = StringTable.GetString(1212692248);
        this.supportLinkLabel.Size = new Size(0x106, 13);
        this.supportLinkLabel.TabIndex = 9;
        this.supportLinkLabel.TabStop = true;
        this.supportLinkLabel.Text = StringTable.GetString(1212692465);
        this.supportLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnSupportLinkClicked);
        this.webSiteLinkLabel.AutoSize = true;
        this.webSiteLinkLabel.Location = new Point(0xcd, 0x101);
        this.webSiteLinkLabel.Name = StringTable.GetString(1212692430);
        this.webSiteLinkLabel.Size = new Size(0x79, 13);
        this.webSiteLinkLabel.TabIndex = 8;
        this.webSiteLinkLabel.TabStop = true;
        this.webSiteLinkLabel.Text = StringTable.GetString(1212690509);
        this.webSiteLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnWebSiteLinkClicked);
        this.contactLabel.AutoSize = true;
        this.contactLabel.Location = new Point(14, 0x101);
        this.contactLabel.Name = StringTable.GetString(1212690650);
        this.contactLabel.Size = new Size(0xc3, 13);
        this.contactLabel.TabIndex = 0x25;
        this.contactLabel.Text = StringTable.GetString(1212692413);
        this.closeButton.DialogResult = DialogResult.Cancel;
        this.closeButton.Location = new Point(0x10c, 0xe5);
        this.closeButton.Name = StringTable.GetString(1212690925);
        this.closeButton.Size = new Size(0x4b, 0x17);
        this.closeButton.TabIndex = 6;
        this.closeButton.Text = StringTable.GetString(1212692367);
        this.closeButton.UseVisualStyleBackColor = true;
        this.closeButton.Click += new EventHandler(this.OnCloseClick);
        this.generateButton.DialogResult = DialogResult.None;
        this.generateButton.ImageAlign = ContentAlignment.MiddleRight;
        this.generateButton.Location = new Point(0x10c, 0xa1);
        this.generateButton.Name = StringTable.GetString(1212680314);
        this.generateButton.Size = new Size(0x4b, 0x17);
        this.generateButton.TabIndex = 4;
        this.generateButton.Text = StringTable.GetString(1212680296);
        this.generateButton.TextAlign = ContentAlignment.MiddleLeft;
        this.generateButton.UseVisualStyleBackColor = true;
        this.generateButton.Click += (sender, e) => this.formatMenu.Show(this, new Point(this.generateButton.Left, this.generateButton.Bottom));
        this.generateHintLabel.AutoSize = true;
        this.generateHintLabel.Location = new Point(13, 0xa6);
        this.generateHintLabel.Name = StringTable.GetString(1212688813);
        this.generateHintLabel.Size = new Size(218, 13);
        this.generateHintLabel.TabIndex = 0x29;
        this.generateHintLabel.Text = StringTable.GetString(1212680280);
        this.trialInfoLabel.Location = new Point(13, 0x127);
        this.trialInfoLabel.Name = StringTable.GetString(1212680236);
        this.trialInfoLabel.Size = new Size(0x155, 0x2f);
        this.trialInfoLabel.TabIndex = 0x2b;
        this.trialInfoLabel.Text = StringTable.GetString(1212680221);
        this.serverLabel.AutoSize = true;
        this.serverLabel.Location = new Point(13, 0x36);
        this.serverLabel.Name = StringTable.GetString(1212689601);
        this.serverLabel.Size = new Size(60, 13);
        this.serverLabel.TabIndex = 0;
        this.serverLabel.Text = StringTable.GetString(1212680572);
        this.serverComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.serverComboBox.FormattingEnabled = true;
        this.serverComboBox.Location = new Point(0x8f, 0x33);
        this.serverComboBox.Name = StringTable.GetString(1212688863);
        this.serverComboBox.Size = new Size(200, 0x15);
        this.serverComboBox.TabIndex = 0;
        this.serverComboBox.SelectedIndexChanged += delegate (object sender, EventArgs e) {
            this.LoadSnapshotDates();
        };
        this.reportsLinkLabel.AutoSize = true;
        this.reportsLinkLabel.Location = new Point(13, 0xea);
        this.reportsLinkLabel.Name = StringTable.GetString(1212680528);
        this.reportsLinkLabel.Size = new Size(0xa1, 13);
        this.reportsLinkLabel.TabIndex = 7;
        this.reportsLinkLabel.TabStop = true;
        this.reportsLinkLabel.Text = StringTable.GetString(1212680519);
        this.reportsLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnReportsLinkClicked);
        this.reportTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.reportTypeComboBox.FormattingEnabled = true;
        this.reportTypeComboBox.Location = new Point(0x8f, 0x4e);
        this.reportTypeComboBox.Name = StringTable.GetString(1212680490);
        this.reportTypeComboBox.Size = new Size(200, 0x15);
        this.reportTypeComboBox.TabIndex = 1;
        this.reportTypeLabel.AutoSize = true;
        this.reportTypeLabel.Location = new Point(13, 0x51);
        this.reportTypeLabel.Name = StringTable.GetString(1212680469);
        this.reportTypeLabel.Size = new Size(0x56, 13);
        this.reportTypeLabel.TabIndex = 1;
        this.reportTypeLabel.Text = StringTable.GetString(1212680448);
        this.noteLabel.Location = new Point(13, 0xbb);
        this.noteLabel.Name = StringTable.GetString(1212680696);
        this.noteLabel.Size = new Size(0xf9, 0x30);
        this.noteLabel.TabIndex = 50;
        this.noteLabel.Text = StringTable.GetString(1212680684);
        this.changesManagerButton.Location = new Point(0x10c, 0xc3);
        this.changesManagerButton.Name = StringTable.GetString(1212680810);
        this.changesManagerButton.Size = new Size(0x4b, 0x17);
        this.changesManagerButton.TabIndex = 5;
        this.changesManagerButton.Text = StringTable.GetString(1212680793);
        this.changesManagerButton.UseVisualStyleBackColor = true;
        this.changesManagerButton.Click += new EventHandler(this.OnChangesManagerClick);
        this.purchaseLabel.Location = new Point(0xa4, 0x141);
        this.purchaseLabel.Name = StringTable.GetString(1212680773);
        this.purchaseLabel.Size = new Size(0x90, 0x11);
        this.purchaseLabel.TabIndex = 0x35;
        this.purchaseLabel.Text = StringTable.GetString(1212680758);
        this.purchaseLinkLabel.AutoSize = true;
        this.purchaseLinkLabel.Location = new Point(0x52, 0x141);
        this.purchaseLinkLabel.Name = StringTable.GetString(1212680724);
        this.purchaseLinkLabel.Size = new Size(0x56, 13);
        this.purchaseLinkLabel.TabIndex = 10;
        this.purchaseLinkLabel.TabStop = true;
        this.purchaseLinkLabel.Text = StringTable.GetString(1212680709);
        this.purchaseLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnPurchaseLinkClicked);
        this.formatMenu.Items.AddRange(new ToolStripItem[] { this.htmlMenuItem, this.mhtMenuItem });
        this.formatMenu.Name = StringTable.GetString(1212680959);
        this.formatMenu.RenderMode = ToolStripRenderMode.System;
        this.formatMenu.Size = new Size(0xac, 0x30);
        this.htmlMenuItem.Name = StringTable.GetString(1212680913);
        this.htmlMenuItem.Size = new Size(0xab, 0x16);
        this.htmlMenuItem.Text = StringTable.GetString(1212680885);
        this.htmlMenuItem.Click += (sender, e) => {
            this.disposition = EmailReportDisposition.EmailHTML;
            this.ExportReport();
        };
        this.mhtMenuItem.Name = StringTable.GetString(1212680878);
        this.mhtMenuItem.Size = new Size(0xab, 0x16);
        this.mhtMenuItem.Text = StringTable.GetString(1212681075);
        this.mhtMenuItem.Click += new EventHandler(this.OnMhtMenuItemClick);
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        base.ClientSize = new Size(0x163, 0x152);
        base.Controls.Add(this.purchaseLabel);
        base.Controls.Add(this.purchaseLinkLabel);
        base.Controls.Add(this.changesManagerButton);
        base.Controls.Add(this.noteLabel);
        base.Controls.Add(this.reportTypeLabel);
        base.Controls.Add(this.reportTypeComboBox);
        base.Controls.Add(this.reportsLinkLabel);
        base.Controls.Add(this.generateButton);
        base.Controls.Add(this.serverLabel);
        base.Controls.Add(this.serverComboBox);
        base.Controls.Add(this.trialInfoLabel);
        base.Controls.Add(this.generateHintLabel);
        base.Controls.Add(this.supportLinkLabel);
        base.Controls.Add(this.webSiteLinkLabel);
        base.Controls.Add(this.contactLabel);
        base.Controls.Add(this.closeButton);
        base.Controls.Add(this.toDateLabel);
        base.Controls.Add(this.fromDateLabel);
        base.Controls.Add(this.iconPictureBox);
        base.Controls.Add(this.descriptionLabel);
        base.Controls.Add(this.toDateComboBox);
        base.Controls.Add(this.fromDateComboBox);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        base.Icon = (Icon) manager.GetObject(StringTable.GetString(1212693099));
        this.MaximizeBox = false;
        base.Name = StringTable.GetString(1212681061);
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = StringTable.GetString(1212681045);
        base.Load += new EventHandler(this.OnFormLoad);
        ((ISupportInitialize)this.iconPictureBox).EndInit();
        this.formatMenu.ResumeLayout(false);
        base.ResumeLayout(false);
        base.PerformLayout();
    }
}
