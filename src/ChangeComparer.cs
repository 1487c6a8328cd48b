/*
 * Compares two snapshot files of file-system objects row by row and records the differences as
 * FSChangeElem entries in one FSChanges collection, then offers passes that filter, rename,
 * resolve and count those entries. CompareWithAccesses or CompareFiles reads both files in step.
 * Rows with equal keys go to ObjectPathInfo.BuildChanges, rows left on one side become Added or
 * Removed, and after a key mismatch a look-ahead with stream seeks realigns the two readers. Every
 * row read also copies its object type onto matching entries in PreviousAccesses and onto share
 * changes already collected. The filter and rename passes reload the settings files beside the
 * executable each time they run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FSCRLib;
using NetWrixLib;
using NetWrixLib.DataBase.FS;
using RepositoryLib;

/// <summary>
/// State is per instance: the change collection being filled, the root entries and the settings
/// tables. CompareFiles appends to m_FSChanges and never clears it, so a new comparison needs a
/// fresh instance or a fresh collection passed to CompareWithAccesses.
/// </summary>
public sealed class ChangeComparer
{
    #region Property

    private Hashtable m_hProperties; // Property friendly names
    private Hashtable m_hExceptProperties; // Excluded object types
    private Hashtable m_hExceptPaths; // Excluded object paths
    /// <summary>
    /// Static, so every instance shares it; CompareFiles replaces both caches with empty tables at
    /// the start of each run.
    /// </summary>
    public static Hashtable LeftEntryCache;
    public static Hashtable RightEntryCache;
    /// <summary>
    /// Set by CompareWithAccesses; while it is not null, UpdateObjectTypes writes the object type
    /// of each scanned row into its entries that have the same path.
    /// </summary>
    public FSAccesses PreviousAccesses;
    /// <summary>
    /// When null, CompareFiles neither reports progress nor checks for cancellation.
    /// </summary>
    public NetWrixLib.ProgressBarF ProgressBar;
    /// <summary>
    /// Task settings that decide whether the domain map is built and whether only root entries are
    /// collected.
    /// </summary>
    private CTaskInfo m_taskInfo;
    /// <summary>
    /// Flag-to-text map that UserAccountControlConvert builds on its first call and reuses
    /// afterwards.
    /// </summary>
    private Hashtable m_hacStatus;
    /// <summary>
    /// Flags of the userAccountControl attribute.
    /// </summary>
    private enum AdsUserFlags : int
    {
        /// <summary>
        /// Each member is one distinct bit, and every bit from 1 up to 1073741824 has a member, so
        /// a value can be split flag by flag with a bitwise AND; the sign bit has none.
        /// </summary>
        ADS_UF_SCRIPT = 1,
        ADS_UF_ACCOUNTDISABLE = 2,
        ADS_X4 = 4,
        ADS_UF_HOMEDIR_REQUIRED = 8,
        ADS_UF_LOCKOUT = 16,
        ADS_UF_PASSWD_NOTREQD = 32,
        ADS_UF_PASSWD_CANT_CHANGE = 64,
        ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED = 128,
        ADS_UF_TEMP_DUPLICATE_ACCOUNT = 256,
        ADS_UF_NORMAL_ACCOUNT = 512,
        ADS_X400 = 1024,
        ADS_UF_INTERDOMAIN_TRUST_ACCOUNT = 2048,
        ADS_UF_WORKSTATION_TRUST_ACCOUNT = 4096,
        ADS_UF_SERVER_TRUST_ACCOUNT = 8192,
        ADS_X4000 = 16384,
        ADS_X8000 = 32768,
        ADS_UF_DONT_EXPIRE_PASSWD = 65536,
        ADS_UF_MNS_LOGON_ACCOUNT = 131072,
        ADS_UF_SMARTCARD_REQUIRED = 262144,
        ADS_UF_TRUSTED_FOR_DELEGATION = 524288,
        ADS_UF_NOT_DELEGATED = 1048576,
        ADS_UF_USE_DES_KEY_ONLY = 2097152,
        ADS_UF_DONT_REQUIRE_PREAUTH = 4194304,
        ADS_UF_PASSWORD_EXPIRED = 8388608,
        ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION = 16777216,
        ADS_X2000000 = 33554432,
        ADS_X4000000 = 67108864,
        ADS_X8000000 = 134217728,
        ADS_X10000000 = 268435456,
        ADS_X20000000 = 536870912,
        ADS_X40000000 = 1073741824,
    }
    #endregion

    #region Property

    /// <summary>
    /// Receives every change found. CompareWithAccesses replaces it with the caller's collection,
    /// and CompareFiles returns it.
    /// </summary>
    private FSChanges m_FSChanges = new FSChanges();
    /// <summary>
    /// Filled only in events-only mode, with rows of the new file that do not lie below an entry
    /// already stored.
    /// </summary>
    public List<ObjectPathInfo> RootEntries = new List<ObjectPathInfo>();

    /// <summary>
    /// Read from the string table once, when the instance is created; TestCancel throws it when the
    /// user cancels.
    /// </summary>
    private string _sCancelMessage = StringTable.Get(1212693919);

    #endregion

    #region Functions

    /// <summary>
    /// Only stores the task; PreviousAccesses and ProgressBar stay null until the caller sets them.
    /// </summary>
    public ChangeComparer(CTaskInfo taskInfo)
    {
        this.m_taskInfo = taskInfo;
        // The flag is static, so this reset applies to ObjectPathInfo as a whole, not only to this
        // comparer.
        ObjectPathInfo.isLoaded = false;
    }

    /// <summary>
    /// Builds the map handed to BuildChanges. Event log names are looked up in the folder that
    /// holds outputPath, using names parsed from both snapshot file names, and ChangeStore turns
    /// them into a domain table.
    /// </summary>
    private Hashtable GetDomainMap(string oldFile, string newFile, string outputPath)
    {
        ChangeStore store = new ChangeStore(this.m_taskInfo);

        string folder = System.IO.Directory.GetParent(outputPath).ToString();
        List<string> logNames = RepositoryLib.Repository.GetEventLogNames(folder, RepositoryLib.Repository.ParseFileName(oldFile), RepositoryLib.Repository.ParseFileName(newFile));

        Hashtable domains = store.GetDomainDNS(logNames);

        return domains;
    }

    #region Main Functions

    /// <summary>
    /// Makes the caller's accesses and change collection the targets, so the object types and the
    /// changes found end up in objects the caller already holds. The returned collection is the
    /// same object as changes.
    /// </summary>
    public FSChanges CompareWithAccesses(string oldFile, string newFile, string outputPath, FSAccesses accesses, FSChanges changes)
    {
        PreviousAccesses = accesses;
        m_FSChanges = changes;

        FSChanges result = CompareFiles(oldFile, newFile, outputPath);

        return result;
    }

    /// <summary>
    /// Walks both files in step. Equal keys are diffed in detail; a key mismatch starts a
    /// look-ahead that reads on in both files until some row on one side matches a row on the
    /// other. The rows passed over are reported, and both readers are moved back to the matching
    /// pair.
    /// </summary>
    public FSChanges CompareFiles(string oldFile, string newFile, string outputPath)
    {
        // Stays empty unless the full version needs dumps; an empty map also turns on the skipping
        // of descendants below.
        Hashtable domains = new Hashtable();
        if (AppStartup.FullVersion && m_taskInfo.NeedCollectDumps())
        {
            domains = GetDomainMap(oldFile, newFile, outputPath);
        }
        // Both caches are new for every run, even when the file names are empty and nothing is
        // read.
        LeftEntryCache = new Hashtable();
        RightEntryCache = new Hashtable();

        // If either file name is missing, nothing is read and the collection is returned as it
        // was.
        if ((!string.IsNullOrEmpty(oldFile)) && (!string.IsNullOrEmpty(newFile)))
        {
            #region Work With CSV

            // The encoding is detected for each file on its own, since the two snapshots need not
            // share one.
            System.IO.StreamReader oldReader = new System.IO.StreamReader(oldFile, NetWrixLib.AD_Utils.DetectEncoding(oldFile));
            System.IO.StreamReader newReader = new System.IO.StreamReader(newFile, NetWrixLib.AD_Utils.DetectEncoding(newFile));

            // Byte offset of the next row, starting past the byte order mark: 2 bytes for UTF-16,
            // 3 for UTF-8, 0 otherwise. Seek uses these offsets to realign the readers, so they
            // have to stay in step with what ReadLine consumed.
            long oldPos = 0;
            if (oldReader.CurrentEncoding == System.Text.Encoding.Unicode)
            {
                oldPos = 2;
            }
            else if (oldReader.CurrentEncoding == System.Text.Encoding.UTF8)
            {
                oldPos = 3;
            }

            long newPos = 0;
            if (newReader.CurrentEncoding == System.Text.Encoding.Unicode)
            {
                newPos = 2;
            }
            else if (newReader.CurrentEncoding == System.Text.Encoding.UTF8)
            {
                newPos = 3;
            }

            System.Text.UTF8Encoding utf8 = new System.Text.UTF8Encoding();

            // With max 100000 the step is 1000, so the bar is redrawn once per 1000 rows. progress
            // wraps to zero at max, while rowCount keeps the real total for the message.
            int progress = 0;
            int progressStep = 1;
            int rowCount = 0;
            if (ProgressBar != null)
            {
                // Writes both file names to the trace before the bar starts.
                System.Diagnostics.Trace.TraceInformation(StringTable.Get(1212696593) + System.IO.Path.GetFileName(oldFile) + StringTable.Get(1212696578) + System.IO.Path.GetFileName(newFile));

                ProgressBar.current = 0;
                ProgressBar.min = 0;
                ProgressBar.max = 100000;
                if (ProgressBar.max < 1) ProgressBar.max = 1;
                progress = ProgressBar.current;
                progressStep = ProgressBar.max / 100;
                if (progressStep < 1) progressStep = 1;
            }

            int memCounter = 0;
            // Key prefix of the last object reported as added or removed; later one-sided rows
            // whose key starts with it are not reported on their own.
            string skipPrefix = string.Empty;
            while (true)
            {
                // Cancel work?
                if (ProgressBar != null)
                {
                    // Checked for every row, so a cancel takes effect within one row; TestCancel
                    // closes both readers before it throws.
                    this.TestCancel(oldReader, newReader);

                    if (progress >= ProgressBar.max) progress = 0;

                    progress++;
                    rowCount++;
                    // The non-short-circuit | gives the same result as || here, since both sides
                    // are plain comparisons.
                    if (progress % progressStep == 0 | progress == ProgressBar.max)
                    {
                        ProgressBar.ShowProgress(progress, string.Format(LocalizedText.GetText134(), rowCount.ToString()));
                        System.Threading.Thread.Sleep(1);
                    }
                }

                // Row starts are saved before reading, so a look-ahead can seek back to this exact
                // row.
                long rowStartOld = oldPos;
                long rowStartNew = newPos;
                string oldLine = oldReader.ReadLine();
                string newLine = newReader.ReadLine();
                // Runs for every row read from either file, including rows that a look-ahead later
                // reads again, so the same row can update the types more than once.
                this.UpdateObjectTypes(oldLine);
                this.UpdateObjectTypes(newLine);

                // The comparison ends only when both files are exhausted; a file that ends first
                // is handled by the one-sided branch.
                if (oldLine == null && newLine == null)
                    break;

                // In events-only mode no changes are produced; only rows of the new file feed
                // RootEntries, and the old file is read only so that the loop ends when both files
                // are done.
                if (m_taskInfo.NeedProcessEventsOnly())
                {
                    this.CollectRootEntry(newLine);
                    continue;
                }

                #region check all or only added or only removed

                // Once one file ends, ReadLine keeps returning null for it. Every later row of the
                // other file comes here and is reported as Added or Removed, with no offset
                // tracking or seeking.
                ObjectPathInfo single = null;
                FSChangeElem singleChange = new FSChangeElem();
                if (oldLine == null)
                {
                    single = new ObjectPathInfo(newLine);
                    // Add fs obj
                    singleChange.ctChangeType = NetWrixLib.DataBase.ChangeType.Added;
                }
                if (newLine == null)
                {
                    single = new ObjectPathInfo(oldLine);
                    // Remove fs obj
                    singleChange.ctChangeType = NetWrixLib.DataBase.ChangeType.Removed;
                }

                if (single != null)
                {
                    single.Parse();

                    singleChange.DateCreated = single.objectOwner;

                    // Skip objects below an already reported one
                    if (string.IsNullOrEmpty(skipPrefix) || !single.objectGuid.StartsWith(skipPrefix))
                    {
                        singleChange.WhenChanged = single.GetWhenChanged();
                        singleChange.SecurityDescriptor = single.GetSecurityDescriptor();
                        singleChange.strObjectPath = single.objectPath;
                        singleChange.strObjectType = single.objectType;
                        singleChange.strObjectPath_Local = single.localObjectPath;
                        singleChange.strObjectGuid = single.objectGuid;
                        m_FSChanges.changes.Add(singleChange);

                        // Descendant skipping is on unless this is the full version with a
                        // non-empty domain map; in that case every one-sided row is reported.
                        if (!(AppStartup.FullVersion && !IsEmpty(domains)))
                        {
                            skipPrefix = single.objectGuid + StringTable.Get(1212688901);
                        }
                    }

                    this.IncMemCounter(ref memCounter);
                }
                else
                {
                #endregion
                    // Offsets require each line to end with CR LF. UTF-16 adds (chars + 2) × 2, so
                    // a 10-character line adds 24 bytes; UTF-8 adds the byte count plus 2, so a
                    // 3-byte line adds 5.
                    if (oldReader.CurrentEncoding == System.Text.Encoding.Unicode)
                    {
                        oldPos = oldPos + ((oldLine.Length + 2) * 2);
                    }
                    else if (oldReader.CurrentEncoding == System.Text.Encoding.UTF8)
                    {
                        oldPos = oldPos + utf8.GetByteCount(oldLine) + 2;
                    }
                    else
                    {
                        oldPos = oldPos + oldReader.CurrentEncoding.GetByteCount(oldLine) + 2;
                    }

                    if (newReader.CurrentEncoding == System.Text.Encoding.Unicode)
                    {
                        newPos = newPos + ((newLine.Length + 2) * 2);
                    }
                    else if (newReader.CurrentEncoding == System.Text.Encoding.UTF8)
                    {
                        newPos = newPos + utf8.GetByteCount(newLine) + 2;
                    }
                    else
                    {
                        newPos = newPos + newReader.CurrentEncoding.GetByteCount(newLine) + 2;
                    }

                    // Try get changes
                    ObjectPathInfo oldObject = new ObjectPathInfo(oldLine);
                    ObjectPathInfo newObject = new ObjectPathInfo(newLine);

                    // Keys differ, so the look-ahead runs. With old rows A, B, C and new rows A,
                    // C: the mismatch is B against C; the old side reads C, which equals the new
                    // starting key, so B is reported Removed and the readers return to C and C.
                    if (!oldObject.objectGuid.Equals(newObject.objectGuid, StringComparison.OrdinalIgnoreCase))
                    {
                        #region compare difference

                        // Look-ahead rows, keyed by object key with their byte offsets. Whatever
                        // is left in newEntries is reported Added, and whatever is left in
                        // oldEntries Removed.
                        Hashtable oldEntries = new Hashtable();
                        Hashtable newEntries = new Hashtable();

                        // Initial objects
                        StreamPosition oldStart = new StreamPosition(oldObject.fullPath, rowStartOld, true);
                        // The mismatched rows are the first candidates. Each is tagged with its
                        // side (true for the old file) so the output step reads it back through
                        // the right reader.
                        StreamPosition newStart = new StreamPosition(newObject.fullPath, rowStartNew, false);
                        // Keep initial point
                        oldEntries.Add(oldStart.Key, oldStart);
                        newEntries.Add(newStart.Key, newStart);

                        // Where each reader restarts after the look-ahead. A value of -1 on both
                        // means both files ended, and the outer loop stops after the output step.
                        long resumeOld = 0;
                        long resumeNew = 0;
                        // These prefixes start empty for every look-ahead and are separate from
                        // the outer skipPrefix.
                        string newSkipPrefix = string.Empty;
                        string oldSkipPrefix = string.Empty;
                        while (true)
                        {
                            // Cancel work?
                            if (ProgressBar != null)
                            {
                                this.TestCancel(oldReader, newReader);

                                if (progress >= ProgressBar.max) progress = 0;

                                progress++;
                                rowCount++;
                                if (progress % progressStep == 0 | progress == ProgressBar.max)
                                {
                                    ProgressBar.ShowProgress(progress, string.Format(LocalizedText.GetText134(), rowCount.ToString()));
                                }
                            }

                            // Offsets of the rows about to be read, so a match can seek back to
                            // them.
                            long lineStartOld = oldPos;
                            long lineStartNew = newPos;

                            // Read Row - New
                            oldLine = oldReader.ReadLine();
                            newLine = newReader.ReadLine();
                            this.UpdateObjectTypes(oldLine);
                            this.UpdateObjectTypes(newLine);

                            // Both files ended without realigning: every collected row is
                            // reported, and the -1 values end the main loop.
                            if (oldLine == null && newLine == null)
                            {
                                resumeOld = -1;
                                resumeNew = -1;
                                break;
                            }

                            StreamPosition oldEntry = null;
                            if (oldLine != null)
                            {
                                // UTF-8 needs no separate branch here;
                                // CurrentEncoding.GetByteCount gives the same count as the
                                // UTF8Encoding used above.
                                if (oldReader.CurrentEncoding == System.Text.Encoding.Unicode)
                                {
                                    oldPos = oldPos + ((oldLine.Length + 2) * 2);
                                }
                                else
                                {
                                    oldPos = oldPos + oldReader.CurrentEncoding.GetByteCount(oldLine) + 2;
                                }
                                // The whole line goes into StreamPosition; its Key is what the
                                // match checks below compare.
                                oldEntry = new StreamPosition(oldLine, lineStartOld, true);
                            }

                            StreamPosition newEntry = null;
                            if (newLine != null)
                            {
                                if (newReader.CurrentEncoding == System.Text.Encoding.Unicode)
                                {
                                    newPos = newPos + ((newLine.Length + 2) * 2);
                                }
                                else
                                {
                                    newPos = newPos + newReader.CurrentEncoding.GetByteCount(newLine) + 2;
                                }
                                newEntry = new StreamPosition(newLine, lineStartNew, false);
                            }

                            // Old = New
                            if (oldEntry != null && oldEntry.Key.Equals(newObject.objectGuid, StringComparison.OrdinalIgnoreCase))
                            {
                                // The old side has reached the new file's starting object. The new
                                // reader goes back to its starting row, so no new row is added.
                                // The old rows collected so far are removed, and the old reader
                                // goes back to the matching row for the next outer pass.
                                newEntries.Clear();
                                newReader.BaseStream.Seek(rowStartNew, System.IO.SeekOrigin.Begin);
                                // Needed after every Seek: StreamReader buffers ahead, and without
                                // the discard the next ReadLine would return text from the
                                // previous position.
                                newReader.DiscardBufferedData();
                                newPos = rowStartNew;

                                oldReader.BaseStream.Seek(lineStartOld, System.IO.SeekOrigin.Begin);
                                oldReader.DiscardBufferedData();
                                oldPos = lineStartOld;
                                resumeOld = lineStartOld;
                                resumeNew = rowStartNew;
                                break;
                            }

                            // New = Old
                            if (newEntry != null && newEntry.Key.Equals(oldObject.objectGuid, StringComparison.OrdinalIgnoreCase))
                            {
                                // Mirror case: the new side has reached the old starting object.
                                // The new rows collected so far are added, and the old reader goes
                                // back to its starting row.
                                oldEntries.Clear();
                                oldReader.BaseStream.Seek(rowStartOld, System.IO.SeekOrigin.Begin);
                                oldReader.DiscardBufferedData();
                                oldPos = rowStartOld;

                                newReader.BaseStream.Seek(lineStartNew, System.IO.SeekOrigin.Begin);
                                newReader.DiscardBufferedData();
                                newPos = lineStartNew;
                                resumeOld = rowStartOld;
                                resumeNew = lineStartNew;
                                break;
                            }

                            // New = ??? Old = ???
                            if (oldEntry != null && newEntry != null)
                            {
                                // Both sides reached the same key on the same step. Everything
                                // collected on both sides is reported, and both readers restart at
                                // the pair.
                                if (oldEntry.Key.Equals(newEntry.Key, StringComparison.OrdinalIgnoreCase))
                                {
                                    oldReader.BaseStream.Seek(lineStartOld, System.IO.SeekOrigin.Begin);
                                    oldReader.DiscardBufferedData();
                                    oldPos = lineStartOld;

                                    newReader.BaseStream.Seek(lineStartNew, System.IO.SeekOrigin.Begin);
                                    newReader.DiscardBufferedData();
                                    newPos = lineStartNew;

                                    resumeOld = lineStartOld;
                                    resumeNew = lineStartNew;
                                    break; // stop searching
                                }
                            }

                            // New = ???
                            if (oldEntry != null && newEntries.ContainsKey(oldEntry.Key))
                            {
                                // The old row matches a new row seen earlier in this look-ahead.
                                // The new reader goes back to that row, and RemoveObjects drops it
                                // and every later new row from the candidates, because they will
                                // be compared again.
                                oldReader.BaseStream.Seek(lineStartOld, System.IO.SeekOrigin.Begin);
                                oldReader.DiscardBufferedData();
                                oldPos = lineStartOld;

                                StreamPosition match = (StreamPosition)newEntries[oldEntry.Key];
                                newReader.BaseStream.Seek(match.Position, System.IO.SeekOrigin.Begin);
                                newReader.DiscardBufferedData();
                                newPos = match.Position;

                                resumeOld = lineStartOld;
                                resumeNew = match.Position;
                                newEntries = this.RemoveObjects(newEntries, oldEntry.Key);
                                break;
                            }

                            // Old = ???
                            if (newEntry != null && oldEntries.ContainsKey(newEntry.Key))
                            {
                                // Mirror case: the new row matches an earlier old candidate. The
                                // old reader goes back to it, and it and every later old candidate
                                // are dropped from the report.
                                StreamPosition match = (StreamPosition)oldEntries[newEntry.Key];
                                oldReader.BaseStream.Seek(match.Position, System.IO.SeekOrigin.Begin);
                                oldReader.DiscardBufferedData();
                                oldPos = match.Position;

                                newReader.BaseStream.Seek(lineStartNew, System.IO.SeekOrigin.Begin);
                                newReader.DiscardBufferedData();
                                newPos = lineStartNew;

                                resumeOld = match.Position;
                                resumeNew = lineStartNew;
                                oldEntries = this.RemoveObjects(oldEntries, newEntry.Key);
                                break;
                            }

                            // OLD ADDED
                            if (oldEntry != null)
                            {
                                // A row becomes a candidate only when it is not below the last
                                // candidate on this side, under the same rule as skipPrefix. A key
                                // seen twice on one side would make Add throw.
                                if (string.IsNullOrEmpty(oldSkipPrefix) || !oldEntry.Key.StartsWith(oldSkipPrefix))
                                {
                                    oldEntries.Add(oldEntry.Key, oldEntry);

                                    if (!(AppStartup.FullVersion && !IsEmpty(domains)))
                                    {
                                        oldSkipPrefix = oldEntry.Key + StringTable.Get(1212688901);
                                    }
                                }
                            }

                            // NEW ADDED
                            if (newEntry != null)
                            {
                                if (string.IsNullOrEmpty(newSkipPrefix) || !newEntry.Key.StartsWith(newSkipPrefix))
                                {
                                    newEntries.Add(newEntry.Key, newEntry);

                                    if (!(AppStartup.FullVersion && !IsEmpty(domains)))
                                    {
                                        newSkipPrefix = newEntry.Key + StringTable.Get(1212688901);
                                    }
                                }
                            }

                            this.IncMemCounter(ref memCounter);
                        }

                        // Output NEW - ADDED
                        foreach (System.Collections.DictionaryEntry entry in newEntries)
                        {
                            // Candidates are kept as offsets only; each row is read again from its
                            // stored offset through the reader of its own side, then parsed into a
                            // change.
                            StreamPosition position = (StreamPosition)entry.Value;
                            string line = null;

                            if (position.IsLeft)
                            {
                                oldReader.BaseStream.Seek(position.Position, System.IO.SeekOrigin.Begin);
                                oldReader.DiscardBufferedData();
                                line = oldReader.ReadLine();
                            }
                            else
                            {
                                newReader.BaseStream.Seek(position.Position, System.IO.SeekOrigin.Begin);
                                newReader.DiscardBufferedData();
                                line = newReader.ReadLine();
                            }

                            ObjectPathInfo info = new ObjectPathInfo(line);

                            FSChangeElem change = new FSChangeElem();
                            info.Parse();

                            // Rows left only on the new side are objects that exist only in the
                            // new snapshot.
                            change.ctChangeType = NetWrixLib.DataBase.ChangeType.Added;
                            change.strObjectPath = info.objectPath;
                            change.strObjectType = info.objectType;
                            change.strObjectPath_Local = info.localObjectPath;
                            change.WhenChanged = info.GetWhenChanged();
                            change.SecurityDescriptor = info.GetSecurityDescriptor();
                            change.strObjectGuid = info.objectGuid;
                            change.DateCreated = info.objectOwner;
                            m_FSChanges.changes.Add(change);

                            this.IncMemCounter(ref memCounter);
                        }

                        // Output OLD - REMOVED
                        foreach (System.Collections.DictionaryEntry entry in oldEntries)
                        {
                            StreamPosition position = (StreamPosition)entry.Value;
                            string line = null;

                            if (position.IsLeft)
                            {
                                oldReader.BaseStream.Seek(position.Position, System.IO.SeekOrigin.Begin);
                                oldReader.DiscardBufferedData();
                                line = oldReader.ReadLine();
                            }
                            else
                            {
                                newReader.BaseStream.Seek(position.Position, System.IO.SeekOrigin.Begin);
                                newReader.DiscardBufferedData();
                                line = newReader.ReadLine();
                            }

                            ObjectPathInfo info = new ObjectPathInfo(line);

                            FSChangeElem change = new FSChangeElem();
                            info.Parse();

                            // Rows left only on the old side are objects missing from the new
                            // snapshot.
                            change.ctChangeType = NetWrixLib.DataBase.ChangeType.Removed;
                            change.strObjectPath = info.objectPath;
                            change.strObjectType = info.objectType;
                            change.strObjectPath_Local = info.localObjectPath;
                            change.WhenChanged = info.GetWhenChanged();
                            change.SecurityDescriptor = info.GetSecurityDescriptor();
                            change.strObjectGuid = info.objectGuid;
                            change.DateCreated = info.objectOwner;
                            m_FSChanges.changes.Add(change);

                            this.IncMemCounter(ref memCounter);
                        }

                        // Return objects
                        if (resumeOld >= 0)
                        {
                            // Output moved both readers around, so they are placed back where the
                            // matching rows start; oldPos and newPos were already set to these
                            // offsets when the match was found.
                            oldReader.BaseStream.Seek(resumeOld, System.IO.SeekOrigin.Begin);
                            oldReader.DiscardBufferedData();

                            newReader.BaseStream.Seek(resumeNew, System.IO.SeekOrigin.Begin);
                            newReader.DiscardBufferedData();
                        }
                        else
                        {
                            break;
                        }

                        // The tables are cleared and memory collected after every look-ahead,
                        // since candidate sets can grow large.
                        newEntries.Clear();
                        oldEntries.Clear();
                        System.GC.Collect();

                        #endregion
                    }
                    else
                    {
                        // get differences
                        oldObject.Parse();
                        // Equal keys: both rows are parsed, and BuildChanges adds any property
                        // differences to the shared collection, using the domain map.
                        newObject.Parse();

                        oldObject.BuildChanges(newObject, m_FSChanges, domains);

                    } // end

                    this.IncMemCounter(ref memCounter);

                } // if 1

            } // while 1;

            // Readers are closed here on normal completion; on cancel TestCancel has closed them
            // already.
            oldReader.Close();
            newReader.Close();
            System.GC.Collect();

            return m_FSChanges;

            #endregion

        } // if 0

        return m_FSChanges;
    }

    /// <summary>
    /// Remembers an object as a root entry unless it lies below an already known one.
    /// </summary>
    /// <param name="line">CSV row of the object.</param>
    private void CollectRootEntry(string line)
    {
        ObjectPathInfo info;
        bool isRoot;
        try
        {
            // Any failure while parsing, including a malformed row, is swallowed, and the row is
            // simply not stored.
            if (string.IsNullOrEmpty(line)) return;

            info = new ObjectPathInfo(line);
            info.Parse();

            isRoot = true;
            // The row's path and each stored path get the same suffix, so a match requires the
            // row's path to equal a stored path or to continue past it and its suffix, ignoring
            // case. Only entries stored earlier can absorb a later row; a later, higher entry does
            // not remove entries already stored below it.
            for (int i = 0; i < RootEntries.Count; i++)
            {
                string path = info.objectPath + StringTable.Get(1212688901);
                if (path.StartsWith(RootEntries[i].objectPath + StringTable.Get(1212688901), StringComparison.OrdinalIgnoreCase))
                {
                    isRoot = false;
                    break;
                }
            }

            if (isRoot)
            {
                RootEntries.Add(info);
            }
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Keeps only entries that were read before the given one.
    /// </summary>
    private Hashtable RemoveObjects(Hashtable entries, string key)
    {
        // Returns a new table holding only the entries whose offset is below that of key, so key's
        // own entry and every entry read after it are dropped. With offsets 100, 140 and 180 and
        // key at 140, only 100 stays. key must be present; both callers check ContainsKey first.
        Hashtable result = new Hashtable();
        long limit = ((StreamPosition)entries[key]).Position;
        foreach (System.Collections.DictionaryEntry entry in entries)
        {
            long position = ((StreamPosition)entry.Value).Position;
            if (position < limit)
            {
                result.Add(entry.Key, entry.Value);
            }
        }

        return result;
    }

    private static bool IsEmpty(Hashtable table)
    {
        // A null table counts as empty, so a missing domain map behaves like an empty one.
        return table == null || table.Count == 0;
    }

    /// <summary>
    /// Passes the object type of a CSV row to matching accesses and share changes.
    /// </summary>
    /// <param name="line">CSV row of the object.</param>
    private void UpdateObjectTypes(string line)
    {
        // Null marks the end of a file, and an empty line carries no object, so both are ignored.
        if (string.IsNullOrEmpty(line)) return;

        ObjectPathInfo info = new ObjectPathInfo(line);
        info.Parse();

        if (PreviousAccesses != null)
        {
            for (int i = 0; i < PreviousAccesses.changes.Count; ++i)
            {
                FSAccessElem access = (FSAccessElem)PreviousAccesses.changes[i];
                // Paths are compared ignoring case, after RemoveTrailingSlash on both sides.
                if (string.Equals(FSCRLib.Funcs.RemoveTrailingSlash(access.strObjectPath), FSCRLib.Funcs.RemoveTrailingSlash(info.objectPath), StringComparison.OrdinalIgnoreCase))
                {
                    access.strObjectType = info.objectType;
                }
            }
        }

        // Scans the shared collection, which includes changes passed in by CompareWithAccesses and
        // changes found so far.
        foreach (FSChangeElem change in m_FSChanges.changes)
        {
            // Only share events take the type, and a share whose object is a volume is also turned
            // into a modification.
            if (change.ctEventType == NetWrixLib.DataBase.FS.EventType.Share)
            {
                if (string.Equals(FSCRLib.Funcs.RemoveTrailingSlash(change.strObjectPath), FSCRLib.Funcs.RemoveTrailingSlash(info.objectPath), StringComparison.OrdinalIgnoreCase))
                {
                    change.strObjectType = info.objectType;
                    if (info.objectType == DetailsType.Volume.ToString())
                    {
                        change.ctChangeType = NetWrixLib.DataBase.ChangeType.Modified;
                    }
                }
            }
        }
    }

    private void IncMemCounter(ref int counter)
    {
        // The counter runs from 1 to 101 and then resets, so a collection is forced on every 101st
        // call.
        counter++;
        if (counter > 100)
        {
            counter = 0;
            System.GC.Collect();
        }
    }

    private void TestCancel(System.IO.StreamReader oldReader, System.IO.StreamReader newReader)
    {
        if (ProgressBar != null)
        {
            // The readers are closed before the throw, because the exception leaves CompareFiles
            // without reaching its own Close calls.
            if (ProgressBar.doCancel)
            {
                oldReader.Close();
                newReader.Close();
                throw new ApplicationException(_sCancelMessage);
            }
        }
    }

    /// <summary>
    /// Reads the exclusion and friendly name settings files next to the executable.
    /// </summary>
    private void GetChangesFromADS()
    {
        #region Excluded object types

        System.IO.StreamReader _b = null;

        // Every call rebuilds all three tables. A missing file leaves its table empty, which means
        // nothing is excluded or renamed.
        m_hExceptProperties = new Hashtable();
        string _c = System.Windows.Forms.Application.ExecutablePath;
        // Cutting at the last directory separator leaves the executable's folder, and the settings
        // file name from the string table is appended to it.
        _c = _c.Remove(_c.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
        _c += StringTable.Get(1212696590);
        string s;
        if (System.IO.File.Exists(_c))
        {
            _b = new System.IO.StreamReader(_c, System.Text.Encoding.Default);
            do
            {
                s = _b.ReadLine();
                // Empty lines and lines starting with the comment marker are skipped; a repeated
                // entry just sets the same key again.
                if (!(string.IsNullOrEmpty(s) || s.StartsWith(StringTable.Get(1212693298))))
                {
                    m_hExceptProperties[s.Trim()] = 1;
                }
            }
            while (!_b.EndOfStream);
            _b.Close();
        }
        #endregion

        #region Property friendly names

        m_hProperties = new Hashtable();
        _c = System.Windows.Forms.Application.ExecutablePath;
        _c = _c.Remove(_c.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
        _c += StringTable.Get(1212696807);
        if (System.IO.File.Exists(_c))
        {
            _b = new System.IO.StreamReader(_c, System.Text.Encoding.Default);
            do
            {
                s = _b.ReadLine();
                // Lines without the separator are skipped. The key is the trimmed text before its
                // first occurrence, and the value is the trimmed text from one character after it;
                // a later line with the same key replaces an earlier one.
                if (!(string.IsNullOrEmpty(s) || s.StartsWith(StringTable.Get(1212693298)) || s.IndexOf(StringTable.Get(1212707836)) < 0))
                {
                    m_hProperties[s.Substring(0, s.IndexOf(StringTable.Get(1212707836))).Trim()] = s.Substring(s.IndexOf(StringTable.Get(1212707836)) + 1).Trim();
                }
            }
            while (!_b.EndOfStream);
            _b.Close();
        }
        #endregion

        #region Excluded object paths

        m_hExceptPaths = new Hashtable();
        _c = System.Windows.Forms.Application.ExecutablePath;
        _c = _c.Remove(_c.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
        _c += StringTable.Get(1212696794);
        if (System.IO.File.Exists(_c))
        {
            _b = new System.IO.StreamReader(_c, System.Text.Encoding.Default);
            do
            {
                s = _b.ReadLine();
                if (!(string.IsNullOrEmpty(s) || s.StartsWith(StringTable.Get(1212693298))))
                {
                    // Entries are patterns; IsExcludedObject matches them against object paths
                    // with wildcards.
                    m_hExceptPaths[s.Trim()] = 1;
                }
            }
            while (!_b.EndOfStream);
            _b.Close();
        }
        #endregion
    }

    /// <summary>
    /// Checks an object type against the excluded types (wildcards allowed).
    /// </summary>
    /// <param name="sProperty">Object type to check.</param>
    /// <returns>False if the type matches an exclusion, true otherwise.</returns>
    private bool IsExcludedChange(string sProperty)
    {
        // Returns true when no pattern matches, so callers keep a change on true and drop it on
        // false; an empty table returns true.
        bool bRet = true;
        foreach (System.Collections.DictionaryEntry item in m_hExceptProperties)
        {
            if (NetWrixLib.AD_Utils.IsInWildcards(sProperty, item.Key.ToString())) { bRet = false; break; }
        }

        return bRet;
    }

    /// <summary>
    /// Checks an object path against the excluded paths (wildcards allowed).
    /// </summary>
    /// <param name="sPath">Object path to check.</param>
    /// <returns>False if the path matches an exclusion, true otherwise.</returns>
    private bool IsExcludedObject(string sPath)
    {
        // Same contract as IsExcludedChange: true keeps the object, and an empty table keeps
        // everything.
        bool bRet = true;
        foreach (System.Collections.DictionaryEntry item in m_hExceptPaths)
        {
            if (NetWrixLib.AD_Utils.IsInWildcards(sPath, item.Key.ToString())) { bRet = false; break; }
        }

        return bRet;
    }

    private string GetPropertyFriendlyName(string propertyName)
    {
        // If several patterns match, the first one met in Hashtable order wins, and that order is
        // not defined; null means no friendly name.
        string friendlyName = null;
        foreach (System.Collections.DictionaryEntry item in m_hProperties)
        {
            if (NetWrixLib.AD_Utils.IsInWildcards(propertyName, item.Key.ToString()))
            {
                friendlyName = item.Value.ToString();
                break;
            }
        }

        return friendlyName;
    }

    /// <summary>
    /// Convert userAccountControl value to text line.
    /// </summary>
    /// <param name="e">Change details.</param>
    private void UserAccountControlConvert(FSChangeDetails e)
    {
        string _h = null;
        string _c = null;
        int _f;
        // Filled on the first call only; later calls reuse the same texts.
        if (m_hacStatus == null)
        {
            m_hacStatus = new Hashtable();
            m_hacStatus[AdsUserFlags.ADS_UF_SCRIPT] = StringTable.Get(1212696754);
            m_hacStatus[AdsUserFlags.ADS_UF_ACCOUNTDISABLE] = StringTable.Get(1212696760);
            m_hacStatus[AdsUserFlags.ADS_X4] = StringTable.Get(1212696726);
            m_hacStatus[AdsUserFlags.ADS_UF_HOMEDIR_REQUIRED] = StringTable.Get(1212696732);
            m_hacStatus[AdsUserFlags.ADS_UF_LOCKOUT] = StringTable.Get(1212696935);
            m_hacStatus[AdsUserFlags.ADS_UF_PASSWD_NOTREQD] = StringTable.Get(1212696899);
            m_hacStatus[AdsUserFlags.ADS_UF_PASSWD_CANT_CHANGE] = StringTable.Get(1212696893);
            m_hacStatus[AdsUserFlags.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED] = StringTable.Get(1212696835);
            m_hacStatus[AdsUserFlags.ADS_UF_TEMP_DUPLICATE_ACCOUNT] = StringTable.Get(1212697042);
            m_hacStatus[AdsUserFlags.ADS_UF_NORMAL_ACCOUNT] = StringTable.Get(1212697054);
            m_hacStatus[AdsUserFlags.ADS_X400] = StringTable.Get(1212697034);
            m_hacStatus[AdsUserFlags.ADS_UF_INTERDOMAIN_TRUST_ACCOUNT] = StringTable.Get(1212697014);
            m_hacStatus[AdsUserFlags.ADS_UF_WORKSTATION_TRUST_ACCOUNT] = StringTable.Get(1212696994);
            m_hacStatus[AdsUserFlags.ADS_UF_SERVER_TRUST_ACCOUNT] = StringTable.Get(1212697005);
            m_hacStatus[AdsUserFlags.ADS_X4000] = StringTable.Get(1212696984);
            m_hacStatus[AdsUserFlags.ADS_X8000] = StringTable.Get(1212696971);
            m_hacStatus[AdsUserFlags.ADS_UF_DONT_EXPIRE_PASSWD] = StringTable.Get(1212697206);
            m_hacStatus[AdsUserFlags.ADS_UF_MNS_LOGON_ACCOUNT] = StringTable.Get(1212697169);
            m_hacStatus[AdsUserFlags.ADS_UF_SMARTCARD_REQUIRED] = StringTable.Get(1212697155);
            m_hacStatus[AdsUserFlags.ADS_UF_TRUSTED_FOR_DELEGATION] = StringTable.Get(1212697104);
            m_hacStatus[AdsUserFlags.ADS_UF_NOT_DELEGATED] = StringTable.Get(1212697336);
            m_hacStatus[AdsUserFlags.ADS_UF_USE_DES_KEY_ONLY] = StringTable.Get(1212697293);
            m_hacStatus[AdsUserFlags.ADS_UF_DONT_REQUIRE_PREAUTH] = StringTable.Get(1212697245);
            m_hacStatus[AdsUserFlags.ADS_UF_PASSWORD_EXPIRED] = StringTable.Get(1212697453);
            m_hacStatus[AdsUserFlags.ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION] = StringTable.Get(1212697393);
            m_hacStatus[AdsUserFlags.ADS_X2000000] = StringTable.Get(1212697377);
            m_hacStatus[AdsUserFlags.ADS_X4000000] = StringTable.Get(1212697361);
            m_hacStatus[AdsUserFlags.ADS_X8000000] = StringTable.Get(1212697345);
            m_hacStatus[AdsUserFlags.ADS_X10000000] = StringTable.Get(1212697585);
            m_hacStatus[AdsUserFlags.ADS_X20000000] = StringTable.Get(1212697568);
            m_hacStatus[AdsUserFlags.ADS_X40000000] = StringTable.Get(1212697559);
        }
        try
        {
            // Empty values are replaced by a string-table text before the numeric conversion. A
            // value that is not an integer makes Convert.ToInt32 throw; the error is only traced,
            // and the fields keep any replacement already made.
            if (string.IsNullOrEmpty(e.strOldVal))
                e.strOldVal = StringTable.Get(1212687687);
            if (string.IsNullOrEmpty(e.strNewVal))
                e.strNewVal = StringTable.Get(1212687687);
            _h = string.Empty;
            _c = string.Empty;
            foreach (System.Collections.DictionaryEntry item in m_hacStatus)
            {
                _f = Convert.ToInt32(item.Key);
                // & binds tighter than ^, so this is (old & f) ^ (new & f), which is nonzero only
                // when the bit differs. With old 512 and new 514, bit 2 is set only in new, so its
                // text goes to the new list; 512 is set in both and is skipped.
                if ((Convert.ToInt32(e.strOldVal) & _f ^ Convert.ToInt32(e.strNewVal) & _f) != 0)
                {
                    // A bit set in the old value and now cleared belongs to the old list; a bit
                    // newly set belongs to the new list.
                    if ((Convert.ToInt32(e.strOldVal) & _f) != 0)
                    {
                        // Texts are joined with the string-table separator, in Hashtable
                        // enumeration order rather than bit order.
                        _h += (string.IsNullOrEmpty(_h) ? string.Empty : StringTable.Get(1212687424)) + m_hacStatus[item.Key];
                    }
                    else
                    {
                        _c += (string.IsNullOrEmpty(_c) ? string.Empty : StringTable.Get(1212687424)) + m_hacStatus[item.Key];
                    }
                }
            }
            // The old value now lists only cleared flags and the new value only set flags;
            // unchanged flags appear in neither, and bMulti marks the values as lists.
            e.strOldVal = _h;
            e.strNewVal = _c;
            e.bMulti = true;
        }
        catch (Exception err)
        {
            System.Diagnostics.Trace.TraceInformation(LocalizedText.GetText087() + err.Message);
        }
    }

    #endregion

    /// <summary>
    /// Removes changes of excluded object types and paths.
    /// </summary>
    /// <param name="fsChanges"></param>
    public void FilterExcludedChanges(FSChanges fsChanges)
    {
        // A null or empty collection is left alone, and the settings files are not read.
        if (fsChanges == null || fsChanges.changes == null || fsChanges.changes.Count == 0) return;

        GetChangesFromADS();

        #region Remove unneeded objects and properties

        // Walking backwards keeps RemoveAt from shifting entries that have not been visited yet.
        for (int i = fsChanges.changes.Count - 1; i > -1; --i)
        {
            FSChangeElem e = (FSChangeElem)fsChanges.changes[i];

            bool _bCorrectObject = IsExcludedChange(e.strObjectType);
            if (!_bCorrectObject) fsChanges.changes.RemoveAt(i);
            else
            {
                // The type is checked first; an empty path cannot match a path exclusion, so the
                // change is kept.
                _bCorrectObject = string.IsNullOrEmpty(e.strObjectPath) || IsExcludedObject(e.strObjectPath);
                if (!_bCorrectObject) fsChanges.changes.RemoveAt(i);
            }
        }

        #endregion
    }

    /// <summary>
    /// Removes accesses of excluded object types and paths.
    /// </summary>
    /// <param name="fsAccesses"></param>
    public void FilterExcludedAccesses(FSAccesses fsAccesses)
    {
        if (fsAccesses == null || fsAccesses.changes == null || fsAccesses.changes.Count == 0) return;

        GetChangesFromADS();

        for (int i = fsAccesses.changes.Count - 1; i >= 0; --i)
        {
            try
            {
                FSAccessElem a = (FSAccessElem)fsAccesses.changes[i];

                // An empty type or path passes its check, and an exception on one entry is
                // swallowed, leaving that entry in place.
                if (!(string.IsNullOrEmpty(a.strObjectType) || IsExcludedChange(a.strObjectType)))
                {
                    fsAccesses.changes.RemoveAt(i);
                    continue;
                }

                if (!(string.IsNullOrEmpty(a.strObjectPath) || IsExcludedObject(a.strObjectPath)))
                {
                    fsAccesses.changes.RemoveAt(i);
                    continue;
                }
            }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// Rewrites security-related details of every change in place; with the full version each old
    /// and new value pair is passed to ADChangeSecure, and otherwise the new value is replaced by a
    /// fixed notice.
    /// </summary>
    public void ResolveSecurityDescriptions(FSChanges fsChanges)
    {
        ADChangeSecure _ab = new ADChangeSecure();
        _ab.BShowDomainsInResolvedNames = true;
        // A fresh CTaskInfo whose strDomainName is passed to the call below.
        CTaskInfo _z = new CTaskInfo();

        foreach (FSChangeElem e in fsChanges.changes)
        {
            // Details are copied into a new list, so some can be left out without changing
            // arrDetails while it is being enumerated.
            ArrayList _bb = new ArrayList();
            foreach (FSChangeDetails _ae in e.arrDetails)
            {
                // Matches when the lowercased property name contains the string-table text.
                if (_ae.strPropName.ToLower().IndexOf(StringTable.Get(1212684901)) > -1)
                {
                    _ae.bMulti = true;

                    if (AppStartup.FullVersion)
                    {
                        // Old and new values are passed both as input and by ref, so the call
                        // overwrites them in the detail.
                        _ab.ReturnSecurityChangesObject(fsChanges.strServerName,
                                        _z.strDomainName,
                                        _ae.strOldVal,
                                        _ae.strNewVal,
                                        ref _ae.strOldVal,
                                        ref _ae.strNewVal,
                                        NetWrixLib.ChangeSecurityFor.FSObject);
                        // If both values come back empty, the detail is left out of the new list.
                        if (string.IsNullOrEmpty(_ae.strOldVal) && string.IsNullOrEmpty(_ae.strNewVal))
                            continue;
                    }
                    else
                    {
                        // Outside the full version the values are replaced by a fixed text built
                        // from two localized strings, and the old value is cleared.
                        _ae.strNewVal = MessageTexts.GetLocalText() + LocalizedText.GetText048().ToLower();
                        _ae.strOldVal = string.Empty;
                    }
                }

                _bb.Add(_ae);
            }

            e.arrDetails = _bb;
        }
    }

    /// <summary>
    /// Counts added, removed and modified objects and drops modified objects without details.
    /// </summary>
    /// <param name="fsChanges"></param>
    public void TallyChanges(FSChanges fsChanges)
    {
        // Only the changes that pass the rule below go into this list, which then replaces
        // fsChanges.changes.
        ArrayList kept = new ArrayList();

        foreach (FSChangeElem e in fsChanges.changes)
        {
            // A change is dropped only when it is a modification, has no details and is an audit
            // event; any other event type keeps even a modification with no details.
            bool keep = e.ctChangeType != NetWrixLib.DataBase.ChangeType.Modified
                || e.arrDetails.Count != 0
                || e.ctEventType != NetWrixLib.DataBase.FS.EventType.Audit;

            if (keep)
            {
                // Counts add to the values already in fsChanges, so a second call on the same
                // collection counts everything again.
                switch (e.ctChangeType)
                {
                    case NetWrixLib.DataBase.ChangeType.Modified:
                        fsChanges.modified++;
                        break;
                    case NetWrixLib.DataBase.ChangeType.Added:
                        fsChanges.added++;
                        break;
                    case NetWrixLib.DataBase.ChangeType.Removed:
                        fsChanges.removed++;
                        break;
                }

                // Details are copied into a new ArrayList, keeping their order.
                ArrayList details = new ArrayList();
                foreach (FSChangeDetails detail in e.arrDetails)
                {
                    details.Add(detail);
                }
                e.arrDetails = details;
                kept.Add(e);
            }
        }

        fsChanges.changes = kept;
    }

    /// <summary>
    /// Replaces property names by their friendly names.
    /// </summary>
    /// <param name="fsChanges"></param>
    public void TranslatePropertyNames(FSChanges fsChanges)
    {
        if (fsChanges == null || fsChanges.changes == null || fsChanges.changes.Count == 0) return;

        // The settings files are read again, so edits made since the last pass take effect.
        GetChangesFromADS();

        #region Rename

        foreach (FSChangeElem e in fsChanges.changes)
        {
            foreach (FSChangeDetails q in e.arrDetails)
            {
                try
                {
                    // The lookup key joins the object type, a string-table separator and the
                    // property name, so a pattern can target one property of one object type. With
                    // no match the name stays as it is, and a failure on one detail is skipped.
                    string _n = GetPropertyFriendlyName(e.strObjectType + StringTable.Get(1212693931) + q.strPropName);
                    q.strPropName = (_n == null) ? q.strPropName : _n;
                }
                catch (Exception) { }
            }
        }

        #endregion
    }

    #endregion
}
