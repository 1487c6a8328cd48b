/*
 * Shows scan results and checks share audit settings. ReportDialog has four constructors, and each
 * one stores one result list in its own field and calls the matching display method, which
 * rebuilds the read-only text box from scratch. ShareAuditor holds the report options for one
 * server or share entry. ProcessPath runs ValidateData first and can then call
 * CheckHostNameDomain, which finds the shares and passes any audit problems to ShowProblems. The
 * four report flags are shared state read by all three steps, and LoadFromShareSettings fills them
 * from ShareSettings. AuditEntry is a plain get/set holder used as one row of the schedule-style
 * report.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

/// <summary>
/// Fixed-size modal dialog with one read-only multiline text box above an OK button; each instance
/// displays exactly one kind of result, chosen by the constructor used.
/// </summary>
public sealed class ReportDialog : System.Windows.Forms.Form
{
    private TextBox textBoxResults;
    private Button buttonOK;
    private System.ComponentModel.IContainer components = null;
    /// <summary>
    /// Only the field matching the constructor is non-null; each display method reads its own field
    /// without a null check, so it must only be reached from its own constructor.
    /// </summary>
    private List<PolicyTemplateEntry> listResultsContU = null;
    private List<SessionState> listResultsContADU = null;
    private ConfigCheck summary = null;
    private List<AuditEntry> listResultsContOSch = null;

    /// <summary>
    /// InitializeComponent must run before the display call because the display writes into
    /// textBoxResults; setting CancelButton makes Escape press the OK button, whose click closes
    /// the form.
    /// </summary>
    public ReportDialog(List<AuditEntry> result)
    {
        InitializeComponent();

        Icon = LocalizedText.GetIcon();
        listResultsContOSch = result;
        CancelButton = buttonOK;
        DisplayListResContSch();
    }

    public ReportDialog(List<PolicyTemplateEntry> result)
    {
        InitializeComponent();

        Icon = LocalizedText.GetIcon();
        listResultsContU = result;
        CancelButton = buttonOK;
        DisplayListResContUsers();
    }

    public ReportDialog(List<SessionState> result)
    {
        InitializeComponent();

        Icon = LocalizedText.GetIcon();
        listResultsContADU = result;
        CancelButton = buttonOK;
        DisplayListResContADUsers();
    }

    public ReportDialog(ConfigCheck sum)
    {
        InitializeComponent();

        Icon = LocalizedText.GetIcon();
        summary = sum;
        CancelButton = buttonOK;
        DisplayResultsDesktopAgent();
    }

    /// <summary>
    /// components is never assigned in InitializeComponent, so in practice only base.Dispose does
    /// work here.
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
    /// The OK click handler calls Close directly rather than setting a DialogResult, so callers of
    /// ShowDialog get the form's default result.
    /// </summary>
    private void InitializeComponent()
    {
        textBoxResults = new System.Windows.Forms.TextBox();
        buttonOK = new System.Windows.Forms.Button();
        SuspendLayout();

        // textBoxResults
        textBoxResults.Location = new System.Drawing.Point(1, 2);
        textBoxResults.Multiline = true;
        textBoxResults.Name = "textBoxResults";
        textBoxResults.ReadOnly = true;
        textBoxResults.ScrollBars = System.Windows.Forms.ScrollBars.Both;
        textBoxResults.Size = new System.Drawing.Size(290, 158);
        textBoxResults.TabIndex = 0;
        textBoxResults.TabStop = false;

        // buttonOK
        buttonOK.Location = new System.Drawing.Point(105, 166);
        buttonOK.Name = "buttonOK";
        buttonOK.Size = new System.Drawing.Size(75, 23);
        buttonOK.TabIndex = 1;
        buttonOK.Text = "OK";
        buttonOK.UseVisualStyleBackColor = true;
        buttonOK.Click += (object sender, EventArgs e) => { Close(); };

        // DialogResultViewer
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(292, 196);
        Controls.Add(buttonOK);
        Controls.Add(textBoxResults);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "DialogResultViewer";
        ShowInTaskbar = false;
        StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        Text = "Scan Results";
        ResumeLayout(false);
        PerformLayout();
    }

    /// <summary>
    /// Share entries print server and title. Other entries print the server and then one
    /// string-table text per rights flag, in the order Active, Verbose, Paused. Entries with none
    /// of the three flags print nothing. For example, an entry with Paused and Active set prints
    /// the server, then the Active text, then the Paused text. GetRights must not be null on
    /// non-share entries.
    /// </summary>
    private void DisplayListResContSch()
    {
        // Clearing first makes the text a full rebuild rather than an append to earlier output.
        textBoxResults.Text = string.Empty;

        foreach (AuditEntry result in listResultsContOSch)
        {
            if (result.GetIsShare())
            {
                textBoxResults.Text +=
                    result.GetServer() + "\r\n" +
                    result.GetTitle() + "\r\n";
            }
            else if (result.GetRights().GetVerbose() || result.GetRights().GetActive() || result.GetRights().GetPaused())
            {
                // No line break is added after the flag texts, so any separation between entries
                // comes from the string-table texts themselves.
                textBoxResults.Text += result.GetServer() + "\r\n";
                if (result.GetRights().GetActive()) textBoxResults.Text += StringTable.GetString(1212690838);
                if (result.GetRights().GetVerbose()) textBoxResults.Text += StringTable.GetString(1212691027);
                if (result.GetRights().GetPaused()) textBoxResults.Text += StringTable.GetString(1212691001);
            }
        }
    }

    /// <summary>
    /// Dirty entries always print description and title. Clean entries build a block that is kept
    /// only if some check raises a warning. Example: a clean entry that is required, enabled and
    /// hidden and has an empty title leaves isWarning false, so nothing is shown for it, not even
    /// its description.
    /// </summary>
    private void DisplayListResContUsers()
    {
        textBoxResults.Text = string.Empty;
        foreach (PolicyTemplateEntry result in listResultsContU)
        {
            // Reset for each entry so one entry's warning never causes another entry's block to be
            // shown.
            bool isWarning = false;
            string resultFinal = string.Empty;
            if (!result.GetIsDirty())
            {
                resultFinal = result.GetDescription() + "\r\n";

                if (!result.GetIsRequired())
                {
                    isWarning = true;
                    // Each failed check adds a label from the string table followed by the related
                    // value, one line per check.
                    resultFinal += StringTable.GetString(1212691312) + result.GetDefaultValue() + "\r\n";
                }
                if (!result.GetIsEnabled())
                {
                    isWarning = true;
                    resultFinal += StringTable.GetString(1212691287) + result.GetPath() + "\r\n";
                }
                if (!result.GetIsHidden())
                {
                    isWarning = true;
                    // Unlike the other checks, no line break is added here.
                    resultFinal += StringTable.GetString(1212691256);
                }
                if (!string.IsNullOrEmpty(result.GetTitle()))
                {
                    isWarning = true;
                    resultFinal += result.GetTitle() + "\r\n";
                }

                // The trailing blank line separating blocks is only output when the block itself
                // is kept.
                resultFinal += "\r\n";

                if (isWarning)
                {
                    textBoxResults.Text += resultFinal;
                }
            }
            else
            {
                // Dirty entries skip every check and have no blank separator line after them.
                textBoxResults.Text +=
                    result.GetDescription() + "\r\n" +
                    result.GetTitle() + "\r\n";
            }
        }
    }

    /// <summary>
    /// Entries with changes print target and source names. For the rest, invalid options report
    /// only the error text. Entries that are neither excluded nor ignored check value and mode.
    /// Excluded entries are checked only when inactive, and only for silent and verbose.
    /// Excluded-and-active entries and ignored entries produce no output.
    /// </summary>
    private void DisplayListResContADUsers()
    {
        textBoxResults.Text = string.Empty;

        foreach (SessionState result in listResultsContADU)
        {
            bool isWarning = false;
            string resultFinal = string.Empty;
            if (!result.GetHasChanges())
            {
                resultFinal = result.GetTargetName() + "\r\n";

                // Invalid options short-circuit every other check, so an invalid entry never
                // reports value or mode problems.
                if (!result.GetOptions().GetIsValid())
                {
                    resultFinal += result.GetOptions().GetErrorText() + "\r\n";
                    resultFinal += "\r\n";
                    isWarning = true;
                }
                else if (!result.GetOptions().GetIsExcluded())
                {
                    if (!result.GetOptions().GetIsIgnored())
                    {
                        // When a custom value is set, only a mismatch warns and the silent flag is
                        // ignored. Without one, a non-silent entry warns and shows its progress
                        // value.
                        if (result.GetOptions().GetHasCustomValue())
                        {
                            if (!result.GetOptions().GetIsCustomValueMatched())
                            {
                                isWarning = true;
                                resultFinal += StringTable.GetString(1212690957) + result.GetOptions().GetCustomValue() +
                                               StringTable.GetString(1212691163);
                            }
                        }
                        else if (!result.GetIsSilent())
                        {
                            isWarning = true;
                            resultFinal += StringTable.GetString(1212691137) + result.GetProgressValue() +
                                           StringTable.GetString(1212691163);
                        }

                        // The mode check works like the value check. Example: a custom value that
                        // matches, no custom mode and IsVerbose false gives a block with the
                        // target name and only the verbose text.
                        if (result.GetOptions().GetHasCustomMode())
                        {
                            if (!result.GetOptions().GetIsCustomModeMatched())
                            {
                                isWarning = true;
                                resultFinal += StringTable.GetString(1212690838);
                            }
                        }
                        else if (!result.GetIsVerbose())
                        {
                            isWarning = true;
                            resultFinal += StringTable.GetString(1212691105);
                        }

                        // This closes the block for the not-excluded path whether or not a warning
                        // was raised, and it is discarded along with the block when there is no
                        // warning.
                        resultFinal += "\r\n";
                    }
                }
                else if (!result.GetIsActive())
                {
                    // The same silent and verbose checks as the not-excluded path, without the
                    // custom value or mode alternatives.
                    if (!result.GetIsSilent())
                    {
                        isWarning = true;
                        resultFinal += StringTable.GetString(1212691137) + result.GetProgressValue() +
                                       StringTable.GetString(1212691163);
                    }
                    if (!result.GetIsVerbose())
                    {
                        isWarning = true;
                        resultFinal += StringTable.GetString(1212691105);
                    }

                    resultFinal += "\r\n";
                }

                if (isWarning)
                {
                    textBoxResults.Text += resultFinal;
                }
            }
            else
            {
                // Changed entries are listed whatever their options are, with no blank separator
                // line.
                textBoxResults.Text += result.GetTargetName() + "\r\n";
                textBoxResults.Text += result.GetSourceName() + "\r\n";
            }
        }
    }

    /// <summary>
    /// The text box is assigned only when at least one of the three checks failed. If all three
    /// pass it stays cleared.
    /// </summary>
    private void DisplayResultsDesktopAgent()
    {
        textBoxResults.Text = string.Empty;

        bool isError = false;
        string result = string.Empty;

        if (!summary.GetFirstPassed())
        {
            isError = true;
            result = string.Empty;
        }
        if (!summary.GetSecondPassed())
        {
            isError = true;
            result += string.Empty;
        }
        if (!summary.GetThirdPassed())
        {
            isError = true;
            result += string.Empty;
        }

        if (isError)
        {
            textBoxResults.Text = result;
        }
    }
}

/// <summary>
/// Report options and settings for one server or share entry, set from a dialog or loaded from
/// ShareSettings.
/// </summary>
public sealed class ShareAuditor
{
    /// <summary>
    /// Source for LoadFromShareSettings, so it must hold the intended entry before that call.
    /// </summary>
    public FSCRLib.CTaskInfo.ServerShare ShareSettings;

    // miscellaneous
    public string EnteredName = string.Empty;
    public bool ReportOnStart = false;

    /// <summary>
    /// Its Result gates validation of cluster servers, and it is loaded from ShareSettings.
    /// </summary>
    public FSCRLib.NetAppSettings AppSettings = new FSCRLib.NetAppSettings();

    // service/module configuration
    public FSCRLib.ServerType ServerKind = FSCRLib.ServerType.Undefined;
    /// <summary>
    /// Default: only change reporting is on.
    /// </summary>
    public bool ChangesReport = true;
    public bool AccessReport = false;
    public bool FailureAccessReport = false;
    public bool ChangesFailureReport = false;
    public FSCRLib.DialogMode Mode = FSCRLib.DialogMode.Other;

    public ShareAuditor() { }

    /// <summary>
    /// Returns OK when the name validates and None after showing a warning when it does not.
    /// Problems found by the optional share check are only displayed and do not change the result.
    /// EnteredName is updated only on success.
    /// </summary>
    public DialogResult ProcessPath(string hName, bool bGuessType)
    {
        DialogResult result = DialogResult.OK;
        if (ValidateData(hName))
        {
            if (bGuessType)
            {
                // The full version asks for all four report kinds and the other versions ask only
                // for access. Each request is still combined with the matching flag in
                // CheckHostNameDomain.
                if (AppStartup.FullVersion)
                {
                    CheckHostNameDomain(hName, true, true, true, true);
                }
                else
                {
                    CheckHostNameDomain(hName, false, true, false, false);
                }
            }
            EnteredName = hName;
        }
        else
        {
            System.Windows.Forms.MessageBox.Show(LocalizedText.GetText024(), LocalizedText.GetText167(),
                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            result = DialogResult.None;
        }
        return result;
    }

    /// <summary>
    /// Strips one leading double backslash and one trailing backslash, trims, then splits on
    /// backslashes. One part gives the host, two give host and share, three give host, share and
    /// path, and more parts fail. Example: a path with host, share and one folder, ending in a
    /// backslash, splits into three parts and returns true. One or two parts leave the unassigned
    /// ref outputs with their previous values.
    /// </summary>
    public bool TrySplitPath(string path, ref string hostName, ref string sharedName,
       ref string path2Share)
    {
        string[] tempArray;
        string temp;
        bool bRes = false;
        try
        {
            if (!string.IsNullOrEmpty(path))
            {
                temp = path;
                if (temp.StartsWith(@"\\"))
                {
                    temp = temp.Remove(0, 2);
                }
                if (temp.EndsWith(@"\"))
                {
                    temp = temp.Remove(temp.Length - 1, 1);
                }
                temp = temp.Trim();
                if (!string.IsNullOrEmpty(temp))
                {
                    tempArray = temp.Split('\\');
                    if (tempArray.Length == 0)
                    {
                        hostName = string.Empty;
                        sharedName = string.Empty;
                        path2Share = string.Empty;
                        return false;
                    }
                    if (tempArray.Length == 1)
                    {
                        if (!string.IsNullOrEmpty(tempArray[0]))
                        {
                            hostName = tempArray[0];
                        }
                        else
                        {
                            hostName = string.Empty;
                            sharedName = string.Empty;
                            path2Share = string.Empty;
                            return false;
                        }
                        return true;
                    }
                    if (tempArray.Length == 2)
                    {
                        // A leading empty part, as when the input starts with a single backslash,
                        // fails and clears all outputs.
                        if (!string.IsNullOrEmpty(tempArray[0]))
                        {
                            hostName = tempArray[0];
                        }
                        else
                        {
                            hostName = string.Empty;
                            sharedName = string.Empty;
                            path2Share = string.Empty;
                            return false;
                        }
                        sharedName = tempArray[1];
                        return true;
                    }
                    if (tempArray.Length == 3)
                    {
                        hostName = tempArray[0];
                        sharedName = tempArray[1];
                        path2Share = tempArray[2];
                        return true;
                    }
                    else
                    {
                        hostName = string.Empty;
                        sharedName = string.Empty;
                        path2Share = string.Empty;
                        return false;
                    }
                }
                else
                {
                    // Whitespace-only input returns false without touching the ref outputs.
                    return false;
                }
            }
            else
            {
                hostName = string.Empty;
                sharedName = string.Empty;
                path2Share = string.Empty;
                return false;
            }
        }
        catch (Exception e)
        {
            // On any exception the details are traced, every output is cleared and false is
            // returned.
            Trace.TraceError("m_VerifyPath() exception: " + e.Message);
            Trace.TraceError("m_VerifyPath() exception: " + e.StackTrace);
            Trace.TraceError("m_VerifyPath() exception: " + e.GetType().Name);

            hostName = string.Empty;
            sharedName = string.Empty;
            path2Share = string.Empty;
            bRes = false;
        }

        // Reached only after the catch; every path through the try returns directly.
        return bRes;
    }

    /// <summary>
    /// True only for a non-empty name with at least one report kind enabled. A cluster also needs
    /// AppSettings.Result to be OK. Example: Cluster with ChangesReport on and Result Cancel gives
    /// false.
    /// </summary>
    private bool ValidateData(string hName)
    {
        bool result;

        if (!string.IsNullOrEmpty(hName))
        {
            if ((ChangesReport || FailureAccessReport || AccessReport || ChangesFailureReport) &&
                (ServerKind != FSCRLib.ServerType.Cluster || AppSettings.Result == DialogResult.OK))
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }
        else
        {
            result = false;
        }

        return result;
    }

    private void CheckHostNameDomain(string hName, bool changes, bool access, bool failureAccess, bool changesFailure)
    {
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

        try
        {
            char[] tarChar = new char[1];
            tarChar[0] = Char.Parse("\\");
            // Trim removes every leading and trailing backslash, so a UNC-style share path becomes
            // a bare host-and-share form before the share test.
            hName = hName.Trim(tarChar);
            List<string> shr = new List<string>();

            if (FSCRLib.CTaskInfo.ServerIsShare(hName))
            {
                // The double backslash is put back for share paths, which are then checked through
                // their local form as either a directory or a file.
                hName = @"\\" + hName;
                bool bEx = Directory.Exists(NetWrixLib.Net.FileServer.Local(hName)) || File.Exists(NetWrixLib.Net.FileServer.Local(hName));
                if (!bEx)
                {
                    // A missing share is reported and the method returns before any audit query.
                    MessageBox.Show(string.Format(LocalizedText.GetText015(), new object[0]) + ": " + hName, LocalizedText.GetText167(),
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                shr.Add(hName);
            }
            else
            {
                // A name that is not a share is treated as a host, and its shares are listed from
                // the task configuration.
                shr = new FSCRLib.Shares(hName, AppStartup.TaskConfig).GetShares(false);
            }

            // Each report kind is queried only if both the caller's argument and the instance flag
            // are true. Example: a non-full version with AccessReport off requests no kind at all.
            List<FSCRLib.Shares.AuditProblem> badShares = FSCRLib.Shares.ListAuditProblemShares(shr,
                changes && ChangesReport, access && AccessReport, failureAccess && FailureAccessReport, changesFailure && ChangesFailureReport);
            ShowProblems(badShares);

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }
        catch (Exception e)
        {
            // Errors from listing shares or querying problems are shown with the host name and the
            // exception message.
            MessageBox.Show(string.Format(LocalizedText.GetText037(), hName, e.Message), LocalizedText.GetText167(),
                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            Trace.TraceError("Error in App.CheckHostNameDomain(): " + e.Message);
        }
    }

    /// <summary>
    /// Builds one line per problem and adds the description in parentheses when it is non-empty. An
    /// empty list shows no message box.
    /// </summary>
    public void ShowProblems(List<FSCRLib.Shares.AuditProblem> badShares)
    {
        string strToDisp = string.Empty;
        for (int i = 0; i < badShares.Count; i++)
        {
            string resAdds = (badShares[i].problemDesc.Length == 0) ? string.Empty : " (" + badShares[i].problemDesc + ")";

            strToDisp += badShares[i].problemObject + resAdds + "\n";
        }

        if (strToDisp.Length > 0)
        {

            string text;
            // The message text depends on which report kinds are enabled and on whether the task
            // only processes events.
            if (AccessReport || ChangesFailureReport || AppStartup.TaskConfig.NeedProcessEventsOnly())
            {
                text = LocalizedText.GetText031();
            }
            else
            {
                text = LocalizedText.GetText034();
            }
            System.Windows.Forms.MessageBox.Show(text + "\n\n" + strToDisp, LocalizedText.GetText167(),
                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
    }

    /// <summary>
    /// In a non-full version, checking the box is undone before the about form is shown. Returns
    /// true only when it stepped in.
    /// </summary>
    public bool ConfirmCheckBox(ref CheckBox chBox)
    {
        bool bRes = false;
        if (AppStartup.FullVersion == false &&
            chBox.Checked == true)
        {
            chBox.Checked = false;
            new AboutForm().ShowDialog(AppSettings);
            bRes = true;
        }
        return bRes;
    }

    /// <summary>
    /// Same rule as ConfirmCheckBox, but here the about form is shown before the button is cleared.
    /// </summary>
    public bool ConfirmRadioButton(ref RadioButton rBut)
    {
        bool bRes = false;
        if (AppStartup.FullVersion == false &&
            rBut.Checked == true)
        {
            new AboutForm().ShowDialog(AppSettings);
            rBut.Checked = false;
            bRes = true;
        }
        return bRes;
    }

    public void SetServerKind(FSCRLib.ServerType tp)
    {
        ServerKind = tp;
    }

    /// <summary>
    /// Copies the name and the four report flags, then loads AppSettings from the same entry.
    /// ServerKind and Mode are not loaded here.
    /// </summary>
    public void LoadFromShareSettings()
    {
        EnteredName = ShareSettings.enterName;
        ChangesReport = ShareSettings.changesReport;
        AccessReport = ShareSettings.accessReport;
        FailureAccessReport = ShareSettings.failtureAccessReport;
        ChangesFailureReport = ShareSettings.changesFailureReport;

        AppSettings.LoadConfig(ShareSettings);
    }
}

/// <summary>
/// Mutable result row. String fields default to empty and object fields default to null, so
/// GetRights returns null unless SetRights was called, and DisplayListResContSch needs rights on
/// every non-share entry.
/// </summary>
public sealed class AuditEntry
{
    private string title = string.Empty;
    private string path = string.Empty;
    private bool isShare = false;
    private string alias = string.Empty;
    private string description = string.Empty;
    private string server = string.Empty;
    private ScanOptions details = null;
    private PolicyTemplateState audit = null;
    private ReportInfo report = null;
    private ShareOptions rights = null;

    public AuditEntry() { }

    public string GetPath()
    {
        return this.path;
    }

    public void SetPath(string value)
    {
        this.path = value;
    }

    public bool GetIsShare()
    {
        return this.isShare;
    }

    public void SetIsShare(bool value)
    {
        this.isShare = value;
    }

    public string GetTitle()
    {
        return this.title;
    }

    public void SetTitle(string value)
    {
        this.title = value;
    }

    public string GetDescription()
    {
        return this.description;
    }

    public void SetDescription(string value)
    {
        this.description = value;
    }

    public string GetServer()
    {
        return this.server;
    }

    public void SetServer(string value)
    {
        this.server = value;
    }

    public string GetAlias()
    {
        return this.alias;
    }

    public void SetAlias(string value)
    {
        this.alias = value;
    }

    public ScanOptions GetDetails()
    {
        return this.details;
    }

    public void SetDetails(ScanOptions value)
    {
        this.details = value;
    }

    public PolicyTemplateState GetAudit()
    {
        return this.audit;
    }

    public void SetAudit(PolicyTemplateState value)
    {
        this.audit = value;
    }

    public ReportInfo GetReport()
    {
        return this.report;
    }

    public void SetReport(ReportInfo value)
    {
        this.report = value;
    }

    public ShareOptions GetRights()
    {
        return this.rights;
    }

    public void SetRights(ShareOptions value)
    {
        this.rights = value;
    }
}
