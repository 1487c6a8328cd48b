using System;
using System.Collections;

internal sealed class ObjectAttribute
{
    public string Label;
    public string Value;
    private Hashtable m_entries;
    public bool Modified = false;

    public ObjectAttribute(string label, string value)
    {
        this.Label = label;
        // Only for this one label is the value rewritten before it is split.
        if (label.CompareTo(StringTable.GetString(1212684867)) == 0)
        {
            value = value.Replace(StringTable.GetString(1212688101), StringTable.GetString(1212708795));
        }
        this.Value = value;
        this.m_entries = new Hashtable();
        // The entries form a set: empty items between semicolons are skipped, and duplicates
        // collapse into one key.
        string[] items = value.Split(new char[] { ';' });
        foreach (string item in items)
        {
            if (item.Length > 0)
            {
                // 0 marks an entry not yet matched; CompareAndMerge sets it to 1 on the other
                // side.
                this.m_entries[item] = 0;
            }
        }
    }

    /// <summary>
    /// This marks the matched entries of other, so it gives a true result only once per pair. For
    /// this "a;b" and other "b;c", removed is "a", added is "c", multiple is true, and it returns
    /// false.
    /// </summary>
    public bool CompareAndMerge(ObjectAttribute other, ref string removed, ref string added, ref bool multiple)
    {
        multiple = this.m_entries.Count > 1 || other.m_entries.Count > 1;
        bool same = true;
        foreach (DictionaryEntry entry in this.m_entries)
        {
            string key = entry.Key.ToString();
            if (!other.m_entries.Contains(key))
            {
                // The caller's removed and added texts are appended to, so they should start
                // empty.
                removed = removed + key + ";";
                same = false;
            }
            else
            {
                other.m_entries[key] = 1;
            }
        }
        foreach (DictionaryEntry entry in other.m_entries)
        {
            if (entry.Value.ToString() == StringTable.GetString(1212687687))
            {
                added = added + entry.Key.ToString() + ";";
                same = false;
            }
        }
        // This drops the trailing separator left by the appends.
        if (removed.Length > 0)
        {
            removed = removed.Remove(removed.Length - 1);
        }
        if (added.Length > 0)
        {
            added = added.Remove(added.Length - 1);
        }
        return same;
    }
}
