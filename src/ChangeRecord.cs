/*
 * Turns one raw audit-event message into the fields of a change record, then checks whether that
 * record matches a given file-system change. The constructor chooses one of six parsers from the
 * server type and from markers found in the message. Each parser splits the message into key/value
 * entries and maps each key to a case number through a dictionary cached in LookupTables. It fills
 * fields from those entries and passes the access-mask entry to one of three mask parsers, which
 * set Action and the event flags. NeedsProcessing and MatchesShareChange read those fields
 * afterwards, and defining TRACE keeps the Trace.TraceError calls compiled in.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using NetWrixLib;
using NetWrixLib.DataBase.FS;
using FSCRLib;
using FSCRLib.ShareAnalysis;
using FSCRLib.VolumeManagement;

/// <summary>
/// Every field is public and written only by the constructor's parsers, so callers read the record
/// after construction; the parsers never reset a field, they only overwrite it when a matching
/// entry appears.
/// </summary>
internal sealed class ChangeRecord
{
    #region public fields
    /// <summary>
    /// The parsers split this field, not the constructor argument; both hold the same string.
    /// </summary>
    public string RawRecord;
    /// <summary>
    /// Stays -1 when the message has no size entry, so -1 means "not reported" rather than zero
    /// bytes.
    /// </summary>
    public long Size;
    /// <summary>
    /// Read as hexadecimal without a prefix: "1A" gives 26, while "0x1A" fails to parse and
    /// TryParse leaves 0.
    /// </summary>
    public int Flags;
    public string ObjectName;
    public string OwnerName;
    /// <summary>
    /// Keeps the time exactly as written in the message; ChangeTime holds the parsed form of the
    /// same value.
    /// </summary>
    public string ChangeTimeText;
    public DateTime ChangeTime;
    /// <summary>
    /// Starts as Unknown and is changed only by the three mask parsers; NeedsProcessing treats
    /// Unknown as "nothing to report".
    /// </summary>
    public NetWrixLib.DataBase.ChangeType Action;
    public bool IsFolderEvent;
    public bool IsFileEvent;
    /// <summary>
    /// Set by the mask parsers and never cleared, so one mask entry that sets it keeps it set even
    /// if a later entry sets Action back to Unknown.
    /// </summary>
    public bool NeedsRefresh;
    /// <summary>
    /// Set when a marker appears in the mask, and cleared again by the folder-create branch of
    /// every mask parser; ParseNetAppAccessMask also clears it in its removed branch.
    /// </summary>
    public bool IsRemoved;
    public NetWrixLib.DataBase.FS.EventType EventKind;
    public string Extra;
    /// <summary>
    /// Starts empty rather than null. The fallback keys fill it only while it is still empty,
    /// whereas the combined owner/server entry overwrites it whenever that entry splits into
    /// exactly two parts.
    /// </summary>
    public string ServerName = string.Empty;
    #endregion

    /// <summary>
    /// Sets every default first, so a message that is too short, or whose server type matches no
    /// case, still yields a record whose NeedsProcessing returns false.
    /// </summary>
    public ChangeRecord(string message, FSCRLib.ServerType serverType)
    {
        RawRecord = message;
        Action = NetWrixLib.DataBase.ChangeType.Unknown;
        IsRemoved = false;
        EventKind = NetWrixLib.DataBase.FS.EventType.Unknown;
        Size = -1L;
        IsFolderEvent = false;
        IsFileEvent = false;
        NeedsRefresh = false;

        // Messages shorter than seven characters keep the defaults and are not parsed at all.
        if (message.Length < 7)
            return;

        // Any server type without a case here leaves the record at its defaults.
        switch (serverType)
        {
            case FSCRLib.ServerType.Windows2003:
                {
                    // A Windows2003 message holding the first marker goes to F2003 or D2003,
                    // depending on a second marker. A message with the third marker goes to
                    // Registry2003. Any other message stays unparsed.
                    if (message.Contains(StringTable.Get(1212693374)))
                    {
                        if (RawRecord.Contains(StringTable.Get(1212693353)))
                            F2003();
                        else
                            D2003();
                    }
                    else if (message.Contains(StringTable.Get(1212693332)))
                    {
                        // Checked only when the first marker is absent, so a message holding both
                        // markers is parsed as F2003 or D2003, never as Registry2003.
                        Registry2003();
                    }
                }
                break;
            case FSCRLib.ServerType.NetBox:
                {
                    // Unlike the Windows2003 case, every NetBox message is parsed: the marker
                    // picks FNetApp, and DNetAppF takes everything else.
                    if (message.Contains(StringTable.Get(1212693318)))
                        FNetApp();
                    else
                        DNetAppF();
                }
                break;
            case FSCRLib.ServerType.EMC:
                // EMC messages need no marker test; EMC parses each one.
                EMC();
                break;
        }
    }

    /// <summary>
    /// Returns true when a mask parser assigned an Action or set NeedsRefresh. A mask that hits
    /// only the file branch sets IsFileEvent alone and so returns false. A mask that reaches the
    /// last branch with its two extra markers resets Action to Unknown but still returns true,
    /// because NeedsRefresh stays set.
    /// </summary>
    public bool NeedsProcessing()
    {
        return NeedsRefresh || Action != NetWrixLib.DataBase.ChangeType.Unknown;
    }

    #region private

    /// <summary>
    /// Splits the message into entries on every character of the entry separator string, then
    /// splits each entry on the pair separator. It looks the key up case-sensitively and handles
    /// the value by case number. Entries are processed in message order, and that order matters:
    /// the mask entry reads EventKind, so a status entry placed after it comes too late to affect
    /// Action.
    /// </summary>
    private void F2003()
    {
        string[] arrTemp = RawRecord.Split(StringTable.Get(1212693298).ToCharArray());
        foreach (string str1 in arrTemp)
        {
            // Adjacent separators produce empty entries, which are skipped here.
            if (str1.Length <= 0)
            {
                continue;
            }
            string[] tmpArray = str1.Split(StringTable.Get(1212693306).ToCharArray());
            // Only entries that split into exactly two parts are used, so a value that itself
            // contains a pair separator character is dropped whole.
            if (tmpArray.Length != 2)
            {
                continue;
            }

            // The table is built on the first usable entry of the first F2003 record and reused by
            // every later one. A message without any valid pair never triggers the build.
            if (LookupTables.KeyIndexFirst == null)
            {
                // Each key string must be distinct, since Dictionary.Add throws ArgumentException
                // on a duplicate and that would end construction.
                Dictionary<string, int> keys = new Dictionary<string, int>(11);
                keys.Add(StringTable.Get(1212693282), 0);
                keys.Add(StringTable.Get(1212693289), 1);
                keys.Add(StringTable.Get(1212693264), 2);
                keys.Add(StringTable.Get(1212693278), 3);
                keys.Add(StringTable.Get(1212693253), 4);
                keys.Add(StringTable.Get(1212693490), 5);
                keys.Add(StringTable.Get(1212693503), 6);
                keys.Add(StringTable.Get(1212693476), 7);
                keys.Add(StringTable.Get(1212693457), 8);
                keys.Add(StringTable.Get(1212693470), 9);
                keys.Add(StringTable.Get(1212693451), 10);
                LookupTables.KeyIndexFirst = keys;
            }

            int index;
            // Keys missing from the table are ignored; the default string comparer makes the match
            // ordinal and case-sensitive.
            if (!LookupTables.KeyIndexFirst.TryGetValue(tmpArray[0], out index))
            {
                continue;
            }

            switch (index)
            {
                case 0:
                    // Convert.ToInt64 throws on a non-numeric value, and nothing here catches it,
                    // so the exception leaves the constructor.
                    Size = Convert.ToInt64(tmpArray[1]);
                    break;
                case 1:
                    // Only an exact match with one of the two status strings sets EventKind; any
                    // other value leaves EventKind as it was.
                    if (tmpArray[1].CompareTo(StringTable.Get(1212693424)) == 0)
                    {
                        EventKind = NetWrixLib.DataBase.FS.EventType.Failure;
                    }
                    else if (tmpArray[1].CompareTo(StringTable.Get(1212693432)) == 0)
                    {
                        EventKind = NetWrixLib.DataBase.FS.EventType.Success;
                    }
                    break;
                case 2:
                    int.TryParse(tmpArray[1], NumberStyles.AllowHexSpecifier, null, out Flags);
                    break;
                case 3:
                    ChangeTimeText = tmpArray[1];
                    ChangeTime = Repository_Utils.ParseDateTime(ChangeTimeText);
                    break;
                case 4:
                    // An empty value, or one equal to the sentinel string ignoring case, is
                    // skipped, so OwnerName and ServerName can still come from the fallback keys.
                    if (string.IsNullOrEmpty(tmpArray[1]) || tmpArray[1].Equals(StringTable.Get(1212693415), StringComparison.OrdinalIgnoreCase))
                        break;
                    try
                    {
                        // Assigns both names only when the value splits into exactly two parts;
                        // one part or three parts leave both fields untouched.
                        string[] tmpP = tmpArray[1].Split(StringTable.Get(1212688901).ToCharArray());
                        if (tmpP.Length == 2)
                        {
                            OwnerName = tmpP[0];
                            ServerName = tmpP[1];
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception is logged together with the raw value, and parsing
                        // continues with the next entry.
                        Trace.TraceError(StringTable.Get(1212693423) + tmpArray[1]);
                    }
                    break;
                case 5:
                    // F2003 keeps the object name exactly as given; the NetBox and EMC parsers
                    // prefix and trim theirs.
                    ObjectName = tmpArray[1];
                    break;
                case 6:
                // Two keys feed the same fallback, and the first non-empty one wins, because later
                // ones only fill an empty ServerName.
                case 7:
                    if (string.IsNullOrEmpty(ServerName))
                        ServerName = tmpArray[1];
                    break;
                case 8:
                // The same first-wins rule applies to OwnerName: later fallback keys never replace
                // an earlier value.
                case 9:
                    if (string.IsNullOrEmpty(OwnerName))
                        OwnerName = tmpArray[1];
                    break;
                case 10:
                    // Every mask entry is passed on, so a message with two mask entries runs
                    // ParseAccessMask twice; the second run may change Action, but it cannot clear
                    // flags the first run set.
                    ParseAccessMask(tmpArray);
                    break;
            }
        }
    }

    /// <summary>
    /// Follows the same entry loop as F2003 with its own key table, prefixes and trims ObjectName,
    /// and hands the mask entry to ParseNetAppAccessMask.
    /// </summary>
    private void DNetAppF()
    {
        string[] arrTemp = RawRecord.Split(StringTable.Get(1212693298).ToCharArray());
        foreach (string str1 in arrTemp)
        {
            if (str1.Length <= 0)
            {
                continue;
            }
            string[] tmpArray = str1.Split(StringTable.Get(1212693306).ToCharArray());
            if (tmpArray.Length != 2)
            {
                continue;
            }

            // The keys match F2003's up to index 6; indexes 7 and 9 use different strings, so the
            // fallback sources for server and owner differ.
            if (LookupTables.KeyIndexSecond == null)
            {
                Dictionary<string, int> keys = new Dictionary<string, int>(11);
                keys.Add(StringTable.Get(1212693282), 0);
                keys.Add(StringTable.Get(1212693289), 1);
                keys.Add(StringTable.Get(1212693264), 2);
                keys.Add(StringTable.Get(1212693278), 3);
                keys.Add(StringTable.Get(1212693253), 4);
                keys.Add(StringTable.Get(1212693490), 5);
                keys.Add(StringTable.Get(1212693503), 6);
                keys.Add(StringTable.Get(1212693470), 7);
                keys.Add(StringTable.Get(1212693457), 8);
                keys.Add(StringTable.Get(1212693385), 9);
                keys.Add(StringTable.Get(1212693451), 10);
                LookupTables.KeyIndexSecond = keys;
            }

            int index;
            if (!LookupTables.KeyIndexSecond.TryGetValue(tmpArray[0], out index))
            {
                continue;
            }

            switch (index)
            {
                case 0:
                    Size = Convert.ToInt64(tmpArray[1]);
                    break;
                case 1:
                    if (tmpArray[1].CompareTo(StringTable.Get(1212693424)) == 0)
                    {
                        EventKind = NetWrixLib.DataBase.FS.EventType.Failure;
                    }
                    else if (tmpArray[1].CompareTo(StringTable.Get(1212693432)) == 0)
                    {
                        EventKind = NetWrixLib.DataBase.FS.EventType.Success;
                    }
                    break;
                case 2:
                    int.TryParse(tmpArray[1], NumberStyles.AllowHexSpecifier, null, out Flags);
                    break;
                case 3:
                    ChangeTimeText = tmpArray[1];
                    ChangeTime = Repository_Utils.ParseDateTime(ChangeTimeText);
                    break;
                case 4:
                    if (string.IsNullOrEmpty(tmpArray[1]) || tmpArray[1].Equals(StringTable.Get(1212693415), StringComparison.OrdinalIgnoreCase))
                        break;
                    try
                    {
                        string[] tmpP = tmpArray[1].Split(StringTable.Get(1212688901).ToCharArray());
                        if (tmpP.Length == 2)
                        {
                            OwnerName = tmpP[0];
                            ServerName = tmpP[1];
                        }
                    }
                    catch (Exception)
                    {
                        // Logs with a different message prefix from F2003, but the handling is the
                        // same.
                        Trace.TraceError(StringTable.Get(1212693622) + tmpArray[1]);
                    }
                    break;
                case 5:
                    // Prepends a fixed prefix, then runs two checks on the end of the name. Each
                    // check removes only the last character, so at most two characters come off
                    // the end, and only in the order tested.
                    ObjectName = StringTable.Get(1212693586) + tmpArray[1];
                    if (ObjectName.EndsWith(StringTable.Get(1212687913)))
                        ObjectName = ObjectName.Remove(ObjectName.Length - 1);
                    if (ObjectName.EndsWith(StringTable.Get(1212688901)))
                        ObjectName = ObjectName.Remove(ObjectName.Length - 1);
                    break;
                case 6:
                case 7:
                    if (string.IsNullOrEmpty(ServerName))
                        ServerName = tmpArray[1];
                    break;
                case 8:
                case 9:
                    if (string.IsNullOrEmpty(OwnerName))
                        OwnerName = tmpArray[1];
                    break;
                case 10:
                    // Mask entries here use the NetBox variant, which differs from ParseAccessMask
                    // only in its removed branch.
                    ParseNetAppAccessMask(tmpArray);
                    break;
            }
        }
    }

    /// <summary>
    /// Matches DNetAppF field by field, but looks keys up in upper case and uses its own table, in
    /// which indexes 6 to 10 differ.
    /// </summary>
    private void FNetApp()
    {
        string[] arrTemp = RawRecord.Split(StringTable.Get(1212693298).ToCharArray());
        foreach (string str1 in arrTemp)
        {
            if (str1.Length <= 0)
            {
                continue;
            }
            string[] tmpArray = str1.Split(StringTable.Get(1212693306).ToCharArray());
            if (tmpArray.Length != 2)
            {
                continue;
            }

            // The table is shared through LookupTables with every other FNetApp record; the index
            // numbers are local to this table, so the same case number means different keys in
            // other parsers.
            if (LookupTables.KeyIndexThird == null)
            {
                Dictionary<string, int> keys = new Dictionary<string, int>(11);
                keys.Add(StringTable.Get(1212693282), 0);
                keys.Add(StringTable.Get(1212693289), 1);
                keys.Add(StringTable.Get(1212693264), 2);
                keys.Add(StringTable.Get(1212693278), 3);
                keys.Add(StringTable.Get(1212693253), 4);
                keys.Add(StringTable.Get(1212693490), 5);
                keys.Add(StringTable.Get(1212693457), 6);
                keys.Add(StringTable.Get(1212693385), 7);
                keys.Add(StringTable.Get(1212693597), 8);
                keys.Add(StringTable.Get(1212693451), 9);
                keys.Add(StringTable.Get(1212693578), 10);
                LookupTables.KeyIndexThird = keys;
            }

            int index;
            // The key is upper-cased with the current culture before lookup, so this table matches
            // only keys stored in upper case, whatever case the message uses; the other parsers
            // look keys up exactly as given.
            if (!LookupTables.KeyIndexThird.TryGetValue(tmpArray[0].ToUpper(), out index))
            {
                continue;
            }

            switch (index)
            {
                case 0:
                    Size = Convert.ToInt64(tmpArray[1]);
                    break;
                case 1:
                    if (tmpArray[1].CompareTo(StringTable.Get(1212693424)) == 0)
                    {
                        EventKind = NetWrixLib.DataBase.FS.EventType.Failure;
                    }
                    else if (tmpArray[1].CompareTo(StringTable.Get(1212693432)) == 0)
                    {
                        EventKind = NetWrixLib.DataBase.FS.EventType.Success;
                    }
                    break;
                case 2:
                    int.TryParse(tmpArray[1], NumberStyles.AllowHexSpecifier, null, out Flags);
                    break;
                case 3:
                    ChangeTimeText = tmpArray[1];
                    ChangeTime = Repository_Utils.ParseDateTime(ChangeTimeText);
                    break;
                case 4:
                    if (string.IsNullOrEmpty(tmpArray[1]) || tmpArray[1].Equals(StringTable.Get(1212693415), StringComparison.OrdinalIgnoreCase))
                        break;
                    try
                    {
                        string[] tmpP = tmpArray[1].Split(StringTable.Get(1212688901).ToCharArray());
                        if (tmpP.Length == 2)
                        {
                            OwnerName = tmpP[0];
                            ServerName = tmpP[1];
                        }
                    }
                    catch (Exception)
                    {
                        Trace.TraceError(StringTable.Get(1212693622) + tmpArray[1]);
                    }
                    break;
                case 5:
                    ObjectName = StringTable.Get(1212693586) + tmpArray[1];
                    if (ObjectName.EndsWith(StringTable.Get(1212687913)))
                        ObjectName = ObjectName.Remove(ObjectName.Length - 1);
                    if (ObjectName.EndsWith(StringTable.Get(1212688901)))
                        ObjectName = ObjectName.Remove(ObjectName.Length - 1);
                    break;
                case 6:
                // Indexes 6 and 7 are both server fallbacks here, and 8 and 9 both owner
                // fallbacks, so the mask sits at index 10.
                case 7:
                    if (string.IsNullOrEmpty(ServerName))
                        ServerName = tmpArray[1];
                    break;
                case 8:
                case 9:
                    if (string.IsNullOrEmpty(OwnerName))
                        OwnerName = tmpArray[1];
                    break;
                case 10:
                    ParseNetAppAccessMask(tmpArray);
                    break;
            }
        }
    }

    /// <summary>
    /// Uses a nine-key table with a single fallback key each for server and owner, prefixes and
    /// trims ObjectName like the NetBox parsers, and sends the mask to ParseEmcAccessMask.
    /// </summary>
    private void EMC()
    {
        string[] arrTemp = RawRecord.Split(StringTable.Get(1212693298).ToCharArray());
        foreach (string str1 in arrTemp)
        {
            if (str1.Length <= 0)
            {
                continue;
            }
            string[] tmpArray = str1.Split(StringTable.Get(1212693306).ToCharArray());
            if (tmpArray.Length != 2)
            {
                continue;
            }

            if (LookupTables.KeyIndexFourth == null)
            {
                // The capacity of 9 matches the nine keys added, one fewer pair of fallbacks than
                // the eleven-key tables.
                Dictionary<string, int> keys = new Dictionary<string, int>(9);
                keys.Add(StringTable.Get(1212693282), 0);
                keys.Add(StringTable.Get(1212693289), 1);
                keys.Add(StringTable.Get(1212693264), 2);
                keys.Add(StringTable.Get(1212693278), 3);
                keys.Add(StringTable.Get(1212693253), 4);
                keys.Add(StringTable.Get(1212693490), 5);
                keys.Add(StringTable.Get(1212693476), 6);
                keys.Add(StringTable.Get(1212693470), 7);
                keys.Add(StringTable.Get(1212693451), 8);
                LookupTables.KeyIndexFourth = keys;
            }

            int index;
            if (!LookupTables.KeyIndexFourth.TryGetValue(tmpArray[0], out index))
            {
                continue;
            }

            switch (index)
            {
                case 0:
                    Size = Convert.ToInt64(tmpArray[1]);
                    break;
                case 1:
                    if (tmpArray[1].CompareTo(StringTable.Get(1212693424)) == 0)
                    {
                        EventKind = NetWrixLib.DataBase.FS.EventType.Failure;
                    }
                    else if (tmpArray[1].CompareTo(StringTable.Get(1212693432)) == 0)
                    {
                        EventKind = NetWrixLib.DataBase.FS.EventType.Success;
                    }
                    break;
                case 2:
                    int.TryParse(tmpArray[1], NumberStyles.AllowHexSpecifier, null, out Flags);
                    break;
                case 3:
                    ChangeTimeText = tmpArray[1];
                    ChangeTime = Repository_Utils.ParseDateTime(ChangeTimeText);
                    break;
                case 4:
                    if (string.IsNullOrEmpty(tmpArray[1]) || tmpArray[1].Equals(StringTable.Get(1212693415), StringComparison.OrdinalIgnoreCase))
                        break;
                    try
                    {
                        string[] tmpP = tmpArray[1].Split(StringTable.Get(1212688901).ToCharArray());
                        if (tmpP.Length == 2)
                        {
                            OwnerName = tmpP[0];
                            ServerName = tmpP[1];
                        }
                    }
                    catch (Exception)
                    {
                        Trace.TraceError(StringTable.Get(1212693622) + tmpArray[1]);
                    }
                    break;
                case 5:
                    ObjectName = StringTable.Get(1212693586) + tmpArray[1];
                    if (ObjectName.EndsWith(StringTable.Get(1212687913)))
                        ObjectName = ObjectName.Remove(ObjectName.Length - 1);
                    if (ObjectName.EndsWith(StringTable.Get(1212688901)))
                        ObjectName = ObjectName.Remove(ObjectName.Length - 1);
                    break;
                case 6:
                    if (string.IsNullOrEmpty(ServerName))
                        ServerName = tmpArray[1];
                    break;
                case 7:
                    if (string.IsNullOrEmpty(OwnerName))
                        OwnerName = tmpArray[1];
                    break;
                case 8:
                    // Index 8 is the last key in this table, so the mask case number here differs
                    // from the eleven-key parsers.
                    ParseEmcAccessMask(tmpArray);
                    break;
            }
        }
    }

    /// <summary>
    /// Handles the Windows2003 messages chosen by the third marker, with a nine-key table whose
    /// indexes 5 and 6 use keys no other parser reads. Its object name comes from index 5 and is
    /// stored untrimmed, and ParseAccessMask handles its mask.
    /// </summary>
    private void Registry2003()
    {
        string[] arrTemp = RawRecord.Split(StringTable.Get(1212693298).ToCharArray());
        foreach (string str1 in arrTemp)
        {
            if (str1.Length <= 0)
            {
                continue;
            }
            string[] tmpArray = str1.Split(StringTable.Get(1212693306).ToCharArray());
            if (tmpArray.Length != 2)
            {
                continue;
            }

            if (LookupTables.KeyIndexFifth == null)
            {
                Dictionary<string, int> keys = new Dictionary<string, int>(9);
                keys.Add(StringTable.Get(1212693282), 0);
                keys.Add(StringTable.Get(1212693289), 1);
                keys.Add(StringTable.Get(1212693264), 2);
                keys.Add(StringTable.Get(1212693278), 3);
                keys.Add(StringTable.Get(1212693253), 4);
                // Index 5 supplies ObjectName in this parser, while the key that F2003 uses for
                // ObjectName becomes the owner fallback at index 7.
                keys.Add(StringTable.Get(1212693559), 5);
                keys.Add(StringTable.Get(1212693564), 6);
                keys.Add(StringTable.Get(1212693490), 7);
                keys.Add(StringTable.Get(1212693597), 8);
                LookupTables.KeyIndexFifth = keys;
            }

            int index;
            if (!LookupTables.KeyIndexFifth.TryGetValue(tmpArray[0], out index))
            {
                continue;
            }

            switch (index)
            {
                case 0:
                    Size = Convert.ToInt64(tmpArray[1]);
                    break;
                case 1:
                    if (tmpArray[1].CompareTo(StringTable.Get(1212693424)) == 0)
                    {
                        EventKind = NetWrixLib.DataBase.FS.EventType.Failure;
                    }
                    else if (tmpArray[1].CompareTo(StringTable.Get(1212693432)) == 0)
                    {
                        EventKind = NetWrixLib.DataBase.FS.EventType.Success;
                    }
                    break;
                case 2:
                    int.TryParse(tmpArray[1], NumberStyles.AllowHexSpecifier, null, out Flags);
                    break;
                case 3:
                    ChangeTimeText = tmpArray[1];
                    ChangeTime = Repository_Utils.ParseDateTime(ChangeTimeText);
                    break;
                case 4:
                    if (string.IsNullOrEmpty(tmpArray[1]) || tmpArray[1].Equals(StringTable.Get(1212693415), StringComparison.OrdinalIgnoreCase))
                        break;
                    try
                    {
                        string[] tmpP = tmpArray[1].Split(StringTable.Get(1212688901).ToCharArray());
                        if (tmpP.Length == 2)
                        {
                            OwnerName = tmpP[0];
                            ServerName = tmpP[1];
                        }
                    }
                    catch (Exception)
                    {
                        Trace.TraceError(StringTable.Get(1212693622) + tmpArray[1]);
                    }
                    break;
                case 5:
                    // The object name comes from a different key than in F2003, and it is not
                    // prefixed or trimmed.
                    ObjectName = tmpArray[1];
                    break;
                case 6:
                    if (string.IsNullOrEmpty(ServerName))
                        ServerName = tmpArray[1];
                    break;
                case 7:
                    if (string.IsNullOrEmpty(OwnerName))
                        OwnerName = tmpArray[1];
                    break;
                case 8:
                    ParseAccessMask(tmpArray);
                    break;
            }
        }
    }

    /// <summary>
    /// Handles Windows2003 messages that hold the first marker but not the second. Its table shares
    /// index 5 and the mask handling with F2003, but uses different fallback keys for server and
    /// owner.
    /// </summary>
    private void D2003()
    {
        string[] arrTemp = RawRecord.Split(StringTable.Get(1212693298).ToCharArray());
        foreach (string str1 in arrTemp)
        {
            if (str1.Length <= 0)
            {
                continue;
            }
            string[] tmpArray = str1.Split(StringTable.Get(1212693306).ToCharArray());
            if (tmpArray.Length != 2)
            {
                continue;
            }

            // The keys at indexes 6 to 10 are ordered differently from F2003's, so server and
            // owner fall back to a different set of keys.
            if (LookupTables.KeyIndexSixth == null)
            {
                Dictionary<string, int> keys = new Dictionary<string, int>(11);
                keys.Add(StringTable.Get(1212693282), 0);
                keys.Add(StringTable.Get(1212693289), 1);
                keys.Add(StringTable.Get(1212693264), 2);
                keys.Add(StringTable.Get(1212693278), 3);
                keys.Add(StringTable.Get(1212693253), 4);
                keys.Add(StringTable.Get(1212693490), 5);
                keys.Add(StringTable.Get(1212693457), 6);
                keys.Add(StringTable.Get(1212693470), 7);
                keys.Add(StringTable.Get(1212693597), 8);
                keys.Add(StringTable.Get(1212693385), 9);
                keys.Add(StringTable.Get(1212693578), 10);
                LookupTables.KeyIndexSixth = keys;
            }

            int index;
            if (!LookupTables.KeyIndexSixth.TryGetValue(tmpArray[0], out index))
            {
                continue;
            }

            switch (index)
            {
                case 0:
                    Size = Convert.ToInt64(tmpArray[1]);
                    break;
                case 1:
                    if (tmpArray[1].CompareTo(StringTable.Get(1212693424)) == 0)
                    {
                        EventKind = NetWrixLib.DataBase.FS.EventType.Failure;
                    }
                    else if (tmpArray[1].CompareTo(StringTable.Get(1212693432)) == 0)
                    {
                        EventKind = NetWrixLib.DataBase.FS.EventType.Success;
                    }
                    break;
                case 2:
                    int.TryParse(tmpArray[1], NumberStyles.AllowHexSpecifier, null, out Flags);
                    break;
                case 3:
                    ChangeTimeText = tmpArray[1];
                    ChangeTime = Repository_Utils.ParseDateTime(ChangeTimeText);
                    break;
                case 4:
                    if (string.IsNullOrEmpty(tmpArray[1]) || tmpArray[1].Equals(StringTable.Get(1212693415), StringComparison.OrdinalIgnoreCase))
                        break;
                    try
                    {
                        string[] tmpP = tmpArray[1].Split(StringTable.Get(1212688901).ToCharArray());
                        if (tmpP.Length == 2)
                        {
                            OwnerName = tmpP[0];
                            ServerName = tmpP[1];
                        }
                    }
                    catch (Exception)
                    {
                        Trace.TraceError(StringTable.Get(1212693622) + tmpArray[1]);
                    }
                    break;
                case 5:
                    ObjectName = tmpArray[1];
                    break;
                case 6:
                case 7:
                    if (string.IsNullOrEmpty(ServerName))
                        ServerName = tmpArray[1];
                    break;
                case 8:
                case 9:
                    if (string.IsNullOrEmpty(OwnerName))
                        OwnerName = tmpArray[1];
                    break;
                case 10:
                    ParseAccessMask(tmpArray);
                    break;
            }
        }
    }

    /// <summary>
    /// Tests a fixed series of markers against the mask text and stops at the first branch that
    /// matches, so branch order decides the outcome. It reads EventKind, which means the status
    /// entry must come before the mask entry in the message for the Success-only upgrades to apply.
    /// </summary>
    private void ParseAccessMask(string[] pair)
    {
        string mask = pair[1];
        // Set before the branches so the later ones can rely on it; the folder-create branch
        // clears it again.
        if (mask.Contains(StringTable.Get(1212693545)))
            IsRemoved = true;

        if (mask.Contains(StringTable.Get(1212693524)))
        {
            // The folder-create branch wins over every later branch; when the file marker is also
            // present it raises NeedsRefresh as well.
            Action = NetWrixLib.DataBase.ChangeType.Added;
            IsFolderEvent = true;
            IsRemoved = false;
            if (mask.Contains(StringTable.Get(1212693511)))
                NeedsRefresh = true;
        }
        else if (mask.Contains(StringTable.Get(1212693511)))
        {
            // Marks a file event without touching Action, so this record counts for
            // NeedsProcessing only through NeedsRefresh or an Action set by another mask entry.
            IsFileEvent = true;
        }
        else if (mask.Contains(StringTable.Get(1212693746)) || mask.Contains(StringTable.Get(1212693757)) || mask.Contains(StringTable.Get(1212693736)) || mask.Contains(StringTable.Get(1212693723)))
        {
            // Any of four markers gives Modified; it becomes Added when the status was Success and
            // two particular markers are both present.
            Action = NetWrixLib.DataBase.ChangeType.Modified;
            if (EventKind == NetWrixLib.DataBase.FS.EventType.Success && mask.Contains(StringTable.Get(1212693702)) && mask.Contains(StringTable.Get(1212693757)))
                Action = NetWrixLib.DataBase.ChangeType.Added;
        }
        else if (mask.Contains(StringTable.Get(1212693681)))
        {
            // Normally Removed, but when two further markers are both present the record becomes a
            // folder event with Modified instead; MatchesShareChange accepts Modified for a
            // Removed change.
            Action = NetWrixLib.DataBase.ChangeType.Removed;
            if (mask.Contains(StringTable.Get(1212693692)) && mask.Contains(StringTable.Get(1212693702)))
            {
                IsFolderEvent = true;
                Action = NetWrixLib.DataBase.ChangeType.Modified;
            }
        }
        else if (mask.Contains(StringTable.Get(1212693692)) && mask.Contains(StringTable.Get(1212693545)))
        {
            // Reached only when none of the earlier markers matched. With Success and a further
            // marker, Action becomes Added, unless two more markers are both present, in which
            // case it is set back to Unknown while NeedsRefresh stays set.
            NeedsRefresh = true;
            if (EventKind == NetWrixLib.DataBase.FS.EventType.Success && mask.Contains(StringTable.Get(1212693702)))
            {
                if (mask.Contains(StringTable.Get(1212693679)) && mask.Contains(StringTable.Get(1212693658)))
                    Action = NetWrixLib.DataBase.ChangeType.Unknown;
                else
                    Action = NetWrixLib.DataBase.ChangeType.Added;
            }
        }
    }

    /// <summary>
    /// Matches ParseAccessMask marker for marker, except that its removed branch also clears
    /// IsRemoved.
    /// </summary>
    private void ParseNetAppAccessMask(string[] pair)
    {
        string mask = pair[1];
        if (mask.Contains(StringTable.Get(1212693545)))
            IsRemoved = true;

        if (mask.Contains(StringTable.Get(1212693524)))
        {
            Action = NetWrixLib.DataBase.ChangeType.Added;
            IsFolderEvent = true;
            IsRemoved = false;
            if (mask.Contains(StringTable.Get(1212693511)))
                NeedsRefresh = true;
        }
        else if (mask.Contains(StringTable.Get(1212693511)))
        {
            IsFileEvent = true;
        }
        else if (mask.Contains(StringTable.Get(1212693746)) || mask.Contains(StringTable.Get(1212693757)) || mask.Contains(StringTable.Get(1212693736)) || mask.Contains(StringTable.Get(1212693723)))
        {
            Action = NetWrixLib.DataBase.ChangeType.Modified;
            if (EventKind == NetWrixLib.DataBase.FS.EventType.Success && mask.Contains(StringTable.Get(1212693702)) && mask.Contains(StringTable.Get(1212693757)))
                Action = NetWrixLib.DataBase.ChangeType.Added;
        }
        else if (mask.Contains(StringTable.Get(1212693681)))
        {
            Action = NetWrixLib.DataBase.ChangeType.Removed;
            // The only difference from ParseAccessMask: a removal found here clears the flag that
            // the first marker test may have set.
            IsRemoved = false;
            if (mask.Contains(StringTable.Get(1212693692)) && mask.Contains(StringTable.Get(1212693702)))
            {
                IsFolderEvent = true;
                Action = NetWrixLib.DataBase.ChangeType.Modified;
            }
        }
        else if (mask.Contains(StringTable.Get(1212693692)) && mask.Contains(StringTable.Get(1212693545)))
        {
            NeedsRefresh = true;
            if (EventKind == NetWrixLib.DataBase.FS.EventType.Success && mask.Contains(StringTable.Get(1212693702)))
            {
                if (mask.Contains(StringTable.Get(1212693679)) && mask.Contains(StringTable.Get(1212693658)))
                    Action = NetWrixLib.DataBase.ChangeType.Unknown;
                else
                    Action = NetWrixLib.DataBase.ChangeType.Added;
            }
        }
    }

    /// <summary>
    /// Has the same branch structure as ParseAccessMask but uses its own marker strings, and its
    /// removed branch never turns into a Modified folder event.
    /// </summary>
    private void ParseEmcAccessMask(string[] pair)
    {
        string mask = pair[1];
        if (mask.Contains(StringTable.Get(1212693637)))
            IsRemoved = true;

        if (mask.Contains(StringTable.Get(1212693878)))
        {
            Action = NetWrixLib.DataBase.ChangeType.Added;
            IsFolderEvent = true;
            IsRemoved = false;
            if (mask.Contains(StringTable.Get(1212693862)))
                NeedsRefresh = true;
        }
        else if (mask.Contains(StringTable.Get(1212693862)))
        {
            IsFileEvent = true;
        }
        else if (mask.Contains(StringTable.Get(1212693845)) || mask.Contains(StringTable.Get(1212693831)) || mask.Contains(StringTable.Get(1212693817)) || mask.Contains(StringTable.Get(1212693801)))
        {
            Action = NetWrixLib.DataBase.ChangeType.Modified;
            if (EventKind == NetWrixLib.DataBase.FS.EventType.Success && mask.Contains(StringTable.Get(1212693791)) && mask.Contains(StringTable.Get(1212693831)))
                Action = NetWrixLib.DataBase.ChangeType.Added;
        }
        else if (mask.Contains(StringTable.Get(1212694002)))
        {
            // There is no folder check in this branch, so an EMC record with this marker always
            // stays Removed.
            Action = NetWrixLib.DataBase.ChangeType.Removed;
        }
        else if (mask.Contains(StringTable.Get(1212694013)) && mask.Contains(StringTable.Get(1212693637)))
        {
            NeedsRefresh = true;
            if (EventKind == NetWrixLib.DataBase.FS.EventType.Success && mask.Contains(StringTable.Get(1212693791)))
            {
                if (mask.Contains(StringTable.Get(1212693971)) && mask.Contains(StringTable.Get(1212693952)))
                    Action = NetWrixLib.DataBase.ChangeType.Unknown;
                else
                    Action = NetWrixLib.DataBase.ChangeType.Added;
            }
        }
    }

    /// <summary>
    /// Uses the volumes analyzer when a volumes map was found; otherwise it falls back to an
    /// ordinal comparison that ignores case, so "C:\Data" and "c:\data" match.
    /// </summary>
    private static bool PathsMatch(VolumesAnalyzer volumesAnalyzer, string left, string right)
    {
        if (volumesAnalyzer != null)
            return volumesAnalyzer.CheckPathEquality(left, right);
        return string.Equals(left, right, StringComparison.OrdinalIgnoreCase);
    }

    #endregion

    /// <summary>
    /// Converts the change's share path to a path on the server and compares it with the unescaped
    /// ObjectName under a series of action and object-type rules. It returns true at the first rule
    /// that matches, and false when both strings are empty, the conversion fails, or no rule
    /// matches.
    /// </summary>
    public bool MatchesShareChange(FSChangeElem change, List<Node> sharesList, string strGuid)
    {
        if (string.IsNullOrEmpty(change.strObjectPath))
            return false;
        if (string.IsNullOrEmpty(ObjectName))
            return false;

        // Only the local copy is unescaped; ObjectName itself is left as parsed.
        string objName = AD_Utils.UnescapeString(ObjectName);

        // The helper, the volumes map and the analyzer are rebuilt on every call; when no map
        // exists for the server, PathsMatch uses plain string comparison.
        ShareHelper PRSHelper = new ShareHelper();
        VolumesMap volumesMap = PRSHelper.GetVolumesMapByServer(sharesList, strGuid);
        VolumesAnalyzer volumesAnalyzer = null;
        if (volumesMap != null)
            volumesAnalyzer = new VolumesAnalyzer(volumesMap);

        // Picks the local path that belongs to the server identified by strGuid; with no such path
        // the change cannot match.
        LocalPath pathLocal = PRSHelper.SelectLocalPathByServer(PRSHelper.ConvertSharePathToLocal(sharesList, change.strObjectPath, true, true), strGuid);
        if (pathLocal == null)
            return false;
        string strLocalPath = pathLocal.PathOnServer;

        // The actions must agree, or fall into one of two tolerated pairs: a Modified change
        // accepts an Added record, and a Removed change accepts a Modified record. For example,
        // the folder case of ParseAccessMask produces Modified, which a Removed change accepts
        // here.
        if (
            (change.ctChangeType == Action)
            ||
            (change.ctChangeType == NetWrixLib.DataBase.ChangeType.Modified && Action == NetWrixLib.DataBase.ChangeType.Added)
            ||
            (change.ctChangeType == NetWrixLib.DataBase.ChangeType.Removed && Action == NetWrixLib.DataBase.ChangeType.Modified)
            )
        {
            // A direct path match succeeds for any object type once the actions agree.
            if (PathsMatch(volumesAnalyzer, strLocalPath, objName))
                return true;

            // For one object type with an Added action on both sides, the record may name an item
            // inside the changed path, so the record's parent is compared instead.
            if (change.ctChangeType == Action
                && change.ctChangeType == NetWrixLib.DataBase.ChangeType.Added
                && change.strObjectType == StringTable.Get(1212693939))
            {
                if (PathsMatch(volumesAnalyzer, strLocalPath, Win32Unicode.FileInfoU.GetParent(objName)))
                    return true;
            }

            // Applies the same parent comparison for a Removed action on both sides.
            if (change.ctChangeType == Action
                && change.ctChangeType == NetWrixLib.DataBase.ChangeType.Removed
                && change.strObjectType == StringTable.Get(1212693939))
            {
                if (PathsMatch(volumesAnalyzer, strLocalPath, Win32Unicode.FileInfoU.GetParent(objName)))
                    return true;
            }

            // When the event flag fits the object type, this case compares the change's parent
            // with the record's path; a folder record can stand for an item created inside that
            // parent.
            if (change.ctChangeType == Action
                && change.ctChangeType == NetWrixLib.DataBase.ChangeType.Added
                && ((change.strObjectType == StringTable.Get(1212693950) && IsFolderEvent) || (change.strObjectType == StringTable.Get(1212693939) && IsFileEvent)))
            {
                string strPath = objName;
                // For the folder type, a name holding the marker is cut to its directory before
                // the comparison.
                if (change.strObjectType == StringTable.Get(1212693950) && strPath.Contains(StringTable.Get(1212693931)))
                {
                    strPath = Win32Unicode.FileInfoU.GetDirectoryName(strPath);
                }
                if (PathsMatch(volumesAnalyzer, Win32Unicode.FileInfoU.GetParent(strLocalPath), strPath))
                    return true;
            }
        }

        // Lies outside the compatibility test above, because that test never pairs an Added change
        // with a Removed record; it applies only to folder events of the folder object type.
        if (change.ctChangeType == NetWrixLib.DataBase.ChangeType.Added
            && Action == NetWrixLib.DataBase.ChangeType.Removed
            && change.strObjectType == StringTable.Get(1212693950)
            && IsFolderEvent)
        {
            string strPath = objName;
            if (strPath.Contains(StringTable.Get(1212693931)))
            {
                strPath = Win32Unicode.FileInfoU.GetDirectoryName(strPath);
            }
            if (PathsMatch(volumesAnalyzer, Win32Unicode.FileInfoU.GetParent(strLocalPath), strPath))
                return true;
        }

        // For a third object type, a Modified record may confirm either an added or a removed
        // change, but only when the paths match exactly.
        if ((change.ctChangeType == NetWrixLib.DataBase.ChangeType.Removed || change.ctChangeType == NetWrixLib.DataBase.ChangeType.Added)
            && Action == NetWrixLib.DataBase.ChangeType.Modified
            && change.strObjectType == StringTable.Get(1212693907))
        {
            if (PathsMatch(volumesAnalyzer, strLocalPath, objName))
                return true;
        }

        // Ignores Action entirely, so a record that the last mask branch reset to Unknown can
        // still match an added change through NeedsRefresh.
        if (change.ctChangeType == NetWrixLib.DataBase.ChangeType.Added
            && NeedsRefresh
            && change.strObjectType == StringTable.Get(1212693939))
        {
            if (PathsMatch(volumesAnalyzer, strLocalPath, objName))
                return true;
        }

        // Reached when no rule matched; the same result follows for a change whose action is
        // incompatible and which fits none of the cases outside the block.
        return false;
    }
}
