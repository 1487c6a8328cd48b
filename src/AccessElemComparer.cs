/*
 * Orders access elements by earliest change time: each element's hWhenChanged keys are sorted and
 * the first is compared, so each element needs at least one DateTime key.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public sealed class AccessElemComparer : IComparer<NetWrixLib.DataBase.FS.FSAccessElem>
{
    public int Compare(NetWrixLib.DataBase.FS.FSAccessElem a, NetWrixLib.DataBase.FS.FSAccessElem b)
    {
        var ala = new ArrayList(a.hWhenChanged.Keys);
        ala.Sort();
        var  dt1 = (DateTime)ala[0];

        var alb = new ArrayList(b.hWhenChanged.Keys);
        alb.Sort();
        var dt2 = (DateTime)alb[0];

        return dt1.CompareTo(dt2);
    }
}
