/*
 * Reduces file-system change records to the differences worth reporting. ChangeFilter checks
 * properties and comma-separated values against an ExclusionList built from a filter string.
 * ObjectPathInfo parses snapshot lines of the form guid#…#label~value#… and diffs an old snapshot
 * (this) against a new one into a single Modified change with per-property details. It then
 * filters that change against entries loaded once per process from nonid_atfs.txt into static
 * state shared by all instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using NetWrixLib;
using NetWrixLib.DataBase;
using NetWrixLib.DataBase.FS;
using FSCRLib;

public sealed class ChangeFilter
{
	/// <summary>
	/// The exclusion list is queried with bare property names and with "property#value" keys.
	/// </summary>
	private ExclusionList fltrCh = null;
	private string strFilterStr = "";

	public ChangeFilter(string _strFilter)
	{
		strFilterStr = _strFilter;
		fltrCh = new ExclusionList(_strFilter);
	}

	/// <summary>
	/// The list is copied into a typed list, filtered, and written back into the same ArrayList, so
	/// the caller's reference sees the result. Any element that is not an FSChangeElem makes the
	/// cast throw.
	/// </summary>
	public void ProcessChanges(ArrayList alChanges)
	{
        object obj = null;
        List<FSChangeElem> listCh = new List<FSChangeElem>();
        foreach (object item in alChanges)
        {
            obj = item;
            listCh.Add((FSChangeElem)obj);
        }
        FilterDetails(listCh);

        alChanges.Clear();
        alChanges.AddRange(listCh);
	}

	/// <summary>
	/// A null or empty list is left as is. A change with no details is kept untouched.
	/// </summary>
	public void FilterDetails(List<FSChangeElem> alChanges)
	{
		if (alChanges != null && alChanges.Count > 0)
		{
            List<FSChangeElem> listRes = new List<FSChangeElem>();

            foreach(FSChangeElem change in alChanges)
			{
				ArrayList arrF = new ArrayList();

				if (change.arrDetails != null && change.arrDetails.Count > 0)
				{
					foreach (FSChangeDetails det in change.arrDetails)
					{
						// A detail whose new and old values match ignoring case is dropped first.
						if (det.strNewVal.Equals(det.strOldVal, StringComparison.OrdinalIgnoreCase))
							continue;

						// whenChanged and uSNChanged details are always kept, before any exclusion
						// check.
						if (det.strPropName.Equals("whenChanged", StringComparison.OrdinalIgnoreCase) ||
							det.strPropName.Equals("uSNChanged", StringComparison.OrdinalIgnoreCase))
						{
							arrF.Add(det);
						}
                        else if (!IsPathExcluded(det.strPropName) && !FilterValuePair(det.strPropName, ref det.strNewVal, ref det.strOldVal))
                        {
                            arrF.Add(det);
                        }
					}

					// The filtered list replaces the details before the count check. A Read event
					// survives even when no details remain.
					change.arrDetails = arrF;

					if (change.arrDetails.Count > 0 || change.ctEventType == EventType.Read)
						listRes.Add(change);
				}
                else
                {
                    listRes.Add(change);
                }
			}

            alChanges.Clear();
            alChanges.AddRange(listRes);
		}
    }

	public bool IsPathExcluded(string strPropName)
	{
		return fltrCh.IsExcluded(strPropName);
	}

	/// <summary>
	/// Returns true only when every comma-separated item, trimmed, is excluded as "property#item",
	/// and false at the first one that is not. For example, "A, B" is true only if both property#A
	/// and property#B are excluded.
	/// </summary>
	public bool HasIncludedItem(string strPropName, string strSrcVal)
	{
		bool bRet = false;
		string[] arrsToRep = strSrcVal.Split(new Char[] { ',' });

		for (int i = 0; i < arrsToRep.Length; ++i)
		{
			if (!fltrCh.IsExcluded(strPropName + "#" + arrsToRep[i].Trim()))
			{
				return false;
			}
			bRet = true;
		}
		return bRet;
    }

	/// <summary>
	/// Returning true means the detail has nothing left to report. If both sides are fully excluded
	/// it returns true without changes. Otherwise each side is rebuilt without empty items,
	/// excluded items or the deleted marker, and joined with ", ". For example, new "A, X" and old
	/// "A" with property#X excluded both become "A" and compare equal.
	/// </summary>
	public bool FilterValuePair(string strPropName, ref string strNewVal, ref string strOldVal)
	{
		if(!HasIncludedItem(strPropName, strNewVal) || !HasIncludedItem(strPropName, strOldVal))
		{
			string strRes = "";
			string[] arrsSrc = strNewVal.Split(new Char[] { ',' });

			for (int i = 0; i < arrsSrc.Length; ++i)
			{
				if (!(String.IsNullOrEmpty(arrsSrc[i]) || HasIncludedItem(strPropName, arrsSrc[i].Trim()) || arrsSrc[i].Trim().Equals(AD_Utils.ATTR_OBJECT_DELETED, StringComparison.OrdinalIgnoreCase)))
				{
					strRes = strRes + arrsSrc[i].Trim() + ", ";
				}
			}
			if(strRes.EndsWith(", "))
				strRes = strRes.Remove(strRes.Length - 2);

            // For the property named by fsCollectionHelper.strProt, an empty result becomes the
            // not-defined marker, so two emptied sides still compare equal.
            if (strPropName.Equals(FSCRLib.fsCollectionHelper.strProt, StringComparison.OrdinalIgnoreCase) && strRes.Trim() == string.Empty)
                strRes = AD_Utils.ATTR_VAL_NOT_DEFINED;

			strNewVal = strRes;

			arrsSrc = strOldVal.Split(new Char[] { ',' });
			strRes = "";

			for (int i = 0; i < arrsSrc.Length; ++i)
			{
				if (!(String.IsNullOrEmpty(arrsSrc[i]) || HasIncludedItem(strPropName, arrsSrc[i].Trim()) || arrsSrc[i].Trim().Equals(AD_Utils.ATTR_OBJECT_DELETED, StringComparison.OrdinalIgnoreCase)))
				{
					strRes = strRes + arrsSrc[i].Trim() + ", ";
				}
			}
			if (strRes.EndsWith(", "))
				strRes = strRes.Remove(strRes.Length - 2);

            if (strPropName.Equals(FSCRLib.fsCollectionHelper.strProt, StringComparison.OrdinalIgnoreCase) && strRes.Trim() == string.Empty)
                strRes = AD_Utils.ATTR_VAL_NOT_DEFINED;

			strOldVal = strRes;

			// The ref parameters have already been rewritten, so the caller's detail keeps the
			// cleaned values.
			return strNewVal == strOldVal;
		}

		return true;
	}
}

public sealed class ObjectPathInfo
{
    #region serfVirtualProps
    public string fullPath;
    public Hashtable properties;
    public string objectGuid;
    public string objectType;
    public string objectPath;
    public string localObjectPath;
    public string whenChanged;
    /// <summary>
    /// Shared by all instances and filled lazily by Load_ArrNonId. isLoaded stops it from being
    /// loaded again.
    /// </summary>
    public static Hashtable excludedEntries;
    public string objectOwner;
    #endregion

    /// <summary>
    /// objectGuid is the text before the first '#', or the whole line when there is none. Parse
    /// must run before properties is read.
    /// </summary>
    public ObjectPathInfo(string line)
    {
        fullPath = line;

        int idx = fullPath.IndexOf('#');

        if (idx == -1)
        {
            this.objectGuid = fullPath;
            return;
        }

        this.objectGuid = fullPath.Remove(fullPath.IndexOf('#'));
    }

    public static bool isLoaded = false;

    public void Reset()
    {
        Parse();
        fullPath = string.Empty;
        properties.Clear();
    }

    /// <summary>
    /// Reads the file next to the executable, one entry per line, skipping empty lines and lines
    /// starting with '#', and stores each trimmed line as a key. A missing file leaves the set
    /// empty but still sets isLoaded, so the file is not checked again.
    /// </summary>
    private static void Load_ArrNonId()
    {
        string strCurDir;
        StreamReader sr;
        string sLine;

        if (!isLoaded)
        {
            ObjectPathInfo.excludedEntries = new Hashtable();
            strCurDir = System.Windows.Forms.Application.ExecutablePath;
            strCurDir = strCurDir.Remove(strCurDir.LastIndexOf(Path.DirectorySeparatorChar));
            strCurDir += Path.DirectorySeparatorChar + "nonid_atfs.txt";

            if (File.Exists(strCurDir))
            {
                sr = new System.IO.StreamReader(strCurDir, System.Text.Encoding.Default);

                do
                {
                    // On an empty file this first ReadLine returns null, which the empty check
                    // below skips.
                    sLine = sr.ReadLine();
                    if (!string.IsNullOrEmpty(sLine) && !sLine.StartsWith("#"))
                        ObjectPathInfo.excludedEntries[sLine.Trim()] = 1;

                } while (!sr.EndOfStream);
                sr.Close();
            }

            ObjectPathInfo.isLoaded = true;
        }
    }

    /// <summary>
    /// Returns an empty string when the attribute is absent.
    /// </summary>
    public string GetSecurityDescriptor()
    {
        string strRes = string.Empty;
        if (properties.Contains(StringTable.GetString(1212708763)))
        {
            strRes = ((ObjectAttribute)properties[StringTable.GetString(1212708763)]).Value;
        }
        return strRes;
    }

    public string GetWhenChanged()
    {
        if (whenChanged == null)
        {
            whenChanged = string.Empty;
        }
        return whenChanged;
    }

    /// <summary>
    /// The Hashtable's default comparer makes this an exact, case-sensitive match.
    /// </summary>
    public static bool IsExcluded(string strPropName)
    {
        Load_ArrNonId();
        bool bRet = false;
        if (ObjectPathInfo.excludedEntries.Contains(strPropName))
        {
            bRet = true;
        }

        return bRet;
    }

    /// <summary>
    /// Returns true only when every trimmed comma-separated item is listed as "property#item". It
    /// returns false at the first item that is not listed.
    /// </summary>
    public static bool AnyItemExcluded(string strPropName, string strVal)
    {
        Load_ArrNonId();
        bool bRet = false;
        char[] charSep = { ',' };
        string[] arrVals = strVal.Split(charSep);
        for (int i = 0; i < arrVals.Length; i++)
        {
            if (!ObjectPathInfo.excludedEntries.Contains(strPropName + "#" + arrVals[i].Trim()))
            {
                return false;
            }
            bRet = true;
        }

        return bRet;
    }

    /// <summary>
    /// Follows the same rules as ChangeFilter.FilterValuePair, but checks against the file entries,
    /// tests emptiness after trimming, and does not drop the deleted marker.
    /// </summary>
    public static bool FilterExcludedValues(string strPropName, ref string strNewVal, ref string strOldVal)
    {
        if (!AnyItemExcluded(strPropName, strNewVal) || !AnyItemExcluded(strPropName, strOldVal))
        {
            string strRes = "";
            string[] arrsSrc = strNewVal.Split(new Char[] { ',' });

            for (int i = 0; i < arrsSrc.Length; ++i)
            {
                if (!(String.IsNullOrEmpty(arrsSrc[i].Trim()) || AnyItemExcluded(strPropName, arrsSrc[i].Trim())))
                {
                    strRes = strRes + arrsSrc[i].Trim() + ", ";
                }
            }
            if (strRes.EndsWith(", "))
                strRes = strRes.Remove(strRes.Length - 2);

            if (strPropName.Equals(FSCRLib.fsCollectionHelper.strProt, StringComparison.OrdinalIgnoreCase) && strRes.Trim() == string.Empty)
                strRes = AD_Utils.ATTR_VAL_NOT_DEFINED;

            strNewVal = strRes;

            arrsSrc = strOldVal.Split(new Char[] { ',' });
            strRes = "";

            for (int i = 0; i < arrsSrc.Length; ++i)
            {
                if (!(String.IsNullOrEmpty(arrsSrc[i].Trim()) || AnyItemExcluded(strPropName, arrsSrc[i].Trim())))
                {
                    strRes = strRes + arrsSrc[i].Trim() + ", ";
                }
            }
            if (strRes.EndsWith(", "))
                strRes = strRes.Remove(strRes.Length - 2);

            if (strPropName.Equals(FSCRLib.fsCollectionHelper.strProt, StringComparison.OrdinalIgnoreCase) && strRes.Trim() == string.Empty)
                strRes = AD_Utils.ATTR_VAL_NOT_DEFINED;

            strOldVal = strRes;

            return strNewVal == strOldVal;
        }

        return true;
    }

    /// <summary>
    /// If there is only one '#', objectPath is everything after it. Otherwise objectPath becomes
    /// the guid, and the segments after the second '#' are split on '#' into "label~value" pairs. A
    /// pair without exactly one '~' is ignored. For example, "G#P#a~1#b~2" gives objectPath "G" and
    /// properties a→"1" and b→"2".
    /// </summary>
    public void Parse()
    {
        properties = new Hashtable();
        objectPath = string.Empty;

        int idx = fullPath.IndexOf('#');

        if (idx == -1)
            return;

        ++idx;

        int idxEnd = fullPath.IndexOf('#', idx);

        if (idxEnd == -1)
        {
            objectPath = fullPath.Substring(idx);
            return;
        }

        ++idxEnd;
        objectPath = objectGuid;

        string strAttrs = fullPath.Substring(idxEnd);
        string[] arrAttrs = strAttrs.Split('#');

        foreach (string sAttr in arrAttrs)
        {
            if (sAttr.Length <= 0)
                continue;

            string[] arrVl = sAttr.Split('~');

            if (arrVl.Length != 2)
                continue;

            ObjectAttribute ca = new ObjectAttribute(arrVl[0], arrVl[1]);

            properties[ca.Label] = ca;

            if (ca.Label.CompareTo(StringTable.GetString(1212696688)) == 0)
            {
                // For these labels, only the last ';'-separated part of the value is kept.
                string[] arrParts = arrVl[1].Split(';');
                objectType = arrParts[arrParts.Length - 1];
            }
            else if (ca.Label.CompareTo(StringTable.GetString(1212696678)) == 0)
            {
                string[] arrParts = arrVl[1].Split(';');
                // Doubled backslashes are collapsed before unescaping.
                localObjectPath = AD_Utils.UnescapeString(arrParts[arrParts.Length - 1].Replace("\\\\", "\\"));
            }
            else if (ca.Label.CompareTo("uSNChanged") == 0)
            {
                objectOwner = ca.Value.ToString();
            }
        }

        if (properties.Contains("whenChanged"))
        {
            whenChanged = ((ObjectAttribute)properties["whenChanged"]).Value;
        }
    }

    /// <summary>
    /// Does nothing when the two full lines are equal ignoring case. Both objects must already be
    /// parsed. Every difference goes into one change: a property that is changed, missing in the
    /// new snapshot (empty marker on the new side), or only in the new snapshot (empty marker on
    /// the old side). The change is added only if it keeps details after filtering and passes
    /// IsReportable.
    /// </summary>
    public void BuildChanges(ObjectPathInfo newInfo, FSChanges changes, Hashtable htContext)
    {
        if (fullPath.Equals(newInfo.fullPath, StringComparison.OrdinalIgnoreCase))
            return;

        FSChangeElem change = new FSChangeElem();
        FSChangeDetails det;

        foreach (DictionaryEntry entry in properties)
        {
            ObjectAttribute oldMember = (ObjectAttribute)entry.Value;

            if (newInfo.properties.Contains(oldMember.Label))
            {
                ObjectAttribute newMember = (ObjectAttribute)newInfo.properties[oldMember.Label];
                string strOldVal = string.Empty;
                string strNewVal = string.Empty;
                bool bMulti = false;

                // CompareAndMerge decides whether the values differ and supplies the old and new
                // values to display.
                if (!oldMember.CompareAndMerge(newMember, ref strOldVal, ref strNewVal, ref bMulti))
                {
                    change.ctChangeType = ChangeType.Modified;
                    change.strObjectPath = objectPath;
                    change.strObjectType = objectType;
                    change.strObjectPath_Local = localObjectPath;
                    change.WhenChanged = newInfo.GetWhenChanged();
                    change.SecurityDescriptor = newInfo.GetSecurityDescriptor();
                    change.strObjectGuid = newInfo.objectGuid;

                    det = new FSChangeDetails();
                    det.strPropName = oldMember.Label;
                    det.strOldVal_Full = oldMember.Value;
                    det.strOldVal = strOldVal;
                    det.strNewVal = strNewVal;
                    det.bMulti = bMulti;
                    det.WhenChanged = newInfo.GetWhenChanged();
                    change.arrDetails.Add(det);
                }

                // Marks the property as matched, so the loop over new properties skips it.
                newMember.Modified = true;
            }
            else
            {
                change.ctChangeType = ChangeType.Modified;
                change.strObjectPath = objectPath;
                change.strObjectType = objectType;
                change.strObjectPath_Local = localObjectPath;
                change.WhenChanged = newInfo.GetWhenChanged();
                change.SecurityDescriptor = newInfo.GetSecurityDescriptor();
                change.strObjectGuid = newInfo.objectGuid;

                det = new FSChangeDetails();
                det.strPropName = oldMember.Label;
                det.strOldVal_Full = oldMember.Value;
                det.strOldVal = oldMember.Value;
                det.strNewVal = StringTable.GetString(1212696661);
                det.bNewEmpty = true;
                det.WhenChanged = newInfo.GetWhenChanged();
                change.arrDetails.Add(det);
            }
        }

        foreach (DictionaryEntry entry in newInfo.properties)
        {
            ObjectAttribute newMember = (ObjectAttribute)entry.Value;

            if (newMember.Modified)
                continue;

            // One label, compared in lowercase, is never reported as added.
            if (newMember.Label.ToLower().CompareTo(StringTable.GetString(1212696641)) == 0)
                continue;

            change.ctChangeType = ChangeType.Modified;
            change.strObjectPath = objectPath;
            change.strObjectType = objectType;
            change.strObjectPath_Local = localObjectPath;
            change.WhenChanged = newInfo.GetWhenChanged();
            change.SecurityDescriptor = newInfo.GetSecurityDescriptor();
            change.strObjectGuid = newInfo.objectGuid;

            det = new FSChangeDetails();
            det.strPropName = newMember.Label;
            det.strOldVal_Full = StringTable.GetString(1212696661);
            det.strOldVal = StringTable.GetString(1212696661);
            det.bOldEmpty = true;
            det.strNewVal = newMember.Value;
            det.WhenChanged = newInfo.GetWhenChanged();
            change.arrDetails.Add(det);
        }

        if (change.arrDetails.Count > 0)
        {
            if (FilterChangeDetails(ref change) && IsReportable(change))
            {
                changes.changes.Add(change);
            }
        }
    }

    /// <summary>
    /// Returns false, and so suppresses the whole change, if any one detail has that particular
    /// property, old value and new value, each compared in lowercase.
    /// </summary>
    private bool IsReportable(FSChangeElem change)
    {
        bool bRet = true;

        for (int i = 0; i < change.arrDetails.Count; i++)
        {
            FSChangeDetails det = (FSChangeDetails)change.arrDetails[i];

            bRet = !(det.strPropName.ToLower() == StringTable.GetString(1212696624)) ||
                !(det.strOldVal.ToLower() == StringTable.GetString(1212696614)) ||
                !(det.strNewVal.ToLower() == StringTable.GetString(1212707424));

            if (!bRet)
                break;
        }

        return bRet;
    }

    /// <summary>
    /// Keeps the details that are not excluded and whose values still differ after cleaning.
    /// Returns true for any change that is not a Modified Share, even if it is left empty. An
    /// exception ends filtering and the method returns true.
    /// </summary>
    private bool FilterChangeDetails(ref FSChangeElem change)
    {
        bool bRet = true;

        try
        {
            ArrayList arrF = new ArrayList();
            FSChangeDetails detWhenChanged = null;

            for (int i = 0; i < change.arrDetails.Count; i++)
            {
                FSChangeDetails det = (FSChangeDetails)change.arrDetails[i];

                // The whenChanged detail is saved before filtering, because filtering may remove
                // it.
                if (det.strPropName == "whenChanged")
                    detWhenChanged = det;

                if (!IsExcluded(det.strPropName) && !FilterExcludedValues(det.strPropName, ref det.strNewVal, ref det.strOldVal))
                    arrF.Add(det);
            }

            change.arrDetails = arrF;

            if (change.strObjectType != DetailsType.Share.ToString() || change.ctChangeType != ChangeType.Modified)
                return true;

            // A Modified Share left with no details gets its whenChanged detail back so it is
            // still reported. If there was none, it is rejected.
            if (change.arrDetails.Count == 0)
            {
                if (detWhenChanged == null)
                    return false;

                change.arrDetails.Add(detWhenChanged);
            }
        }
        catch (Exception)
        {
        }

        return bRet;
    }
}
