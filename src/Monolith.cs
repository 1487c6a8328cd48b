/*
 * Turns file-system snapshot history into database records and sets up the remote agent that
 * produces those snapshots. ScanReporter walks a list of snapshot times. For each time in a
 * bounded range, it either loads a stored changes file or compares the previous and current dump
 * files, then saves the result through DBSaver. A user cancel is polled from the shared progress
 * bar and turned into an ApplicationException carrying a marker message. AgentInstaller installs
 * or upgrades a service on a remote host, copies its configuration to the host's share, starts it,
 * waits until it stops, and then pulls its snapshot files into the local dump directory.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Diagnostics;
using System.ServiceProcess;
using System.Windows.Forms;

using System.IO;
using System.Collections;

using NetWrixLib;
using NetWrixLib.DataBase.FS;
using NetWrixLib.AgentsHelper;

using FSCRLib;
using sessioninterfaces;
using sessioninterfaces.ChangesManager;

#region Main classes
/// <summary>
/// Holds the cancel state and the optional progress bar shared by every report and database save
/// run for one server.
/// </summary>
internal sealed class ScanReporter
{
    /// <summary>
    /// Optional; when set, it is handed to the reports and savers, and its doCancel flag is polled
    /// by setCancelOrHideErr.
    /// </summary>
    public ProgressBarF ProgressBar = null;
    public int ItemsTotal = 0, ItemsDone = 0;
    /// <summary>
    /// Latched to true by setCancelOrHideErr when a cancel is seen; within this class only
    /// SetCancelled changes it.
    /// </summary>
    bool boolCancel = false;
    /// <summary>
    /// Message of the exception thrown on cancel; ProcessSnapshots compares caught messages against
    /// it to tell a user cancel from a real error.
    /// </summary>
    public string AbortMessage = "@@##$$StopComparing##$$@@";

    public bool GetCancelled()
    { return boolCancel; }

    public void SetCancelled(bool isCanceled)
    { this.boolCancel = isCanceled; }

    /// <summary>
    /// Wraps already computed changes and accesses into an FSObjectDBSave and saves them under the
    /// given time; the cancel check afterwards means a cancel noticed during the save throws only
    /// once the save has returned.
    /// </summary>
    private void SaveChangesToDB(
        string currentChangeFileName, 
        DateTime currentChangeTime, 
        FSChanges resultChanges, 
        FSAccesses resultAccess)
    {
        DBSaver SaveToDBManager = new DBSaver();
        if (this.ProgressBar != null)
            SaveToDBManager.pbar = this.ProgressBar;

        FSObjectDBSave logSave = new FSObjectDBSave();
        logSave.fschanges = resultChanges;
        logSave.fsaccess = resultAccess;

        SaveToDBManager.SaveToDB(
            logSave,
            currentChangeTime,
            AppStartup.DefaultWorkerLimit, 
            AppStartup.ProductName + @"\" + AppStartup.GetProfileName(),//reporting purposes
            currentChangeFileName);

        setCancelOrHideErr();
    }

    /// <summary>
    /// Walks currentChanges in order and processes an entry only after the index has passed
    /// lowerBound, comparing it with the entry before it, and stops after processing index
    /// upperBound. Example with lowerBound 0, upperBound 2 and times [t0,t1,t2,t3]: t0 only sets
    /// inRange, then t1 is compared with t0, t2 with t1, and the loop breaks, so t3 is never
    /// touched. If lowerBound equals upperBound, nothing is processed.
    /// </summary>
    internal void ProcessSnapshots(
        int lowerBound, 
        int upperBound, 
        List<DateTime> currentChanges, 
        FSCRLib.CTaskInfo taskInfo,
        string serverName)
    {
        DateTime currentChangeTime = default(DateTime); 
        string cmp_fn = "", curnt_fn = "";
        int index = 0;
        bool inRange = false;

        string curServerDumpDir = FSSnapFunctions.GetDumpDir(
            taskInfo.strLocalSavePath,
            taskInfo.profileName,
            serverName);

        // Times that already have a changes file in the server's dump directory are loaded from
        // that file instead of being recomputed from dumps.
        ChangesManager changesManager = new ChangesManager(curServerDumpDir, eSessionProvider.NetWrix);
        List<DateTime> prevChanges = changesManager.GetAvailableChanges(curServerDumpDir, FSSnapFunctions.GetSnapshotFileExt());
        
        foreach (DateTime change in currentChanges)
        {
            currentChangeTime = change;
            if (inRange == true)
            {
                try
                {
                    string pathDump = FSSnapFunctions.GetDumpDir(taskInfo.strLocalSavePath, AppStartup.GetProfileName(), serverName);
                    // index is at least 1 here, because inRange only turns on after the bound
                    // check at an earlier index, so index - 1 always names the previous snapshot.
                    cmp_fn = pathDump + Path.DirectorySeparatorChar + FSSnapFunctions.ConstructFileName(currentChanges[index - 1]);
                    curnt_fn = pathDump + Path.DirectorySeparatorChar + FSSnapFunctions.ConstructFileName(currentChanges[index]);

                    FSChanges result_changes = null;
                    FSAccesses result_access = null;

                    if (prevChanges.Contains(currentChangeTime))
                    {
                        string fileName = changesManager.ConstructChangesFileName(currentChangeTime, FSSnapFunctions.GetSnapshotFileExt());
                        FSObjects fsoToProcess = null;
                        // A file that cannot be read, or that holds no data, is logged as a
                        // warning and that time is skipped rather than ending the loop.
                        try
                        {
                            fsoToProcess = changesManager.ReadChanges<FSObjects>(fileName);
                        }
                        catch (Exception ex)
                        {
                            Trace.TraceWarning("Cannot read changes from the file " + fileName + ": " + ex.ToString());
                            goto nextStep;
                        }
                        if (fsoToProcess == null) 
                        {
                            Trace.TraceWarning("File doesn't contain any data: " + fileName);
                            goto nextStep;
                        }

                        List<FSChangeElem> changes = fsoToProcess.fso_changes;
                        List<FSAccessElem> access = fsoToProcess.fso_access;

                        // The stored lists are repackaged as ArrayLists because that is the form
                        // assigned to the changes fields of FSChanges and FSAccesses.
                        ArrayList wdAccess = new ArrayList(access);
                        ArrayList wdChanges = new ArrayList(changes);

                        result_changes = new FSChanges();
                        result_access = new FSAccesses();

                        result_changes.changes = wdChanges;
                        result_access.changes = wdAccess;

                        SaveChangesToDB(serverName, currentChangeTime, result_changes, result_access);
                        
                        // Jumping to nextStep instead of continuing keeps the bound checks and the
                        // index increment running for entries loaded from a file; skipping them
                        // would desynchronise index from the loop.
                        goto nextStep;
                    }
                    Trace.TraceInformation("Processing server: " + currentChangeTime.ToString() + ". There are left " + currentChanges.Count.ToString());
                    // Two reports over the same pair of dumps, given different compare types
                    // below, write into the same result objects.
                    FileSystemReport op1 = new FileSystemReport(cmp_fn, curnt_fn, taskInfo);
                    FileSystemReport op2 = new FileSystemReport(cmp_fn, curnt_fn, taskInfo);

                    if (this.ProgressBar != null)
                    {
                        op1.progressBar = this.ProgressBar;
                        op1.progressBar.title = LocalizedText.GetText139();

                        op2.progressBar = this.ProgressBar;
                        op2.progressBar.title = LocalizedText.GetText139();

                    }
                    op1.SetServerName(serverName);
                    op2.SetServerName(serverName);

                    op1.SetAccumulateTotals(true);
                    op2.SetAccumulateTotals(true);

                    // In the full version only op2 gets a compare type and op1 keeps its default;
                    // otherwise op1 uses RemoveOld and op2 uses RemoveBeforeChange.
                    if (AppStartup.FullVersion)
                        op2.compareType = ReportCompareType.AddAfterChange;
                    else
                    {
                        op1.compareType = ReportCompareType.RemoveOld;
                        op2.compareType = ReportCompareType.RemoveBeforeChange;
                    }

                    op2.isFullScan = true;
                    op1.isFullScan = true;

                    // Order matters: op2 collects accesses first and its set is given to op1, op1
                    // then collects changes, and op1's set is assigned back to op2, so both
                    // Generate calls use the same access set.
                    op2.CollectAccesses();
                    op1.accessSet = op2.accessSet;

                    op1.CollectChanges();
                    op2.accessSet = op1.accessSet;

                    // Both results start as null and are passed by ref, so op2 fills them first
                    // and op1 adds to what op2 produced.
                    op2.Generate(ref result_changes, ref result_access);
                    op1.Generate(ref result_changes, ref result_access);

                    op2.ReleaseDumps();
                    op1.ReleaseDumps();
                   
                    // Checking for a cancel before saving means a cancel raised during comparison
                    // leaves this time unsaved.
                    setCancelOrHideErr();

                    FSObjectDBSave logSave = new FSObjectDBSave();
                    logSave.fschanges = result_changes;
                    logSave.fsaccess = result_access;

                    DBSaver SaveToDBManager = new DBSaver();
                    if (this.ProgressBar != null)
                        SaveToDBManager.pbar = this.ProgressBar;
                    SaveToDBManager.SaveToDB(
                        logSave,
                        currentChangeTime,
                        AppStartup.DefaultWorkerLimit,
                        AppStartup.ProductName + @"\" + AppStartup.GetProfileName(),//reporting purposes

                        serverName);

                    // A second check after the save lets a cancel raised during the save stop the
                    // loop before the next time.
                    setCancelOrHideErr();
                }
                catch (ApplicationException ex)
                {
                    if (ex.Message == AbortMessage)
                    {
                        Trace.TraceInformation("Has been canceled by user request " + ex.Message);
                    }
                    else
                    {
                        string errMsg = LocalizedText.GetText061() + ex.Message;
                        Trace.TraceInformation(errMsg);
                        Trace.TraceInformation("StackTrace: " + ex.StackTrace);

                        MessageBox.Show(errMsg, MessageCaptions.GetCaption(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    break;
                }
                catch (Exception ex)
                {
                    string errMsg = LocalizedText.GetText061() + ex.Message;
                    Trace.TraceInformation(errMsg);
                    Trace.TraceInformation("StackTrace: " + ex.StackTrace);

                    MessageBox.Show(errMsg, MessageCaptions.GetCaption(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                }
            }
            // Reached after every entry, whether it was skipped, loaded from a file or compared;
            // inRange turns on here, so processing starts at the next index.
            nextStep:
            if (lowerBound == index)
            {
                inRange = true;
            }
            if (upperBound == index)
            {
                inRange = false;
                break;
            }
            index++;
        }
    }

    /// <summary>
    /// Without a progress bar it never throws, even if SetCancelled(true) was called. Otherwise,
    /// either flag latches the cancel and throws ApplicationException(AbortMessage), which unwinds
    /// to the catch in ProcessSnapshots.
    /// </summary>
    private void setCancelOrHideErr()
    {
        if ( (ProgressBar == null) || (this.GetCancelled() == false && ProgressBar.doCancel == false) )
        {
            //do nothing
        }
        else
        {
            SetCancelled(true);
            Trace.TraceInformation("It has been canceled by user request!");
            throw new ApplicationException(this.AbortMessage);
        }
    }
}

/// <summary>
/// Deploys and runs the agent service on one host reached by ServerName, then collects what it
/// wrote.
/// </summary>
internal sealed class AgentInstaller
{
    public string ServerName;
 
    /// <summary>
    /// ResultFilePath ends as the last copied snapshot, by name order, with the dump extension;
    /// LastError is set only on failure and is prefixed with the local time.
    /// </summary>
    public string ResultFilePath, LastError;

    /// <summary>
    /// With a 15-second pause after each failed start except the last, 20 attempts sleep for at
    /// most 19 × 15 = 285 seconds.
    /// </summary>
    int startAttempts = 20;

    public AgentInstaller(string hostname)
    { ServerName = hostname; }
   
    /// <summary>
    /// Runs install or upgrade, remote configuration, start with retries, wait for stop, then
    /// snapshot collection. Any failure is caught at the outer level, recorded in LastError and
    /// logged, and false is returned, so no exception leaves this method. True is returned only
    /// when every stage finished.
    /// </summary>
    public bool InstallAndStartAgent()
    {
        bool SCadded = false;

        try
        {
            string curAppPath = Application.ExecutablePath;
            // Drops the last separator and everything after it, so "C:\app\x.exe" becomes
            // "C:\app", the executable's directory.
            curAppPath = curAppPath.Remove(curAppPath.LastIndexOf(Path.DirectorySeparatorChar));

            string logPath = curAppPath + StringTable.GetString(1212684947);

            string installProp1 = curAppPath + StringTable.GetString(1212684937);
            string installProp2 = curAppPath + StringTable.GetString(1212685155);
            string installProp3 = curAppPath + StringTable.GetString(1212685136);
            string installProp4 = curAppPath + StringTable.GetString(1212685132);
            string installProp5 = curAppPath + StringTable.GetString(1212685103);

            // When FullVersion is false, only the first, second and fourth property paths are
            // passed to the installer.
            Boolean isSecSpanner = !AppStartup.FullVersion;

            string[] props;
            if (!isSecSpanner)
                props = new string[] { installProp1, installProp2, installProp3, installProp4, installProp5 };
            else
                props = new string[] { installProp1, installProp2, installProp4 };

            InstallAgentHelper instHlp = new InstallAgentHelper(
                ServerName,
                StringTable.GetString(1212685070), 12221, logPath, props, FSCRLib.Globals.AgentProductName, string.Empty,
                LocalizedText.GetText028());

            instHlp.WaitForPendingSet = 10; //10
            instHlp.WaitForCopySet = 60;
            // With Manual start mode the service does not start at boot; it is started explicitly
            // by RunService below.
            instHlp.StartMode = ServiceStartMode.Manual;
            
            try
            {
                Trace.TraceInformation("Checking if the existing service exists on the agent: " + ServerName);
                // An installed service is reinstalled only when IsNewVersionInstalled reports
                // otherwise; a current one is left as is. The 5-second sleeps separate each
                // service operation.
                if (instHlp.IsServiceInstalled())
                {
                    Trace.TraceInformation("The service exists on the agent: " + ServerName);
                    System.Threading.Thread.Sleep(5000);
                    Trace.TraceInformation("Checking build version on agent: " + ServerName);
                    if (!instHlp.IsNewVersionInstalled())
                    {
                        Trace.TraceInformation("Build version of the existing service is different from build version of the installer on agent: " + ServerName);
                        System.Threading.Thread.Sleep(5000);
                        instHlp.Uninstall();
                        Trace.TraceInformation("Old service was removed on agent: " + ServerName);
                        System.Threading.Thread.Sleep(5000);
                        instHlp.InstallAgent();
                        Trace.TraceInformation("The actual version of FSCRAgent has been installed on agent: " + ServerName);
                    }
                }
                else
                {
                    Trace.TraceInformation("The service doesn't exist on the agent: " + ServerName);
                    System.Threading.Thread.Sleep(5000);
                    Trace.TraceInformation("Installing the service on the agent: " + ServerName);
                    instHlp.InstallAgent();
                    Trace.TraceInformation("The service exists on the agent: " + ServerName);
                }
                Trace.TraceInformation("Copying files to agent - " + ServerName);
                // Configuration is copied to the remote folder before the service is started, so
                // the agent finds it when it runs.
                StageRemotePart();
                Trace.TraceInformation("All files are copied - " + ServerName);
                System.Threading.Thread.Sleep(5000);

                Trace.TraceInformation("!-- Trying to start the agent <<" + ServerName);
                int count = 0;
                while (count < startAttempts)
                {
                    try
                    {
                        instHlp.RunService(true);
                        break;
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceWarning("Service <<{0}>> was installed but wasn't running. Attempt {1} - Message: {2}", ServerName, count, ex.Message);
                        // On the last attempt the error is rethrown, and the surrounding catch
                        // wraps it in the localized host message.
                        if (count != startAttempts - 1)
                        {
                            System.Threading.Thread.Sleep(15000);
                        }
                        else { throw ex; }
                    }
                    count++;
                }
                
                Trace.TraceInformation("!-- The agent was the successfully run <<" + ServerName);
            }
            catch (Exception ex)
            {
                // Errors from installation, staging or start are wrapped with the host name; the
                // outer catch turns them into LastError.
                string errMsg = string.Format(LocalizedText.GetText060(), ServerName) + ex.Message;
                throw new Exception(errMsg, ex);
            }
            
            Trace.TraceInformation("!-- Set the agent <<" + ServerName);
            int retry = 3;
            int _count = 0;
            // Polls every 30 seconds until the service reports Stopped, with no time limit on the
            // polling itself. Only a failure to read the status counts as an attempt: the first
            // two failures pause 60 seconds each, and the third falls back to WaitForStatus with a
            // one-minute limit, throwing if that fails.
            while (_count < retry)
            {
                try
                {
                    while (instHlp.ServiceStatus != ServiceControllerStatus.Stopped)
                    {
                        System.Threading.Thread.Sleep(30000);
                    }
                    break;
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("Service <<{0}>> was installed but wasn't running. Attempt {1}. Sleeping 30 sec", ServerName, _count + 1);
                    if (_count != retry - 1)
                    {
                        System.Threading.Thread.Sleep(60000);
                    }
                    else
                    {
                        Trace.TraceInformation(StringTable.GetString(1212685846), ServerName, ex.Message);
                        Trace.TraceInformation("Change the startup mode of the FSCRAgent ({0})", ServerName);
                        try
                        {
                            instHlp.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 1, 0));
                        }
                        catch(Exception e)
                        {
                            Trace.TraceError("Cannot stop service <<{0}>>", ServerName);
                            string innerMsg = "<none>";
                            if (e.InnerException != null && !string.IsNullOrEmpty(e.InnerException.Message))
                                innerMsg = e.InnerException.Message;
                            string errMsg = string.Format(LocalizedText.GetText060(), ServerName) +
                                e.Message + "\nError: " + innerMsg;
                            throw new Exception(errMsg, e);
                        }
                    }
                }
                _count++;
            }
            Trace.TraceInformation("Service was stopped by some reason. Trying to restart it: " + ServerName);

            Trace.TraceInformation("!-- Starting and waiting response from agent <<" + ServerName);
            try
            {
                // Runs only after the service has stopped, so the snapshots it wrote are complete
                // when collected.
                StageComputerPart();
                Trace.TraceInformation("Agent was running. OK: " + ServerName);
            }
            catch (Exception ex)
            {
                string errMsg = string.Format(LocalizedText.GetText059(), ServerName) + ex.Message;
                throw new Exception(errMsg, ex);
            }

            // Set only after every stage has succeeded; any earlier exception leaves it false.
            SCadded = true;
        }
        catch (Exception ex)
        {
            System.Diagnostics.Trace.TraceInformation(ServerName + StringTable.GetString(1212686304) + ex.Message);
            LastError = System.DateTime.Now.ToString() + StringTable.GetString(1212686304) + ex.Message;
        }
        return SCadded;
    }

    /// <summary>
    /// Move changes information to the audited machine 
    /// </summary>
    private void StageComputerPart()
    {
        // Snapshots are read from a subfolder of the remote program folder named after the server.
        string strLocalPath = CurrBinPath() + StringTable.GetString(1212686318) + ServerName;

        string pathDump = FSSnapFunctions.GetDumpDir(AppStartup.TaskConfig.strLocalSavePath, AppStartup.GetProfileName(), ServerName);
        if (!System.IO.Directory.Exists(pathDump))
        {
            // The local dump directory is created on first use.
            System.IO.Directory.CreateDirectory(pathDump);
        }

        string[] snapshotFiles = System.IO.Directory.GetFiles(strLocalPath, StringTable.GetString(1212686302), System.IO.SearchOption.TopDirectoryOnly);

        // Name order makes ResultFilePath end at the last dump file by name.
        System.Array.Sort(snapshotFiles);

        for (int i = 0; i < snapshotFiles.Length; i++)
        {
            try
            {
                // The server's own snap_<server>.dat file is copied with overwrite but kept on the
                // remote side; every other file is copied and then deleted there.
                if (System.IO.Path.GetFileName(snapshotFiles[i]).Equals(
                    String.Format("snap_{0}.dat", ServerName), StringComparison.OrdinalIgnoreCase))
                {
                    // overwrite file
                    System.IO.File.Copy(snapshotFiles[i], pathDump + Path.DirectorySeparatorChar + System.IO.Path.GetFileName(snapshotFiles[i]), true);
                }
                else
                {
                    // Checking date/time correctness
                    FSSnapFunctions.ParseDateTime(System.IO.Path.GetFileName(snapshotFiles[i]));

                    // If ParseDateTime throws on the file name, this copy never runs and the catch
                    // below leaves the file on the remote side.
                    System.IO.File.Copy(snapshotFiles[i], pathDump + Path.DirectorySeparatorChar + System.IO.Path.GetFileName(snapshotFiles[i]), true);
                    if (System.IO.Path.GetExtension(snapshotFiles[i]) == FSCRLib.Globals.DumpFileExt())
                    {
                        ResultFilePath = pathDump + Path.DirectorySeparatorChar + System.IO.Path.GetFileName(snapshotFiles[i]);
                    }
                    System.IO.File.Delete(snapshotFiles[i]);
                }
            }
            catch (Exception)
            {
            }
        }

        // Removes the agent configuration file that StageRemotePart placed at the same CurrBinPath
        // location.
        System.IO.File.Delete(CurrBinPath() + StringTable.GetString(1212686243));
    }


    /// <summary>
    /// Sets configuration for the monitored server
    /// </summary>
    private void StageRemotePart()
    {
        // Declared outside the try so it is still in scope after the catch.
        string agConfigXmlPath = default(string);
        try
        {
            string curAppPath = Application.ExecutablePath;
            curAppPath = curAppPath.Remove(curAppPath.LastIndexOf(Path.DirectorySeparatorChar));

            string tmplPath = curAppPath + StringTable.GetString(1212686226);
            string tmplTargetPath = CurrBinPath() + StringTable.GetString(1212686226);

            // The two setup files are copied only if they exist next to the executable; any error
            // in this block is logged and the configuration step below still runs.
            if (File.Exists(tmplPath))
            {
                File.Copy(tmplPath, tmplTargetPath, true);
            }

            agConfigXmlPath = curAppPath + StringTable.GetString(1212686217);
            string agConfigTargetPath = CurrBinPath() + StringTable.GetString(1212686217);

            if (File.Exists(agConfigXmlPath))
            {
                File.Copy(agConfigXmlPath, agConfigTargetPath, true);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Trace.TraceInformation("Cannot retrieve setup file path: " + ex.Message);
        }

        // The config is written first to the local dump directory, then copied to the remote
        // folder, and the local copy is deleted.
        string agentConfigXmlLocalPath = FSSnapFunctions.GetDumpDir(AppStartup.TaskConfig.strLocalSavePath, AppStartup.GetProfileName(), ServerName) + StringTable.GetString(1212686243);
        
        string agentPath = CurrBinPath() + StringTable.GetString(1212686243);

        string[] local_shares = AppStartup.TaskConfig.ServerShareToString(ServerName);

        // Carries this server's shares and the current trace, error-limit, processing-mode and
        // version settings to the agent.
        FSAgentConfig newCfg = new FSAgentConfig();
        newCfg.shares = new List<string>(local_shares);
        newCfg.TraceLevel = FSCRLib.Tracer.TraceLevel;
        newCfg.AccessErrorLimit = FSCRLib.Tracer.AccessErrorLimit;
        newCfg.procMode = AppStartup.TaskConfig.ProcMode;
        newCfg.ifv = AppStartup.FullVersion;
        string configData = XmlUtility.Obj2XmlStr(newCfg);
        XmlUtility.WriteToFile(configData, agentConfigXmlLocalPath);
        File.Copy(agentConfigXmlLocalPath, agentPath, true);
        File.Delete(agentConfigXmlLocalPath);
    }

    string AppName()
    { return "NetWrix_Logger_" + FSCRLib.Globals.AgentProductName; }

    /// <summary>
    /// Builds the UNC path \\&lt;ServerName&gt;\&lt;share name from the string
    /// table&gt;\&lt;AppName()&gt; and passes it through FileServer.Local.
    /// </summary>
    string CurrBinPath()
    { return NetWrixLib.Net.FileServer.Local(string.Format("\\\\{0}\\{1}\\{2}", ServerName, StringTable.GetString(1212682282), AppName())); }

    /// <summary>
    /// Starts from defaultMode and takes the first uncommented line whose key matches,
    /// case-insensitively, in an ini file beside the executable. Lines are trimmed but the two
    /// sides of '=' are not, so "Key = Value" does not match "Key". An unrecognised value or a
    /// missing file leaves the default. For "a=b=c" the value is "b".
    /// </summary>
    public static CompareMode ReadCompareModeFromIni(string key, bool defaultMode)
    { 
        Trace.TraceInformation(string.Concat(StringTable.GetString(1212682261), key, StringTable.GetString(1212682487), defaultMode));

        CompareMode mode = defaultMode ? CompareMode.Enabled : CompareMode.Disabled;

        string iniPath = Application.ExecutablePath;
        iniPath = iniPath.Remove(iniPath.LastIndexOf(Path.DirectorySeparatorChar));
        iniPath += StringTable.GetString(1212682451);

        if (File.Exists(iniPath))
        {
            // Encoding.Default reads the file with the system's ANSI code page.
            StreamReader reader = new StreamReader(iniPath, Encoding.Default);
            do
            {
                string line = reader.ReadLine();
                if (!string.IsNullOrEmpty(line))
                {
                    line = line.Trim();
                    if (line.Length != 0 && line[0] != '#')
                    {
                        string[] parts = line.Split(new char[] { '=' });
                        if (parts.Length >= 2 && string.Compare(parts[0], key, true) == 0)
                        {
                            string value = parts[1];
                            if (string.Compare(value, StringTable.GetString(1212682434), true) == 0)
                                mode = CompareMode.Disabled;
                            else if (string.Compare(value, StringTable.GetString(1212682445), true) == 0)
                                mode = CompareMode.Enabled;
                            else if (string.Compare(value, StringTable.GetString(1212682425), true) == 0)
                                mode = CompareMode.Extended;
                            // Stops at the first matching key, so later duplicate keys are ignored
                            // even when the value is not recognised.
                            break;
                        }
                    }
                }
            }
            while (!reader.EndOfStream);
            reader.Close();
        }

        return mode;
    }
}
#endregion
