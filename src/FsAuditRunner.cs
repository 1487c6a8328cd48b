/*
 * Runs one command-line audit of file-system shares and mails the reports it produces. Every
 * public entry point first parses the arguments into the shared task info and then publishes that
 * task info as the global task configuration. The three Send*Report methods only build a localized
 * message and mail two report types. RunAudit takes snapshots, compares each one with its previous
 * dump, writes and mails a changes report and an access report, and then switches the processing
 * mode based on the stored profile. Errors are mostly caught and stored in the static
 * CTaskInfo.strError, and RunAudit checks that text at the end to choose between the error log and
 * the success log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Data.SqlClient;
using Microsoft.Win32;

using NetWrixLib;
using NetWrixLib.DataBase.FS;
using RepositoryLib;
using FSCRLib;
using FSCRLib.ShareAnalysis;

/// <summary>
/// One instance serves one run. TaskInfo is filled by parsing, and the fields below are overwritten
/// for each snapshot file that is processed.
/// </summary>
internal sealed class FsAuditRunner
{
    // Fields:
    // ==============
    protected CTaskInfo TaskInfo;
    /// <summary>
    /// Change set of the snapshot file currently being processed. It is assigned before
    /// SavePreviousDump, which reads it, and is passed by ref to both Generate calls.
    /// </summary>
    private FSChanges _fschanges = null;
    /// <summary>
    /// Access set of the current snapshot file. It follows the same rules as _fschanges and is also
    /// read by SavePreviousDump.
    /// </summary>
    private FSAccesses _fsaccess = null;
    // ==============
    private string _fullpathchanges = string.Empty;
    /// <summary>
    /// Message built by the access writer. It is used the same way as _fullpathchanges, but for the
    /// access report.
    /// </summary>
    private string _fullpathaccess = string.Empty;

    // Constructor:
    // ==============
    public FsAuditRunner(CTaskInfo taskInfo)
    {
        // The task info is stored as given; ParseCommandLine fills it from the arguments before
        // any work starts.
        TaskInfo = taskInfo;
    }

    // Methods:
    // ==============
    public void SendSummaryReport(string[] args)
    {
        // The start event is logged before parsing, so it appears even when the arguments are
        // rejected.
        CEventLog.GetInstance().LogEvent(StringTable.Get(1212707645), LocalizedText.GetText094());
        // Parsing also trims servers beyond the license count and sets the global task config. A
        // false result skips mailing silently, unlike RunAudit, which logs an error.
        bool b = ParseCommandLine(args);
        if (b == true)
        {
            // The header is concatenated from localized pieces. Among the three Send methods, only
            // the argument formatted into the GetText065 part differs.
            string strMessage = LocalizedText.GetText142();
            strMessage += LocalizedText.GetText144();
            strMessage += String.Format(LocalizedText.GetText065(), LocalizedText.GetText090());
            strMessage += StringTable.Get(1212684630);
            strMessage += String.Format(LocalizedText.GetText098(), MessageTexts.GetComputerPrefix() + AD_Utils.GetServer());
            strMessage += LocalizedText.GetText143();
            strMessage += LocalizedText.GetText141();
            ReportMailer report = new ReportMailer(TaskInfo, strMessage);
            // Both the changes report and the unlicensed-servers report are sent with the same
            // message, in that order.
            report.SendReportByType(ReportCompareType.Changes);
            report.SendReportByType(ReportCompareType.UnlicensedServersChanges);
        }
    }

    /// <summary>
    /// Same steps as SendSummaryReport; only the text formatted into the GetText065 part of the
    /// header differs.
    /// </summary>
    public void SendDetailedReport(string[] args)
    {
        CEventLog.GetInstance().LogEvent(StringTable.Get(1212707645), LocalizedText.GetText094());
        bool b = ParseCommandLine(args);
        if (b == true)
        {
            string strMessage = LocalizedText.GetText142();
            strMessage += LocalizedText.GetText144();
            strMessage += String.Format(LocalizedText.GetText065(), LocalizedText.GetText050());
            strMessage += StringTable.Get(1212684630);
            strMessage += String.Format(LocalizedText.GetText098(), MessageTexts.GetComputerPrefix() + AD_Utils.GetServer());
            strMessage += LocalizedText.GetText143();
            strMessage += LocalizedText.GetText141();
            ReportMailer report = new ReportMailer(TaskInfo, strMessage);
            report.SendReportByType(ReportCompareType.Changes);
            report.SendReportByType(ReportCompareType.UnlicensedServersChanges);
        }
    }

    /// <summary>
    /// Same sequence again. Here the header text comes from the license helper, called with true
    /// and a string-table entry.
    /// </summary>
    public void SendLicenseReport(string[] args)
    {
        CEventLog.GetInstance().LogEvent(StringTable.Get(1212707645), LocalizedText.GetText094());
        bool b = ParseCommandLine(args);
        if (b == true)
        {
            string strMessage = LocalizedText.GetText142();
            strMessage += LocalizedText.GetText144();
            strMessage += String.Format(LocalizedText.GetText065(), NetWrixLib.LicenseHelper.GetOldLicenseGenerationText(true, StringTable.Get(1212678191)));
            strMessage += StringTable.Get(1212684630);
            strMessage += String.Format(LocalizedText.GetText098(), MessageTexts.GetComputerPrefix() + AD_Utils.GetServer());
            strMessage += LocalizedText.GetText143();
            strMessage += LocalizedText.GetText141();
            ReportMailer report = new ReportMailer(TaskInfo, strMessage);
            report.SendReportByType(ReportCompareType.Changes);
            report.SendReportByType(ReportCompareType.UnlicensedServersChanges);
        }
    }

    /// <summary>
    /// Full audit run in this order: parse the arguments, start the watcher, take snapshots,
    /// process and mail them, switch the processing mode, and finally log either the stored error
    /// or success.
    /// </summary>
    public void RunAudit(string[] args)
    {
        Trace.TraceInformation("Start_Commandline_Process...");
        CEventLog.GetInstance().LogEvent(StringTable.Get(1212707645), LocalizedText.GetText094());
        // When parsing fails, nothing is audited and only the GetText071 error is traced and
        // logged.
        bool bCheckParams = ParseCommandLine(args);
        if (bCheckParams)
        {
            // The watcher is started before snapshots are taken and is not stopped in this method.
            Watcher wmain = Watcher.GetWatcher();
            wmain.Start(TaskInfo, true);

            Trace.TraceInformation("Start_PrepareFSSnapshots...");

            SessionBatch _fssnaplist;

            // The batch is returned even when snapshotting failed. In that case it may hold no
            // files, and the processing loop then runs zero times.
            _fssnaplist = PrepareFSSnapshots();

            ProcessFSSnapshots(_fssnaplist);

            // After SaveChanges the next mode defaults to CollectData. It becomes ProcessSnapshots
            // only when the stored profile is in Scheduling mode. A failure to read the profile is
            // swallowed, and the default stands.
            if (TaskInfo.ProcMode == CTaskInfo.ProcessingMode.SaveChanges)
            {
                CTaskInfo profileInfo = new CTaskInfo();
                CTaskInfo.ProcessingMode newMode = CTaskInfo.ProcessingMode.CollectData;
                try
                {
                    // The profile is read into a fresh CTaskInfo, so the lookup cannot overwrite
                    // the current task's settings.
                    CmdLineParser.ParseParamsProfile(StringTable.Get(1212707836) + TaskInfo.profileName, ref profileInfo);
                    Trace.TraceInformation("Current profile mode: " + profileInfo.ProcMode.ToString());
                    if (profileInfo.ProcMode == CTaskInfo.ProcessingMode.Scheduling)
                        newMode = CTaskInfo.ProcessingMode.ProcessSnapshots;
                }
                catch
                {
                }

                // The new mode is assigned even if the profile read failed, and then the task is
                // handed to GetParamsLineProfile. A failure there is only traced, together with
                // the mode names.
                TaskInfo.ProcMode = newMode;
                try
                {
                    CmdLineParser.GetParamsLineProfile(TaskInfo);
                }
                catch (Exception)
                {
                    Trace.TraceInformation(StringTable.Get(1212707778) + CTaskInfo.ProcessingMode.SaveChanges + MessageTexts.GetModeSeparator() + newMode);
                }
            }

            else if (AppStartup.TaskConfig.ProcMode == CTaskInfo.ProcessingMode.ProcessSnapshots)
            {
                // This branch tests AppStartup.TaskConfig instead of TaskInfo; ParseCommandLine
                // set both to the same object. The default next mode is Scheduling, or SaveChanges
                // when the stored profile is in CollectData.
                CTaskInfo profileInfo = new CTaskInfo();
                CTaskInfo.ProcessingMode newMode = CTaskInfo.ProcessingMode.Scheduling;
                try
                {
                    CmdLineParser.ParseParamsProfile(StringTable.Get(1212707836) + TaskInfo.profileName, ref profileInfo);
                    Trace.TraceInformation("Current profile mode: " + profileInfo.ProcMode.ToString());
                    if (profileInfo.ProcMode == CTaskInfo.ProcessingMode.CollectData)
                        newMode = CTaskInfo.ProcessingMode.SaveChanges;
                }
                catch
                {
                }

                TaskInfo.ProcMode = newMode;
                try
                {
                    CmdLineParser.GetParamsLineProfile(TaskInfo);
                }
                catch (Exception)
                {
                    Trace.TraceInformation(StringTable.Get(1212707778) + CTaskInfo.ProcessingMode.SaveChanges + MessageTexts.GetModeSeparator() + newMode);
                }
            }

            //==Add to log any errors
            if (!string.IsNullOrEmpty(CTaskInfo.strError))
            {
                // strError is static, so an error recorded anywhere in the run, including by the
                // mail helpers, selects this branch. For example, when no snapshot files were
                // produced, PrepareFSSnapshots stores the process-finished text there, so this
                // error log is written.
                Trace.TraceError(String.Format(LocalizedText.GetText065(), CTaskInfo.strError));
                CEventLog.GetInstance().LogEvent(StringTable.Get(1212707740), String.Format(LocalizedText.GetText065(), CTaskInfo.strError));
            }
            else
            {
                // Reached only when no step of the run left an error text behind.
                Trace.TraceInformation(LocalizedText.GetText093());
                CEventLog.GetInstance().LogEvent(StringTable.Get(1212707645), LocalizedText.GetText093());
            }
        }
        else
        {
            // Reached only when argument parsing returned false.
            Trace.TraceError(LocalizedText.GetText071());
            CEventLog.GetInstance().LogEvent(StringTable.Get(1212707740), LocalizedText.GetText071());
        }
        Trace.TraceInformation("End_Commandline_Process...");
    }

    /// <summary>
    /// Builds share paths and the node list from user input, takes snapshots, prunes old snapshots
    /// by retention and records sessions. When no file was produced, it records an empty session
    /// and sets the static error text.
    /// </summary>
    private SessionBatch PrepareFSSnapshots()
    {
        // BuildSharePaths fills this with the servers it resolved by share enumeration. Here the
        // list is used only for tracing.
        List<string> serverNames = new List<string>();
        SessionBatch _fssnaplist = new SessionBatch(TaskInfo);
        ShareHelper helper = new ShareHelper();
        try
        {
            // A failure here is only traced. Snapshots are still attempted with whatever
            // SharePaths and NodeList already held, since the assignments never happen.
            TaskInfo.SharePaths = helper.BuildSharePaths(TaskInfo.GetUserInput(), serverNames);
            foreach (string serverName in serverNames)
            {
                Tracer.TraceFormatInfo("Added server checked with NetShareEnum to the list. Server name is '{0}'", serverName);
            }
            TaskInfo.NodeList = helper.BuildNodeList(TaskInfo.SharePaths);
            Tracer.TraceInfo(Tracer.Level.INFO, "Share paths:" + Environment.NewLine + NetWrixLib.XmlUtility.Obj2XmlStr<List<SharePath>>(TaskInfo.SharePaths));
            Tracer.TraceInfo(Tracer.Level.INFO, "Node list:" + Environment.NewLine + NetWrixLib.XmlUtility.Obj2XmlStr<List<Node>>(TaskInfo.NodeList));
        }
        catch (Exception e)
        {
            Tracer.TraceInfo(Tracer.Level.ERROR, "Exception occured while building builing share paths" + e);
        }

        try
        {
            // Any exception from here through session saving lands in the outer catch. That catch
            // records an error session for the files listed so far.
            _fssnaplist.TakeSnapshots();

            try
            {
                int ind;
                for (ind = 0; ind < _fssnaplist.LocalFileNames().Count; ++ind)
                {
                    // Retention in days is months × 31 when history is kept, else 0. For example,
                    // 3 months gives 93 days. A pruning failure is logged and does not stop the
                    // run.
                    SessionBatch.DeleteOldSnapshots(_fssnaplist.LocalFileNames()[ind],
                        (TaskInfo.bSaveHistory == true) ? TaskInfo.iMonthsToSave * 31 : 0);
                }
            }
            catch (Exception exc)
            {
                Trace.TraceError(String.Format(LocalizedText.GetText125(), (exc.Message + exc.StackTrace)));
                CEventLog.GetInstance().LogEvent(StringTable.Get(1212707740), String.Format(LocalizedText.GetText125(), exc.Message));
            }

            if (AppStartup.FullVersion)
            {
                // Sessions are stored only in the full version.
                FSCRSessions.SaveSessions(_fssnaplist.LocalFileNames());
            }

            // With no snapshot files, a single path ending in error.temp is built under the local
            // save path, the changes folder, the profile name and a string-table folder. That path
            // is then recorded as an empty session.
            if (_fssnaplist.LocalFileNames().Count == 0)
            {
                List<string> savedFiles = new List<string>();
                string f = AppStartup.TaskConfig.strLocalSavePath;
                f = FSCRLib.Funcs.Combine(f, FSCRLib.Funcs.GetChangesName());
                f = FSCRLib.Funcs.Combine(f, AppStartup.GetProfileName());
                f = FSCRLib.Funcs.Combine(f, StringTable.Get(1212708071));
                f = FSCRLib.Funcs.Combine(f, "error.temp");

                savedFiles.Add(f);

                if (AppStartup.FullVersion)
                {
                    FSCRSessions.SaveEmptySessions(savedFiles);
                }
                // Setting the static error text makes RunAudit take its error-logging branch at
                // the end.
                CTaskInfo.strError = MessageTexts.GetProcessFinishedText();
            }
        }
        catch (Exception eMAIN)
        {
            // This replaces any earlier error text. The error session is saved in both versions,
            // with the full-version flag passed through.
            CTaskInfo.strError = MessageTexts.GetTakeSnapshotError() + eMAIN.Message;
            Trace.TraceError("___" + eMAIN.Message + "____" + eMAIN.StackTrace);
            FSCRSessions.SaveErrorSessions(TaskInfo, CTaskInfo.strError, _fssnaplist.LocalFileNames(), AppStartup.FullVersion);
        }
        return _fssnaplist;
    }

    /// <summary>
    /// For each snapshot file, two FileSystemReport objects compare it with its previous dump, one
    /// for changes and one for accesses. The method then checks share accessibility, saves raw
    /// data, optionally saves to the database, filters, generates, appends to two writers and
    /// optionally deletes the previous dump. Afterwards it reads the license flag, filters
    /// sessions, adds problem warnings and mails both reports.
    /// </summary>
    private void ProcessFSSnapshots(SessionBatch _fssnaplist)
    {
        List<Shares.AuditProblem> problemShares =
           new List<Shares.AuditProblem>();

        // Both reports accumulate totals, so the shared totals are reset once before the loop, not
        // once per file.
        FileSystemReport.ResetTotals();
        SnapshotReportWriter changesWriter = new SnapshotReportWriter();
        SnapshotReportWriter accessWriter = new SnapshotReportWriter();

        // Checked once per run. When false, a warning is traced and the database save is skipped
        // for every file, but processing continues.
        bool IsDBcorrectForSaveProductChanges = NetWrixLib.DB_Utils.CheckDBVersionBeforeSaveProductChanges(MessageCaptions.GetDbType(), AppStartup.JobName + ";" + AppStartup.GetProfileName(), AppStartup.DefaultWorkerLimit);

        //if DB needs to be updated, we send a message to product error log
        if (!IsDBcorrectForSaveProductChanges)
            Trace.TraceWarning(NetWrixLib.DB_Utils.UncompatibleDB);

        for (int nCounter = 0; nCounter < _fssnaplist.LocalFileNames().Count; ++nCounter)
        {
            string strFileName = _fssnaplist.LocalFileNames()[nCounter];
            string prevDumpFullPath = string.Empty;

            // An empty file name leaves the previous dump path empty.
            if (strFileName.Length > 0)
                prevDumpFullPath = FSCRLib.FSSnapFunctions.GetPreviousDump(strFileName);

            Trace.TraceInformation("Current file:" + strFileName);
            Trace.TraceInformation("Dump:" + prevDumpFullPath);

            string serverName = FSCRLib.FSSnapFunctions.GetServerNameByPathDump(_fssnaplist.LocalFileNames()[nCounter]);

            // saar produces the changes record and saarprevdump produces the access record. Both
            // are built from the same pair of files.
            FileSystemReport saar = new FileSystemReport(prevDumpFullPath, strFileName, TaskInfo);
            FileSystemReport saarprevdump = new FileSystemReport(prevDumpFullPath, strFileName, TaskInfo);

            saar.SetServerName(serverName);
            saarprevdump.SetServerName(serverName);

            saar.SetAccumulateTotals(true);
            saarprevdump.SetAccumulateTotals(true);

            // In the full version only the access report's compare type is set, and saar keeps
            // whatever compare type it already had.
            if (AppStartup.FullVersion)
            {
                saarprevdump.compareType = ReportCompareType.ConfigSnapshots;
            }
            else
            {
                saar.compareType = ReportCompareType.ADChanges;
                saarprevdump.compareType = ReportCompareType.ADChangesWithDetails;
            }
            saarprevdump.isFullScan = true;
            saar.isFullScan = true;

            // The first session entry whose file index equals this file marks a prior run and may
            // also set monitor-only. Files with no matching entry leave both flags unset.
            for (int nSession = 0; nSession < _fssnaplist.GetInformation().Count; ++nSession)
            {
                if (_fssnaplist.GetInformation()[nSession].nFileIndex == nCounter)
                {
                    saar.SetHasPriorRun(true);
                    saarprevdump.SetHasPriorRun(true);
                    if (_fssnaplist.GetInformation()[nSession].bMonitorOnly)
                    {
                        saarprevdump.SetMonitorOnly(true);
                        saar.SetMonitorOnly(true);
                    }
                    break;
                }
            }

            // Check the accessibility of the shares located on the particular computer and make additional report if needed
            int problemsBefore = problemShares.Count;
            // The count taken before this server's check is compared with the count after it. So
            // only this server's inaccessible shares turn on monitor-only, and only for this
            // file's reports. Any exception during the share check is swallowed.
            try
            {
                Shares shares = new Shares(serverName, AppStartup.TaskConfig);
                List<string> shareList = shares.GetShares(true, true, true, true);

                for (int i = 0; i < shareList.Count; ++i)
                {
                    // Shares that the task config does not know are skipped.
                    CTaskInfo.ServerShare srv_share = AppStartup.TaskConfig.GetServerShareByName(shareList[i]);

                    if (srv_share == null)
                        continue;

                    List<string> share_nodes = new List<string>();
                    share_nodes.Add(shareList[i]);
                    try
                    {
                        ShareHelper helper = new ShareHelper();
                        List<string> outputList = new List<string>();
                        // The single share is expanded to its effective DFS paths. If building or
                        // resolving throws before the list is cleared, the original share name is
                        // checked as is.
                        List<SharePath> sharePaths = helper.BuildSharePaths(share_nodes, outputList);
                        foreach (string str in outputList)
                        {
                            Tracer.TraceFormatInfo("Added server checked with NetShareEnum to the list. Server name is '{0}'", str);
                        }
                        sharePaths = helper.GetDfsEffectivePathList(TaskInfo.NodeList, sharePaths);

                        share_nodes.Clear();
                        foreach (SharePath temp in sharePaths)
                        {
                            share_nodes.Add(temp.GetUncPath());
                        }
                    }
                    catch (Exception exception)
                    {
                        Tracer.TraceInfo(Tracer.Level.ERROR, "Exception occured while building dfs effective paths" + exception);
                    }

                    // The full version passes true for all four checks; the other version enables
                    // only the second one.
                    if (AppStartup.FullVersion)
                    {
                        problemShares.AddRange(Shares.ListAuditProblemShares(share_nodes, TaskInfo, true, true, true, true));
                    }
                    else
                    {
                        problemShares.AddRange(Shares.ListAuditProblemShares(share_nodes, TaskInfo, false, true, false, false));
                    }
                }
                if (problemShares.Count != problemsBefore)
                {
                    saarprevdump.SetMonitorOnly(true);
                    saar.SetMonitorOnly(true);
                }
            }
            catch (Exception)
            {
            }

            try
            {
                // Accesses are collected only when the task is not limited to events. Afterwards
                // both reports refer to the same access set object.
                if (TaskInfo.NeedProcessEventsOnly() == false)
                {
                    saarprevdump.CollectAccesses();
                    saar.accessSet = saarprevdump.accessSet;
                }

                saar.CollectChanges();
                // Copying back keeps both reports on one access set even when no accesses were
                // collected.
                saarprevdump.accessSet = saar.accessSet;

                ChangeSet initialSet = new ChangeSet(StringTable.Get(1212679191));
                initialSet.AddChanges(saar.ChangeResult());
                initialSet.AddAccesses(saarprevdump.accessSet);

                ChangeComparer comparer = new ChangeComparer(TaskInfo);
                // Security descriptions are resolved and the change filter is applied before
                // tallying. A filter failure is only traced, so tallying still runs.
                comparer.ResolveSecurityDescriptions(saar.ChangeResult());
                try
                {
                    ChangeFilter filter = new ChangeFilter(StringTable.Get(1212708201));
                    filter.ProcessChanges(saar.ChangeResult().changes);
                }
                catch (Exception e)
                {
                    Trace.TraceWarning(StringTable.Get(1212708165) + e);
                }
                comparer.TallyChanges(saar.ChangeResult());

                string full_path_changes = Path.GetDirectoryName(strFileName);
                string filename_changes = Path.GetFileName(strFileName);
                List<FSChangeElem> changeData_ = new List<FSChangeElem>();
                List<FSAccessElem> accessData_ = new List<FSAccessElem>();

                // Raw data is saved before the exclusion filtering and name translation below. A
                // null or empty set leaves an empty list.
                if (!(saar.ChangeResult() == null) && !(saar.ChangeResult().changes == null) && !(saar.ChangeResult().changes.Count == 0))
                {
                    // ToArray(Type) needs every element to be an FSChangeElem. Otherwise it
                    // throws, which ends this file's processing in the outer catch.
                    FSChangeElem[] chData = (FSChangeElem[])saar.ChangeResult().changes.ToArray(typeof(FSChangeElem));
                    changeData_ = new List<FSChangeElem>(chData);
                }

                if (!(saarprevdump.accessSet == null) && !(saarprevdump.accessSet.changes == null) && !(saarprevdump.accessSet.changes.Count == 0))
                {
                    FSAccessElem[] accData = (FSAccessElem[])saarprevdump.accessSet.changes.ToArray(typeof(FSAccessElem));
                    accessData_ = new List<FSAccessElem>(accData);
                }

                FSObjects auditRawObjects = new FSObjects(changeData_, accessData_);
                // The raw data is saved in the snapshot file's directory under the snapshot's own
                // file name.
                sessioninterfaces.ChangesManager.ChangesManager m = new sessioninterfaces.ChangesManager.ChangesManager(full_path_changes, sessioninterfaces.eSessionProvider.FileSystem);
                m.SaveChanges<FSObjects>(auditRawObjects, filename_changes);

                // These fields must be set before SavePreviousDump, which reads them instead of
                // taking parameters.
                _fschanges = saar.ChangeResult();
                _fsaccess = saarprevdump.accessSet;

                string prevObjects = string.Empty;

                if (IsDBcorrectForSaveProductChanges == true)
                {
                    // The database save needs a compatible database, the full version and AR
                    // enabled for this job and profile. Its result is empty on success or an error
                    // line.
                    if (AppStartup.FullVersion == true && NetWrixLib.DB_Utils.GetAREnabled(MessageCaptions.GetDbType(), AppStartup.JobName + ";" + AppStartup.GetProfileName()))   //save prev dump to db
                    {
                        prevObjects = SavePreviousDump(_fssnaplist, strFileName);
                    }
                }

                // Every occurrence of the string-table entry in the changes writer's body is
                // replaced by the save result, or removed when that result is empty.
                changesWriter.body = changesWriter.body.Replace(StringTable.Get(1212691890), prevObjects);

                try
                {
                    // Exclusion, detail filtering and name translation run in this order inside
                    // one try. A failure stops the remaining steps in the try but not the rest of
                    // the file.
                    comparer.FilterExcludedChanges(saar.ChangeResult());
                    ShareChangeProcessor.FilterChangeDetails(saar.ChangeResult());
                    comparer.TranslatePropertyNames(saar.ChangeResult());
                }
                catch (Exception e)
                {
                    Trace.TraceWarning(StringTable.Get(1212708107) + e);
                }

                try
                {
                    comparer.FilterExcludedAccesses(saarprevdump.accessSet);
                }
                catch (Exception e)
                {
                    Trace.TraceWarning(StringTable.Get(1212708304) + e);
                }

                ChangeSet filteredSet = new ChangeSet(StringTable.Get(1212708285));
                filteredSet.AddChanges(saar.ChangeResult());
                filteredSet.AddAccesses(saarprevdump.accessSet);

                saarprevdump.CountAccessResults();
                saarprevdump.CountChangeTypes();
                saar.CountAccessResults();
                saar.CountChangeTypes();

                // Both reports receive the same fields by ref, so either call may replace them.
                // The access report runs first.
                saarprevdump.Generate(ref _fschanges, ref _fsaccess);
                saar.Generate(ref _fschanges, ref _fsaccess);

                // Each writer is told whether this record is the last one in the batch.
                bool isLastFile = nCounter == _fssnaplist.LocalFileNames().Count - 1;
                changesWriter.AppendRecord(saar, isLastFile);
                accessWriter.AppendRecord(saarprevdump, isLastFile);

                saarprevdump.ReleaseDumps();
                saar.ReleaseDumps();

                // The previous dump is deleted only when both it and the current snapshot exist.
                // Old events in its folder are then managed up to the date parsed from the current
                // snapshot's name. Any failure is only traced.
                if (FSCRLib.Funcs.NeedRemoveFscrDumps())
                {
                    Trace.TraceInformation(StringTable.Get(1212708251) + prevDumpFullPath);

                    try
                    {
                        if (File.Exists(strFileName) && File.Exists(prevDumpFullPath))
                        {
                            Trace.TraceInformation(StringTable.Get(1212708470) + strFileName);

                            File.Delete(prevDumpFullPath);

                            DateTime ToBeDeletedDate = FSCRLib.FSSnapFunctions.ParseDateTime(Path.GetFileName(strFileName));

                            Repository.ManageOldEvents2(Directory.GetParent(prevDumpFullPath).FullName, ToBeDeletedDate);
                        }
                    }
                    catch (Exception exc)
                    {
                        Trace.TraceInformation(StringTable.Get(1212708460) + exc.ToString());
                    }
                }
            }
            catch (Exception exc)
            {
                // A failure in any step for this file skips its remaining steps, including its
                // report records, and the loop moves on to the next file.
                Trace.TraceInformation(StringTable.Get(1212679472));
                Trace.TraceInformation(exc.Message);
                Trace.TraceInformation(exc.StackTrace);
                // The first error text is kept and logged. When the task's GP error is empty, the
                // text is overwritten with this error and logged again.
                if (String.IsNullOrEmpty(CTaskInfo.strError) == true)
                {
                    CTaskInfo.strError = StringTable.Get(1212708406) + LocalizedText.GetText076() + exc.Message;
                    CEventLog.GetInstance().LogEvent(StringTable.Get(1212707740), CTaskInfo.strError);
                }
                if (String.IsNullOrEmpty(TaskInfo.strErrorGP) == true)
                {
                    CTaskInfo.strError = StringTable.Get(1212708406) + LocalizedText.GetText076() + exc.Message;

                    Trace.TraceError(CTaskInfo.strError);

                    CEventLog.GetInstance().LogEvent(StringTable.Get(1212707740), CTaskInfo.strError);
                }
            }
        }

        // Defaults to true, and only a registry value of exactly 0 turns it off. If the key is
        // missing, using the null key throws; that exception is traced and the default stays.
        bool bDetectChanges = true;
        try
        {
            string validationLicKey = Updater.GetKey(MessageCaptions.GetLicenseKeyName());
            RegistryKey rkLicKey = Registry.LocalMachine.OpenSubKey(validationLicKey, true);
            int nLicAbsense = (int)rkLicKey.GetValue(MessageCaptions.GetLicenseAbsenceValueName(), 1);
            if (nLicAbsense == 0)
            {
                bDetectChanges = false;
            }
        }
        catch (System.Exception exLicKeyREG)
        {
            Trace.TraceError("###ERROR LicKey_Registry_Access:     " + exLicKeyREG.ToString());
        }

        // Built after the loop, so the message holds every record appended for all files.
        _fullpathchanges = changesWriter.BuildMessage();

        // Sessions that are monitor-only and carry a warning are removed before mailing, so their
        // warnings never reach the warnings file.
        _fssnaplist.SetInformation(FilterSessions(_fssnaplist.GetInformation()));

        // When there are problems, this adds an empty session, so the mail helpers write the
        // warnings file even if no other session remains.
        AddAuditProblemWarnings(problemShares, _fssnaplist);

        // Attach mails the message as is. Link attaches a packaged copy of the writer's source
        // file, or falls back to Attach behaviour when there is no source path. Any other
        // disposition sends no changes report.
        if (TaskInfo.ReportDisposition == EmailReportDisposition.Attach)   //Changes
        {
            EMailOutputInDifferentModes(_fssnaplist, _fullpathchanges, ReportCompareType.Changes);
        }
        else if (TaskInfo.ReportDisposition == EmailReportDisposition.Link)   //Changes
        {
            if (!string.IsNullOrEmpty(changesWriter.GetSourcePath()))
            {
                string strFileNameNewTemp = changesWriter.GetSourcePath();
                // With detection on, the source is zipped into a new file, and if zipping fails
                // the unzipped source is sent instead. With detection off, the source is moved to
                // a new name, and a failed move escapes to the caller.
                if (bDetectChanges == true)
                {
                    try
                    {
                        string tmpFN = FSCRLib.Funcs.Combine(Directory.GetParent(strFileNameNewTemp).FullName, StringTable.Get(1212708602));

                        changesWriter.ZipFile(strFileNameNewTemp, tmpFN, StringTable.Get(1212684820));
                        strFileNameNewTemp = tmpFN;
                    }
                    catch (Exception e)
                    {
                        Trace.TraceError("Exception occured while file renaming:" + e);
                    }
                }
                else
                {
                    string strTempPathChanges = FSCRLib.Funcs.Combine(Directory.GetParent(changesWriter.GetSourcePath()).FullName, StringTable.Get(1212684820));

                    File.Move(changesWriter.GetSourcePath(), strTempPathChanges);

                    strFileNameNewTemp = strTempPathChanges;
                }
                EMailOutputInDifferentModesLink(_fssnaplist, _fullpathchanges, ReportCompareType.Changes, strFileNameNewTemp);
            }
            else
            {
                EMailOutputInDifferentModes(_fssnaplist, _fullpathchanges, ReportCompareType.Changes);
            }
        }

        // The access report follows the same disposition rules as the changes report, using its
        // own string-table file names.
        _fullpathaccess = accessWriter.BuildMessage();

        if (TaskInfo.ReportDisposition == EmailReportDisposition.Attach)   //Accesses
        {
            EMailOutputInDifferentModes(_fssnaplist, _fullpathaccess, ReportCompareType.ConfigSnapshots);
        }
        else if (TaskInfo.ReportDisposition == EmailReportDisposition.Link)   //Accesses
        {
            if (string.IsNullOrEmpty(accessWriter.GetSourcePath()) == false)
            {
                string strFileNewTempAccess = accessWriter.GetSourcePath();
                if (bDetectChanges == true)
                {
                    try
                    {
                        string tmpFN = FSCRLib.Funcs.Combine(Directory.GetParent(accessWriter.GetSourcePath()).FullName, StringTable.Get(1212708536));

                        accessWriter.ZipFile(accessWriter.GetSourcePath(), tmpFN, StringTable.Get(1212685046));
                        strFileNewTempAccess = tmpFN;
                    }
                    catch (Exception e)
                    {
                        Trace.TraceError("Exception occured while file renaming:" + e);
                    }
                }
                else
                {
                    string strTempPathAccesses = FSCRLib.Funcs.Combine(Directory.GetParent(accessWriter.GetSourcePath()).FullName, StringTable.Get(1212685046));

                    File.Move(accessWriter.GetSourcePath(), strTempPathAccesses);

                    strFileNewTempAccess = strTempPathAccesses;
                }
                EMailOutputInDifferentModesLink(_fssnaplist, _fullpathaccess, ReportCompareType.ConfigSnapshots, strFileNewTempAccess);
            }
            else
            {
                EMailOutputInDifferentModes(_fssnaplist, _fullpathaccess, ReportCompareType.ConfigSnapshots);
            }
        }
    }

    /// <summary>
    /// Joins the problems into one text: each object, followed by its description wrapped in two
    /// string-table texts when that description is non-empty. A separator goes between entries,
    /// with none after the last. With no problems, nothing changes.
    /// </summary>
    private void AddAuditProblemWarnings(List<Shares.AuditProblem> problemShares, SessionBatch _fssnaplist)
    {
        string strProblems = string.Empty;
        for (int i = 0; i < problemShares.Count; ++i)
        {
            string strDesc = problemShares[i].problemDesc.Length == 0
                ? string.Empty
                : StringTable.Get(1212689029) + problemShares[i].problemDesc + StringTable.Get(1212689036);
            strProblems = strProblems + problemShares[i].problemObject + strDesc;
            if (i != problemShares.Count - 1)
            {
                strProblems += StringTable.Get(1212690863);
            }
        }

        if (strProblems.Length > 0)
        {
            // The appended entry has an empty warning and file index 0. It makes the session list
            // non-empty, so the mail helpers write the warnings file.
            SessionBatch.SessionEntry entry = new SessionBatch.SessionEntry(string.Empty, false, 0);
            _fssnaplist.GetInformation().Add(entry);
            // Appended to the static global warning, so repeated calls in one process accumulate
            // text.
            CTaskInfo.WarningGlobalMessage = CTaskInfo.WarningGlobalMessage + LocalizedText.GetText031() + Environment.NewLine;
            CTaskInfo.WarningGlobalMessage = CTaskInfo.WarningGlobalMessage + MessageTexts.GetAuditProblemsHeader() + Environment.NewLine;
            CTaskInfo.WarningGlobalMessage += strProblems;
        }
    }

    /// <summary>
    /// Sends one report. When there are sessions or a global warning, it first writes each
    /// non-empty session warning and then the global warning to WarnInformation.txt in the user's
    /// documents folder and attaches that file. A failure appends its message to the static error
    /// text instead of throwing.
    /// </summary>
    private void EMailOutputInDifferentModes(SessionBatch _fssnaplist, string strFileName, ReportCompareType reportType)
    {
        try
        {
            ReportMailer report = new ReportMailer(TaskInfo, strFileName);

            if (_fssnaplist.GetInformation().Count > 0 || String.IsNullOrEmpty(CTaskInfo.WarningGlobalMessage) == false)
            {
                string warninginformation = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "WarnInformation.txt";
                string strpath = warninginformation;
                Trace.TraceInformation(StringTable.Get(1212708493) + strpath);
                // The file is overwritten on every call, and the changes and access mails both use
                // this same path.
                StreamWriter sw = new StreamWriter(strpath);
                for (int i = 0; i < _fssnaplist.GetInformation().Count; ++i)
                {
                    if (_fssnaplist.GetInformation()[i].strWarning.Length > 0)
                    {
                        sw.WriteLine(_fssnaplist.GetInformation()[i].strWarning);
                        sw.Flush();
                    }
                }
                sw.WriteLine(CTaskInfo.WarningGlobalMessage);
                sw.Flush();
                sw.Close();
                report.InsertFile(strpath);
            }
            report.SendReportByType(reportType);
        }
        catch (Exception e)
        {
            CTaskInfo.strError += e.Message + Environment.NewLine;
        }
    }

    /// <summary>
    /// Same as EMailOutputInDifferentModes, except the zip or moved source file is attached before
    /// the warnings file.
    /// </summary>
    private void EMailOutputInDifferentModesLink(SessionBatch _fssnaplist, string strFileName, ReportCompareType reportType, string pathToZip)
    {
        string strpath = null;
        try
        {
            ReportMailer report = new ReportMailer(TaskInfo, strFileName);
            report.InsertFile(pathToZip);
            if (_fssnaplist.GetInformation().Count > 0 || String.IsNullOrEmpty(CTaskInfo.WarningGlobalMessage) == false)
            {
                string warninginformation = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "WarnInformation.txt";
                strpath = warninginformation;
                Trace.TraceInformation(StringTable.Get(1212708493) + strpath);
                StreamWriter sw = new StreamWriter(strpath);

                for (int i = 0; i < _fssnaplist.GetInformation().Count; ++i)
                {
                    if (_fssnaplist.GetInformation()[i].strWarning.Length > 0)
                    {
                        sw.WriteLine(_fssnaplist.GetInformation()[i].strWarning);
                        sw.Flush();
                    }
                }
                sw.WriteLine(CTaskInfo.WarningGlobalMessage);
                sw.Flush();
                sw.Close();
                report.InsertFile(strpath);
            }

            report.SendReportByType(reportType);
        }
        catch (Exception e)
        {
            CTaskInfo.strError += e.Message + Environment.NewLine;
        }
    }

    /// <summary>
    /// Removes entries in place and returns the same list; after each removal the index steps back
    /// so the shifted element is checked. For example, with [warn+monitor, warn+monitor, ok], i=0
    /// removes the first entry, i=0 again removes the next, and ok is kept.
    /// </summary>
    private List<SessionBatch.SessionEntry> FilterSessions(List<SessionBatch.SessionEntry> sessions)
    {
        int count = sessions.Count;
        for (int i = 0; i < count; ++i)
        {
            if (sessions[i].strWarning.Length > 0 && sessions[i].bMonitorOnly)
            {
                sessions.RemoveAt(i);
                count--;
                i--;
            }
        }
        return sessions;
    }

    /// <summary>
    /// Saves the current change and access fields to the database, using the date parsed from the
    /// snapshot's file name and the change set's server name. Returns empty on success, or an error
    /// line for the changes report body.
    /// </summary>
    private string SavePreviousDump(SessionBatch _fssnaplist, string strFileName)
    {
        DateTime dt = DateTime.Now;

        dt = Repository.ParseFileName(strFileName);

        string retString = string.Empty;

        DBSaver saver = new DBSaver();

        FSObjectDBSave CR_FSObj = new FSObjectDBSave();
        CR_FSObj.fschanges = _fschanges;
        CR_FSObj.fsaccess = _fsaccess;
        try
        {
            // SQL errors and other errors give different report lines. Both are only traced, not
            // written to the event log.
            saver.SaveToDB(CR_FSObj, dt, AppStartup.DefaultWorkerLimit, AppStartup.ProductName + ";" + AppStartup.GetProfileName(), _fschanges.strServerName);
        }
        catch (SqlException exDB)
        {
            string errstr = exDB.Message;
            retString = "[ERORR] " + LocalizedText.GetText126() + StringTable.Get(1212708699);
            Trace.TraceInformation(errstr);
            Trace.TraceInformation("stack=" + exDB.StackTrace);
        }
        catch (Exception ex)
        {
            string errstr = LocalizedText.GetText053() + ex.Message;
            string retmsg = "[ERROR] " + errstr + ". " + LocalizedText.GetText152() + StringTable.Get(1212708643);
            retString = retmsg;
            Trace.TraceInformation(errstr);
            Trace.TraceInformation("stack=" + ex.StackTrace);
        }

        return retString;
    }

    /// <summary>
    /// Joins the arguments with two spaces after each, so {"a","b"} becomes "a  b  ", and parses
    /// that text into TaskInfo. It then enforces the license server limit and publishes the task as
    /// the global config. The limit check runs even if parsing failed.
    /// </summary>
    protected bool ParseCommandLine(string[] args)
    {
        string str = String.Empty;
        for (int i = 0; i < args.Length; ++i)
        {
            str += args[i] + @"  ";
        }

        bool bCheck = CmdLineParser.ParseParams(str, ref TaskInfo);

        List<string> serverNames = TaskInfo.GetUniqueServers();
        // Applies to a commercial, non-evaluation license with fewer licenses than unique servers.
        // RemoveRange leaves only the excess servers in the list, and those are removed from the
        // task. For example, 5 servers and 3 licenses keep the first 3 and drop the last 2.
        if (AppStartup.License.isCommercial && !AppStartup.License.IsEval()
            && AppStartup.GetLicenseCount() < serverNames.Count)
        {
            serverNames.RemoveRange(0, AppStartup.GetLicenseCount());
            TaskInfo.RemoveOddServers(serverNames);
            Trace.TraceError(AppStartup.License.STR_ERR_CANT_ALL_USER_ABOVE_LICENSE_COUNT, AppStartup.GetLicenseCount());
        }

        // Set after parsing and trimming, so code reading AppStartup.TaskConfig sees this run's
        // task.
        AppStartup.TaskConfig = TaskInfo;
        return bCheck;
    }
}
