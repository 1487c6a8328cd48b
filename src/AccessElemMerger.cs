/*
 * Collapses repeated access events into the first element stored for each key, using the
 * case-insensitive comparer. When a duplicate arrives, its timestamps are copied into the stored
 * element unless they fall within five seconds of one already there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NetWrixLib.DataBase.FS;

#region AccessElemMerger
public sealed class AccessElemMerger
{
    Dictionary<FSAccessElem, FSAccessElem> m_hashALAccessARR =
        new Dictionary<FSAccessElem, FSAccessElem>(new AccessElemEqualityComparer());

    public AccessElemMerger()
    {
    }

    /// <summary>
    /// Returns true only when the entry is stored under a new key. False means its timestamps were
    /// merged into the stored element.
    /// </summary>
    public bool AddOrMerge(FSAccessElem changeEntry)
    {
        bool bAdd = false;
        if (m_hashALAccessARR.ContainsKey(changeEntry))
        {
            FSAccessElem changes_old = m_hashALAccessARR[changeEntry];

            foreach (DictionaryEntry _cur in changeEntry.hWhenChanged)
            {
                bool bRes = true;
                foreach (DictionaryEntry _old in changes_old.hWhenChanged)
                {
                    DateTime dt = (DateTime)_cur.Key;

                    // 50,000,000 ticks of 100 ns is 5 seconds. For example, 12:00:00 against
                    // 12:00:03 differs by 30,000,000 ticks and is skipped. Timestamps merged
                    // earlier in this loop are compared too.
                    if (Math.Abs(dt.Ticks - ((DateTime)_old.Key).Ticks) < 50000000)
                    {
                        bRes = false;
                        break;
                    }
                }

                if (bRes)
                {
                    changes_old.hWhenChanged[_cur.Key] = _cur.Value;
                }
            }
        }
        else
        {
            this.m_hashALAccessARR.Add(changeEntry, changeEntry);
            bAdd = true;
        }
        return bAdd;
    }
}
#endregion
