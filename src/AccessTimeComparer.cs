using System;
using System.Collections;

public sealed class AccessTimeComparer : IComparer
{
    public int Compare(object a, object b)
    {
        var ala = new ArrayList(((NetWrixLib.DataBase.FS.FSAccessElem)a).hWhenChanged.Keys);
        ala.Sort();
        var  dt1 = (DateTime)ala[0];

        var alb = new ArrayList(((NetWrixLib.DataBase.FS.FSAccessElem)b).hWhenChanged.Keys);
        alb.Sort();
        var dt2 = (DateTime)alb[0];

        int result = dt1.CompareTo(dt2);
        return result;
    }
}
