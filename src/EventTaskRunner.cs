/*
 * Imports a list of event log files into the dated changes files of a data folder. For each file,
 * ProcessTasks runs a fixed pipeline in a private temporary folder: it clears earlier outputs, has
 * the collect engine filter the events, turns the filtered events into a changes file through two
 * FileSystemReport passes, and merges the result into the data folder. The target card name is
 * stored in m_mainCard at the start of ProcessTasks and read by the filter and transform steps, so
 * those steps depend on ProcessTasks having set it. A failure on one file is traced and the loop
 * continues; a final message box reports success or lists the files that failed. SaveToDB assigns
 * each record to the first existing change timestamp later than the record, and it buffers records
 * in dictionaries keyed by serialized content.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

using System.Linq;

using EventCollectorLib;
using CollectEngineLib;
using FSCRLib;
using NetWrixLib.DataBase.FS;
using sessioninterfaces;
using sessioninterfaces.ChangesManager;
using System.Windows.Forms;

internal sealed class EventTaskRunner
{
    #region Script Class

    /// <summary>
    /// Target card name. ProcessTasks sets it; CreateSession, SetServerName and the trace and error
    /// messages read it.
    /// </summary>
    private string m_mainCard;

    /// <summary>
    /// Each entry of dirs is one event file, loaded through SetLoadFromEvtFile. dataDir supplies
    /// the template files copied into the temporary folder and is also the destination folder for
    /// SaveToDB.
    /// </summary>
    public void ProcessTasks(List<string> dirs, string dataDir, string sTargetCard, CTaskInfo task)
    {
        // This must be set before the loop, because FilterEventLog and TransformEventFileToChanges
        // read the field instead of taking a parameter.
        m_mainCard = sTargetCard;

        // A random name under the system temp path gives each call its own working folder.
        string temporaryFolder = Funcs.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        // The search pattern is taken from the string table. The folder must contain at least one
        // match, because the last entry is indexed on the next line.
        List<string> dataDirEvtFiles = new List<string>(Directory.GetFiles(dataDir, StringTable.GetString(1212679161)));
        // On an empty match list this indexing throws before the temporary folder is created.
        FileInfo latestEvtFile = new FileInfo(dataDirEvtFiles[dataDirEvtFiles.Count - 1]);
        // After sorting by name, the last entry is the greatest name. That is the file copied
        // below as the template.
        dataDirEvtFiles.Sort();

        Directory.CreateDirectory(temporaryFolder);
        // construct needed paths and variables
        string hardcodedCardName = StringTable.GetString(1212679140);
        string hardcodedConfigName = StringTable.GetString(1212679106);
        // The filter input and the save target share one suffix but differ in base name, so they
        // can sit side by side in the temporary folder.
        string filterFileName = Funcs.Combine(temporaryFolder, hardcodedCardName + StringTable.GetString(1212679096));
        string saveFileName = Funcs.Combine(temporaryFolder, hardcodedConfigName + StringTable.GetString(1212679096));
        // This longer name is what SaveToDB receives. SaveToDB strips the same suffix again to get
        // the name that ReadChanges expects.
        string saveConfigName = saveFileName + StringTable.GetString(1212679076);
        // create Config & Card in temporary folder
        if (dirs.Count > 0)
        {
            #region prepare config and card info for search
            // verify if the config file exists in the data folder and copy it to the temporary folder
            string configFileName = Funcs.Combine(Directory.GetParent(dataDirEvtFiles[0]).FullName, StringTable.GetString(1212679061));
            // The config file is optional. When it is absent, nothing is copied and the run
            // continues.
            if (File.Exists(configFileName))
            {
                File.Copy(configFileName, Funcs.Combine(temporaryFolder, StringTable.GetString(1212679061)));
            }
            // The newest data file is copied twice: once as the filter input and once as the save
            // target for TransformEventFileToChanges. With no dirs nothing is copied, and the loop
            // below does nothing.
            File.Copy(dataDirEvtFiles[dataDirEvtFiles.Count - 1], filterFileName);
            File.Copy(dataDirEvtFiles[dataDirEvtFiles.Count - 1], saveFileName);
            #endregion
        }

        // Collects the items whose pipeline threw, for the final message.
        List<string> errorHappened = new List<string>();
        foreach (string item in dirs)
        {
            try
            {
                // Clears the filter output of the previous item, so that item's events are not
                // read again with the current one.
                DeleteEventFiles(temporaryFolder); // clean previous logs
                // The order matters. The filter writes into temporaryFolder, the transform writes
                // the changes file there, and SaveToDB reads that file back.
                FilterEventLog(item, temporaryFolder);
                // save as wmchanges
                TransformEventFileToChanges(filterFileName, saveFileName, temporaryFolder, task);
                // save .wmchanges file in openned repository
                SaveToDB(saveConfigName, dataDir);
                System.Diagnostics.Trace.TraceInformation(item + StringTable.GetString(1212679048));
            }
            catch (Exception exc)
            {
                // An exception in any step only marks this item as failed; the remaining items are
                // still processed.
                errorHappened.Add(item);

                System.Diagnostics.Trace.TraceWarning(StringTable.GetString(1212679272) + item + StringTable.GetString(1212687568) + exc.ToString());
            }
        }

        System.Diagnostics.Trace.TraceInformation(StringTable.GetString(1212679242));
        // An empty error list means every item finished, which includes the case where dirs was
        // empty.
        if (errorHappened.Count == 0)
        {
            MessageBox.Show(MessageTexts.GetEventsImportedText(), MessageTexts.GetEventImportCaption(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        else
        {
            // Builds one line per failed item, each preceded by a newline, and appends it to the
            // error text.
            string strErr = string.Empty;
            foreach (string item in errorHappened)
            {
                strErr += Environment.NewLine + item;
            }
            MessageBox.Show(MessageTexts.GetEventImportError() + strErr, LocalizedText.GetText167(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
    }

    /// <summary>
    /// Deletes eventLog files from the temporary folder.
    /// </summary>
    /// <param name="tempDirPath"></param>
    private void DeleteEventFiles(string tempDirPath)
    {
        // Deletes only the files that match the pattern. The copied card, save target and config
        // file stay in the folder.
        string[] fileArr = Directory.GetFiles(tempDirPath, StringTable.GetString(1212679205));
        foreach (string file in fileArr)
        {
            File.Delete(file);
        }
    }

    /// <summary>
    /// Uses the collect engine to filter eventLog '.evt' files
    /// </summary>
    /// <param name="originalFile">Original file to filter.</param>
    /// <param name="tempDirPath">Location of a folder to save resulted '.evt' file to.</param>
    private void FilterEventLog(string originalFile, string tempDirPath)
    {
        // These are declared outside the try so the COMException handler can include the warning.
        // The warning stays empty when the failure happens before the result is read.
        string warning = string.Empty;
        string errorText = string.Empty;
        int errorCode;
        string eventFileName = string.Empty;

        try
        {
            // Combines four event IDs into one ID filter through a format string.
            string eventID = string.Format(StringLookup.GetEventIdFilterFormat(), StringLookup.GetObjectOpenEventId(), StringLookup.GetObjectOpenForDeleteEventId(),
                StringLookup.GetObjectDeletedEventId(), StringLookup.GetObjectAccessEventId());
            string eventMask = string.Empty;
            ChangeSet objFlt = new ChangeSet(StringTable.GetString(1212679191));
            // The access-mask part of the filter comes from the accesses that ChangeSet reports as
            // changing.
            eventMask = string.Format(StringLookup.GetAccessMaskFilterFormat(), objFlt.GetChangingAccesses());
            string eventFilter =
                string.Format(StringLookup.GetEventFilterFormat(), eventID, eventMask);
            string savePath = tempDirPath;
            // The engine starts at record 1 and is given the largest UInt32 as the record count,
            // so it reads the file from its first record with no smaller limit set here.
            UInt32 position = 1;
            UInt32 recordCount = UInt32.MaxValue;

            // --- Task configuration

            ITaskConfig config = new TaskConfigClass();

            config.SetLoadFromEvtFile(originalFile);
            config.SetSavePath(savePath);
            config.SetEventLog(StringTable.GetString(1212679408));

            config.SetLastPosition(position, recordCount);

            config.SetFilter(eventFilter);

            // Commit turns the configuration into the task specification string that AddTask
            // takes.
            string strTaskSpec = config.Commit();

            // --- Run the task

            ICollectEngine engine = new CollectEngineClass();
            // The session is opened for the card stored in m_mainCard.
            ICollectSession session = engine.CreateSession(m_mainCard, false);
            // The returned id is kept so that the same task's result can be fetched after Run.
            string id = session.AddTask(strTaskSpec);

            System.Diagnostics.Trace.TraceInformation(StringTable.GetString(1212679393));

            session.Run(StringLookup.GetPagesDialogTitle());

            // --- Obtain the result

            string strResult = session.GetTaskResult(id);

            System.Diagnostics.Trace.TraceInformation(StringTable.GetString(1212679370));

            ITaskResult result = new TaskResultClass();

            // The result string from the session is parsed into a TaskResultClass, whose
            // properties are read below.
            result.Init(strResult);

            warning = result.Warning;
            errorText = result.ErrorText;
            errorCode = result.ErrorCode;
            eventFileName = result.EventFileName;

            // A warning is only traced; it never stops the import.
            if (!string.IsNullOrEmpty(warning))
            {
                string msg = DateTime.Now.ToString() +
                    StringTable.GetString(1212687568) + m_mainCard + StringTable.GetString(1212679312) + warning + StringTable.GetString(1212679303);

                System.Diagnostics.Trace.TraceWarning(msg);
            }

            // Only a nonzero code together with error text counts as a failure. The thrown
            // ApplicationException reaches ProcessTasks, which records the item as failed.
            if (errorCode != 0 && !string.IsNullOrEmpty(errorText))
            {
                string msg = DateTime.Now.ToString() + StringTable.GetString(1212687568) +
                    m_mainCard + StringTable.GetString(1212679530) + errorText + StringTable.GetString(1212687568) +
                    errorCode + StringTable.GetString(1212679303);
                throw new ApplicationException(msg);
            }
            else
            {
                // A nonzero code without error text is only traced, and processing continues.
                if (errorCode != 0)
                {
                    string msg = m_mainCard + StringTable.GetString(1212679530) + errorText +
                        StringTable.GetString(1212681217) + errorCode + StringTable.GetString(1212679303);

                    System.Diagnostics.Trace.TraceInformation(msg);
                }
            }
        }
        catch (COMException ex)
        {
            // COM errors from the engine are traced with whatever warning was read, then rethrown
            // unchanged so ProcessTasks still counts the item as failed.
            string errorMessage = m_mainCard + StringTable.GetString(1212679515) + warning +
                StringTable.GetString(1212681217) + ex.ToString();
            System.Diagnostics.Trace.TraceInformation(errorMessage);
            throw;
        }
    }

    /// <summary>
    /// Collects changes and accesses from the filtered event data and
    /// saves them as a changes file in the temporary folder.
    /// </summary>
    /// <param name="filterFilePath"></param>
    /// <param name="saveFilePath"></param>
    /// <param name="tempDirPath"></param>
    private void TransformEventFileToChanges(string filterFilePath, string saveFilePath, string tempDirPath, CTaskInfo taskInfo)
    {
        // Totals are reset before the two reports below, both of which are set to accumulate
        // totals.
        FileSystemReport.ResetTotals();
        string savePath = saveFilePath;
        string filterPath = filterFilePath;
        string serverName = m_mainCard;
        // Both reports read the same filtered file and write to the same save path. Only
        // accessReport is switched to the Access compare type.
        FileSystemReport changesReport = new FileSystemReport(filterPath, savePath, taskInfo);
        FileSystemReport accessReport = new FileSystemReport(filterPath, savePath, taskInfo);
        changesReport.SetServerName(serverName);
        accessReport.SetServerName(serverName);
        changesReport.SetAccumulateTotals(true);
        accessReport.SetAccumulateTotals(true);
        accessReport.compareType = ReportCompareType.Access;
        accessReport.isFullScan = true;
        changesReport.isFullScan = true;
        try
        {
            // Accesses are collected first. Their set is then handed to the changes report before
            // CollectChanges and copied back afterwards, so both reports end up holding the same
            // access set.
            accessReport.CollectAccesses();
            changesReport.accessSet = accessReport.accessSet;
            changesReport.CollectChanges();
            accessReport.accessSet = changesReport.accessSet;

            // Descriptions are resolved and tallied on the change result before it is copied into
            // the list below.
            ChangeComparer comparer = new ChangeComparer(taskInfo);
            comparer.ResolveSecurityDescriptions(changesReport.ChangeResult());
            comparer.TallyChanges(changesReport.ChangeResult());

            string saveFolder = tempDirPath;
            string changesFileName = Path.GetFileName(savePath);
            List<FSChangeElem> changeList = new List<FSChangeElem>();
            List<FSAccessElem> accessList = new List<FSAccessElem>();
            // A null or empty change result leaves changeList empty, so an FSObjects is still
            // saved.
            if (changesReport.ChangeResult() != null && changesReport.ChangeResult().changes != null &&
                changesReport.ChangeResult().changes.Count != 0)
            {
                // ToArray with typeof(FSChangeElem) requires every element of the ArrayList to be
                // an FSChangeElem; any other type makes the cast throw.
                FSChangeElem[] changeArray = (FSChangeElem[])changesReport.ChangeResult().changes.ToArray(typeof(FSChangeElem));
                changeList = new List<FSChangeElem>(changeArray);
            }
            if (accessReport.accessSet != null && accessReport.accessSet.changes != null &&
                accessReport.accessSet.changes.Count != 0)
            {
                // The same rule applies here: every element of the access set must be an
                // FSAccessElem.
                FSAccessElem[] accessArray = (FSAccessElem[])accessReport.accessSet.changes.ToArray(typeof(FSAccessElem));
                accessList = new List<FSAccessElem>(accessArray);
            }
            FSObjects objects = new FSObjects(changeList, accessList);
            // Saves the combined changes and accesses in the temporary folder under the save
            // target's file name, which is where SaveToDB reads them back.
            ChangesManager csm = new ChangesManager(saveFolder, eSessionProvider.FileSystem);
            csm.SaveChanges<FSObjects>(objects, changesFileName);
            System.GC.Collect();
        }
        catch (Exception ex)
        {
            System.Diagnostics.Trace.TraceInformation(StringTable.GetString(1212679472));
            System.Diagnostics.Trace.TraceInformation(ex.ToString());
            throw;
        }
        finally
        {
            // Dumps are released in the finally block, so they are released on both success and
            // failure.
            accessReport.ReleaseDumps();
            changesReport.ReleaseDumps();
        }
    }

    /// <summary>
    /// saveFileName is the temporary changes file written by TransformEventFileToChanges, and
    /// destinationFolder is the data folder. Each change and each access is merged into the
    /// existing changes file whose timestamp is the first one later than the record. If no such
    /// file exists, a new file stamped with the current UTC time is created. The current target
    /// file is held in filteredChanges, and its contents are held in curObjs and curAccs.
    /// </summary>
    private void SaveToDB(string saveFileName, string destinationFolder)
    {
        string[] checkTempWmchanges = Directory.GetFiles(destinationFolder, StringTable.GetString(1212679455));

        #region some Type conversions
        // This manager works on the temporary folder and is used for the one read at the start.
        // csm_target below works on the destination folder.
        ChangesManager csm = new ChangesManager(Directory.GetParent(saveFileName).FullName, eSessionProvider.FileSystem);

        // The timestamps of the changes files already in the destination. They are read again
        // after each new file is written, so later records can find that file.
        List<DateTime> sAvDates = csm.GetAvailableChanges(destinationFolder, StringTable.GetString(1212678191));

        ChangesManager csm_target = new ChangesManager(destinationFolder, eSessionProvider.FileSystem);

        #endregion

        #region Iterate trough each Object in transform result
        FSObjects filteredChanges = null;
        DateTime prevTime = DateTime.MinValue;
        // The extra suffix is stripped so the name matches what ReadChanges expects for the file
        // saved by the transform step.
        FSObjects curr = csm.ReadChanges<FSObjects>(new System.IO.FileInfo(saveFileName).Name.Replace(StringTable.GetString(1212679076), string.Empty));

        // Because the comparer works on serialized content, two records with identical content
        // share one key. Assigning an equal record overwrites the earlier one instead of adding a
        // duplicate.
        Dictionary<object, object> curObjs = new Dictionary<object, object>(new SerializedObjectComparer());
        Dictionary<object, object> curAccs = new Dictionary<object, object>(new SerializedObjectComparer());

        List<FSChangeElem> changes = curr.fso_changes;
        foreach (FSChangeElem curChange in changes)
        {
            #region below, changes of the government
            // how it works:
            // change has datetime and this datetime is measured in GMT
            // according to server date time change can occur either
            // in last nw7 session, or before, or even after currently
            // executed session timestamp

            DateTime nwChangeDt = getNWChangeDtOf2007(curChange.when, sAvDates);
            // MinValue means no existing file has a timestamp later than this change, so a new
            // file is started for it.
            if (nwChangeDt == DateTime.MinValue) // time is not earlier than the last timestamp
            {
                // Writes the buffered changes of the current target file before a new target
                // replaces it.
                if (filteredChanges != null)
                {
                    filteredChanges.fso_changes = ConstructChangesFromHT<FSChangeElem>(curObjs);
                    csm_target.SaveChanges(filteredChanges,
                        csm_target.ConstructChangesFileName(prevTime, StringTable.GetString(1212678191)));
                    System.GC.Collect();

                    System.Diagnostics.Trace.TraceInformation(StringTable.GetString(1212679439) + prevTime);
                }

                filteredChanges = new FSObjects(new List<FSChangeElem>(),
                    new List<FSAccessElem>());
                // The current UTC time is truncated to whole seconds. For example, 10:15:42.731
                // becomes 10:15:42.000.
                prevTime = DateTime.UtcNow;
                DateTime truncated = prevTime.Date;
                truncated = truncated.AddHours((double)prevTime.Hour);
                truncated = truncated.AddMinutes((double)prevTime.Minute);
                prevTime = truncated.AddSeconds((double)prevTime.Second);
                // Setting nwChangeDt to prevTime makes the check below fail, so the new, empty
                // file is not read back.
                nwChangeDt = prevTime;
                // Loading the empty object clears both buffers. The file is saved at once and the
                // timestamp list is refreshed, so later changes see this file as a target.
                GenerateChainAndSave(filteredChanges, curObjs, curAccs);
                csm_target.SaveChanges(filteredChanges, csm_target.ConstructChangesFileName(prevTime, StringTable.GetString(1212678191)));
                System.GC.Collect();

                sAvDates = csm.GetAvailableChanges(destinationFolder, StringTable.GetString(1212678191));

                System.Diagnostics.Trace.TraceInformation(StringTable.GetString(1212679676) + prevTime + StringTable.GetString(1212679636) + nwChangeDt);
            }
            // The change belongs to a different file than the current one. The current buffers are
            // flushed, the target file is read, and its contents are loaded into the buffers so
            // the new records merge with the records already in that file.
            if (nwChangeDt != prevTime)
            {
                if (filteredChanges != null)
                {
                    filteredChanges.fso_changes = ConstructChangesFromHT<FSChangeElem>(curObjs);
                    csm_target.SaveChanges(filteredChanges, csm_target.ConstructChangesFileName(prevTime, StringTable.GetString(1212678191)));
                    System.GC.Collect();

                    System.Diagnostics.Trace.TraceInformation(StringTable.GetString(1212679439) + prevTime);
                }

                filteredChanges = csm_target.ReadChanges<FSObjects>(csm_target.ConstructChangesFileName(nwChangeDt, StringTable.GetString(1212678191)));
                prevTime = nwChangeDt;

                GenerateChainAndSave(filteredChanges, curObjs, curAccs);
                System.Diagnostics.Trace.TraceInformation(prevTime + StringTable.GetString(1212679616) + filteredChanges.fso_changes +
                    StringTable.GetString(1212679612) + filteredChanges.fso_access);
            }
            // in either case, process current
            curObjs[curChange] = curChange;
            // When the buffers hold more than 100000 entries in total, the current target is split
            // in two by time. Both fragments are saved, and state is reset so the next record
            // reloads its target.
            if (curObjs.Count + curAccs.Count > 100000)
            {
                Dictionary<DateTime, FSObjects> newFrgs = new Dictionary<DateTime, FSObjects>();

                filteredChanges.fso_changes = ConstructChangesFromHT<FSChangeElem>(curObjs);
                // getSpecialTime gives the previous timestamp, which is the lower bound, and
                // getNWChangeDtOf2007 gives the target, which is the upper bound. With no previous
                // timestamp, the split code uses 24 hours before the target.
                DivideFSObjectAccordingToKeySetInHashtable(filteredChanges, getSpecialTime(curChange.when, sAvDates),
                    getNWChangeDtOf2007(curChange.when, sAvDates), newFrgs);
                foreach (DateTime dt in newFrgs.Keys)
                {
                    System.Diagnostics.Trace.TraceInformation(prevTime + StringTable.GetString(1212679569) + dt);
                    // One fragment is keyed by the target timestamp and replaces that file. The
                    // other fragment is written under a new split timestamp.
                    csm_target.SaveChanges(newFrgs[dt], csm_target.ConstructChangesFileName(dt, StringTable.GetString(1212678191)));
                }

                // Refreshes the list so the new split timestamp is available to later records.
                sAvDates = csm.GetAvailableChanges(destinationFolder, StringTable.GetString(1212678191));

                // With filteredChanges null and prevTime at MinValue, the next record goes through
                // the branch at 334. That branch skips the flush, reads the target and clears the
                // buffers through GenerateChainAndSave.
                filteredChanges = null;
                prevTime = DateTime.MinValue;
            }
            #endregion
        }

        // Writes the last change group. Only the change list is rebuilt; the access list keeps
        // what was read from the file.
        if (filteredChanges != null)
        {
            filteredChanges.fso_changes = ConstructChangesFromHT<FSChangeElem>(curObjs);
            csm_target.SaveChanges(filteredChanges, csm_target.ConstructChangesFileName(prevTime, StringTable.GetString(1212678191)));
            System.GC.Collect();

            System.Diagnostics.Trace.TraceInformation(prevTime + StringTable.GetString(1212679562) + filteredChanges.fso_changes +
                StringTable.GetString(1212679612) + filteredChanges.fso_access);
        }

        // below the same processing for the access records

        List<FSAccessElem> accesses = curr.fso_access;
        // Accesses go through the same grouping as changes. They continue from the
        // filteredChanges, prevTime and buffers left by the change loop, so an access whose target
        // is the same file is added without reloading it.
        foreach (FSAccessElem curObject in accesses)
        {
            // Each access is placed by its earliest access time. The list must not be empty,
            // because its first entry is indexed after sorting.
            List<DateTime> objDates = curObject.GetWhenAccessedList();
            objDates.Sort();
            DateTime nwChangeDt = getNWChangeDtOf2007(objDates[0], sAvDates);
            if (nwChangeDt == DateTime.MinValue)
            {
                if (filteredChanges != null)
                {
                    // change all to FSObject collections and access
                    filteredChanges.fso_access = ConstructChangesFromHT<FSAccessElem>(curAccs);
                    csm_target.SaveChanges(filteredChanges, csm_target.ConstructChangesFileName(prevTime, StringTable.GetString(1212678191)));
                    System.GC.Collect();

                    System.Diagnostics.Trace.TraceInformation(StringTable.GetString(1212679439) + prevTime);
                }
                filteredChanges = new FSObjects(new List<FSChangeElem>(),
                    new List<FSAccessElem>());
                prevTime = DateTime.UtcNow;
                DateTime truncated = prevTime.Date;
                truncated = truncated.AddHours((double)prevTime.Hour);
                truncated = truncated.AddMinutes((double)prevTime.Minute);
                prevTime = truncated.AddSeconds((double)prevTime.Second);
                nwChangeDt = prevTime;
                GenerateChainAndSave(filteredChanges, curObjs, curAccs);
                csm_target.SaveChanges(filteredChanges, csm_target.ConstructChangesFileName(prevTime, StringTable.GetString(1212678191)));
                System.GC.Collect();

                sAvDates = csm.GetAvailableChanges(destinationFolder, StringTable.GetString(1212678191));

                System.Diagnostics.Trace.TraceInformation(StringTable.GetString(1212679676) + prevTime + StringTable.GetString(1212679636) + nwChangeDt);
            }
            // This mirrors the change loop, but a flush rebuilds only the access list of the
            // current file.
            if (nwChangeDt != prevTime)
            {
                // change all to FSObject collections and access
                if (filteredChanges != null)
                {
                    filteredChanges.fso_access = ConstructChangesFromHT<FSAccessElem>(curAccs);
                    csm_target.SaveChanges(filteredChanges, csm_target.ConstructChangesFileName(prevTime, StringTable.GetString(1212678191)));
                    System.GC.Collect();

                    System.Diagnostics.Trace.TraceInformation(StringTable.GetString(1212679439) + prevTime);
                }

                filteredChanges = csm_target.ReadChanges<FSObjects>(csm_target.ConstructChangesFileName(nwChangeDt, StringTable.GetString(1212678191)));

                prevTime = nwChangeDt;
                GenerateChainAndSave(filteredChanges, curObjs, curAccs);
                System.Diagnostics.Trace.TraceInformation(prevTime + StringTable.GetString(1212679616) + filteredChanges.fso_changes +
                    StringTable.GetString(1212679612) + filteredChanges.fso_access);
            }
            // in either case, process current
            curAccs[curObject] = curObject;
            // The same 100000-entry limit applies, counted over both buffers together.
            if (curObjs.Count + curAccs.Count > 100000)
            {
                Dictionary<DateTime, FSObjects> newFrgs = new Dictionary<DateTime, FSObjects>();

                filteredChanges.fso_access = ConstructChangesFromHT<FSAccessElem>(curAccs);
                DivideFSObjectAccordingToKeySetInHashtable(filteredChanges, getSpecialTime(objDates[0], sAvDates),
                    getNWChangeDtOf2007(objDates[0], sAvDates), newFrgs);
                foreach (DateTime dt in newFrgs.Keys)
                {
                    System.Diagnostics.Trace.TraceInformation(prevTime + StringTable.GetString(1212679569) + dt);
                    csm_target.SaveChanges(newFrgs[dt], csm_target.ConstructChangesFileName(dt, StringTable.GetString(1212678191)));
                    System.GC.Collect();
                }

                sAvDates = csm.GetAvailableChanges(destinationFolder, StringTable.GetString(1212678191));

                filteredChanges = null;
                prevTime = DateTime.MinValue;
            }
        }

        // Writes the last access group into its target file.
        if (filteredChanges != null)
        {
            filteredChanges.fso_access = ConstructChangesFromHT<FSAccessElem>(curAccs);
            csm_target.SaveChanges(filteredChanges, csm_target.ConstructChangesFileName(prevTime, StringTable.GetString(1212678191)));
            System.GC.Collect();

            System.Diagnostics.Trace.TraceInformation(prevTime + StringTable.GetString(1212679791) + filteredChanges.fso_changes +
                StringTable.GetString(1212679612) + filteredChanges.fso_access);
        }
        #endregion
    }

    /// <summary>
    /// Replaces the contents of the buffers with the changes and
    /// accesses of the given object.
    /// </summary>
    /// <param name="source"></param>
    /// <param name="addedObjs"></param>
    /// <param name="addedAccs"></param>
    private void GenerateChainAndSave(FSObjects source,
        Dictionary<object, object> addedObjs,
        Dictionary<object, object> addedAccs)
    {
        // Both buffers are cleared and refilled from source. If source contains two elements with
        // identical serialized content, Add throws on the second one.
        Dictionary<object, object> objs = addedObjs;
        Dictionary<object, object> accs = addedAccs;
        addedObjs.Clear();
        FillObjsFromBufferObject<FSChangeElem>(source.fso_changes, objs);
        addedAccs.Clear();
        FillObjsFromBufferObject<FSAccessElem>(source.fso_access, accs);
    }

    /// <summary>
    /// Obtains NWChangeDt
    /// </summary>
    /// <param name="dateOfInterest"></param>
    /// <param name="available"></param>
    /// <returns></returns>
    private DateTime getNWChangeDtOf2007(DateTime dateOfInterest, List<DateTime> available)
    {
        // Sorts the caller's list in place and returns the first timestamp strictly later than
        // dateOfInterest. For example, with 1, 5 and 9 March: 6 March gives 9 March, 28 February
        // gives 1 March, and 9 March itself gives MinValue.
        available.Sort();
        for (int i = 0; i < available.Count; i++)
        {
            if (dateOfInterest < available[i])
                return available[i];
        }
        return DateTime.MinValue;
    }

    /// <summary>
    /// Obtains previous NWChangeDt (when related to real time - next NWChangeDt)
    /// </summary>
    /// <param name="dateOfInterest"></param>
    /// <param name="available"></param>
    /// <returns></returns>
    private DateTime getSpecialTime(DateTime dateOfInterest, List<DateTime> available)
    {
        // Returns the timestamp just before the one getNWChangeDtOf2007 would return. With 1, 5
        // and 9 March: 6 March gives 5 March. Both 28 February (the first entry is already later)
        // and 10 March (no later entry) give MinValue.
        available.Sort();
        for (int i = 0; i < available.Count; i++)
        {
            if (dateOfInterest < available[i])
                if (i > 0) return available[i - 1];
                else break;
        }
        return DateTime.MinValue;
    }

    /// <summary>
    /// Fills buffer object with specific object known from generic param
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="changes"></param>
    /// <param name="objs"></param>
    private void FillObjsFromBufferObject<T>(List<T> changes, Dictionary<object, object> objs)
    {
        // Add rather than the indexer is used here, so content-equal duplicates throw instead of
        // being merged.
        foreach (T i in changes) objs.Add(i, i);
    }

    /// <summary>
    /// Constructs List containing specific(known from generic param) object from buffer containing
    /// these objects
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="hash"></param>
    /// <returns></returns>
    private List<T> ConstructChangesFromHT<T>(Dictionary<object, object> hash)
    {
        // Every key must be of type T, or the cast throws.
        List<T> construct = new List<T>();
        foreach (object item in hash.Keys)
        {
            construct.Add((T)item);
        }
        return construct;
    }

    /// <summary>
    /// similar algorithm to the one in agents - divides objects for
    /// a certain change object into two parts: for objects earlier than
    /// the split time and for objects of the current session
    /// </summary>
    /// <param name="fsobj"></param>
    /// <param name="currY"></param>
    /// <param name="y"></param>
    /// <param name="frgs"></param>
    private void DivideFSObjectAccordingToKeySetInHashtable(FSObjects fsobj,
        DateTime currY, DateTime y, Dictionary<DateTime, FSObjects> frgs)
    {
        // currY is the earlier bound and y the later one. The changes and accesses are split into
        // a fragment keyed by a computed split time and a fragment keyed by y.
        if (fsobj == null || frgs == null)
        {
            throw new ArgumentNullException();
        }
        // With no earlier file, the lower bound defaults to 24 hours before y.
        if (currY == DateTime.MinValue)
        {
            currY = y.AddHours(-24);
        }
        List<FSChangeElem> changes = fsobj.fso_changes;
        List<FSAccessElem> accesses = fsobj.fso_access;
        frgs.Clear();

        // With nothing to divide, frgs stays empty and the caller saves nothing.
        if (changes.Count + accesses.Count == 0) return;

        // Both lists are sorted in place, which changes the order in fsobj. This makes the middle
        // element the median by time.
        changes.Sort(new ChangeTimeComparer2());
        accesses.Sort(new AccessElemComparer());
        long durCh = -1; // time of the middle change
        if (changes.Count > 0)
        {
            durCh = changes[changes.Count / 2].when.Ticks;
        }
        long durAcc = -1;
        ArrayList accesskeys = new ArrayList();
        if (accesses.Count > 0)
        {
            // For the median access, its time keys are sorted and the earliest one is taken.
            accesskeys = new ArrayList(accesses[accesses.Count / 2].hWhenChanged.Keys);
            accesskeys.Sort();
            if (accesskeys.Count > 0)
            {
                durAcc = ((DateTime)accesskeys[0]).Ticks;
            }
        }
        long duration = -1;
        if (durCh == -1 && durAcc != -1) // have acc
        {
            duration = durAcc;
        }
        else if (durCh != -1 && durAcc == -1) // have ch
        {
            duration = durCh;
        }
        else if (durCh != -1 && durAcc != -1) // have all
        {
            // A weighted mean of the two medians, weighted by count. For example, 3 changes with a
            // median of 1000 ticks and 1 access with 2000 ticks give 1000·0.75 + 2000·0.25 = 1250.
            duration = (long)(durCh *
                ((double)changes.Count / (double)(changes.Count + accesses.Count)) +
                durAcc * ((double)accesses.Count / (double)(changes.Count + accesses.Count)));
        }
        DateTime splitTime;
        // A candidate outside the range from currY to y is replaced by the midpoint. With the
        // 24-hour default, that midpoint is 12 hours before y.
        if (duration < currY.Ticks || duration > y.Ticks)
        {
            splitTime = new DateTime(currY.Ticks + ((y.Ticks - currY.Ticks) / 2), DateTimeKind.Utc); // to the safety side of things...
        }
        else
        {
            splitTime = new DateTime(duration);
        }
        // The two keys must differ: if splitTime equals y, the second Add throws
        // ArgumentException.
        frgs.Add(splitTime, new FSObjects(
            new List<FSChangeElem>(), new List<FSAccessElem>()));
        frgs.Add(y, new FSObjects(new List<FSChangeElem>(), new List<FSAccessElem>()));
        foreach (FSChangeElem ch in changes)
        {
            // The comparison is strict, so a change exactly at splitTime goes to the y fragment.
            if (ch.when < splitTime)
            {
                frgs[splitTime].fso_changes.Add(ch);
            }
            else
            {
                frgs[y].fso_changes.Add(ch);
            }
        }
        foreach (FSAccessElem acc in accesses)
        {
            accesskeys.Clear();
            accesskeys.AddRange(acc.hWhenChanged.Keys);
            accesskeys.Sort();
            // Each access is placed by its earliest key, so every access needs at least one key.
            DateTime durAccN = (DateTime)accesskeys[0];
            if (durAccN < splitTime)
            {
                frgs[splitTime].fso_access.Add(acc);
            }
            else
            {
                frgs[y].fso_access.Add(acc);
            }
        }
    }

    /// <summary>
    /// Compares two objects by their serialized contents
    /// </summary>
    private sealed class SerializedObjectComparer : IEqualityComparer<object>
    {
        #region IEqualityComparer<object> Members

        /// <summary>
        /// Two objects are equal only when their BinaryFormatter serializations are byte-for-byte
        /// identical. Both objects must therefore be serializable.
        /// </summary>
        public bool Equals(object x, object y)
        {
            // The cheaper hash comparison runs first; a mismatch rules out equality.
            if (GetHashCode(x) != GetHashCode(y)) return false;

            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream stream1 = new MemoryStream();
            MemoryStream stream2 = new MemoryStream();
            bf.Serialize(stream1, x);
            bf.Serialize(stream2, y);
            if (stream1.Length != stream2.Length)
            {
                return false;
            }
            stream1.Seek(0, SeekOrigin.Begin);
            stream2.Seek(0, SeekOrigin.Begin);
            try
            {
                try
                {
                    // Both streams have the same length, so they reach -1 together; that means
                    // every byte matched.
                    while (true)
                    {
                        int s1Read = stream1.ReadByte();
                        int s2Read = stream2.ReadByte();
                        if (s1Read != s2Read) return false;
                        if (s1Read == -1) return true;
                    }
                }
                catch { }
            }
            finally
            {
                stream1.Dispose();
                stream2.Dispose();
            }
            return false;
        }

        public int GetHashCode(object obj)
        {
            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            bf.Serialize(stream, obj);
            // The SHA1 digest of the serialized bytes is 20 bytes long. The loop XORs its five
            // 4-byte words into one 32-bit hash.
            byte[] rawObj = new SHA1CryptoServiceProvider().ComputeHash(stream.ToArray());
            stream.Dispose();

            uint hash = 0;
            for (int i = 0; i <= rawObj.Length - 4; i += 4)
            {
                hash ^= BitConverter.ToUInt32(rawObj, i);
            }
            return (int)hash;
        }

        #endregion
    }

    #endregion
}
