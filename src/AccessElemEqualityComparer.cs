/*
 * Treats two access elements as the same event when their event types match and their user and
 * local path match ignoring case. The hash lowercases the same two strings, so elements that
 * compare equal also hash alike.
 */
using System;
using System.Collections.Generic;
using NetWrixLib.DataBase.FS;

#region FSAccessElem Comparer
public sealed class AccessElemEqualityComparer : IEqualityComparer<FSAccessElem>
{
    #region iEqu Members

    public bool Equals(FSAccessElem x, FSAccessElem y)
    {
        // If either side is null the result is false, even when both are null.
        if (x == null || y == null)
            return false;

        try
        {
            return x.etEventType == y.etEventType &&
                x.WhoChanged.Equals(y.WhoChanged, StringComparison.OrdinalIgnoreCase) &&
                x.strObjectPath_Local.Equals(y.strObjectPath_Local, StringComparison.OrdinalIgnoreCase);
        }
        catch (Exception)
        {
            // An exception, such as one from a null field, also counts as not equal.
            return false;
        }
    }

    public int GetHashCode(FSAccessElem obj)
    {
        return (int)obj.etEventType ^ 
            obj.WhoChanged.ToLower().GetHashCode() ^ 
            obj.strObjectPath_Local.ToLower().GetHashCode();
    }
    #endregion
}
#endregion
