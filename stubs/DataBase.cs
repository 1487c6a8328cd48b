// Stand-in for the data classes of the maker's NetWrixLib.DataBase library (changes, change details, accesses),
// and for its SQL Server part (DB_Utils, DBSaver): the store is a folder that ConfigureDB sets.
using System;
using System.Collections;
using System.Collections.Generic;

namespace NetWrixLib.DataBase
{
	public enum ChangeType
	{
		Unknown = 0,
		Added,
		Removed,
		Modified
	}
}

namespace NetWrixLib.DataBase.FS
{
	using NetWrixLib.DataBase;

	public enum EventType
	{
		Unknown = 0,
		Success,
		Failure,
		Read,
		Share,
		Audit
	}

	public enum DetailsType
	{
		Share,
		Volume
	}

	[Serializable]
	public class FSChangeDetails
	{
		public string strPropName = string.Empty;
		public string strOldVal = string.Empty;
		public string strNewVal = string.Empty;
		public string strOldVal_Full = string.Empty;
		public bool bMulti;
		public bool bNewEmpty;
		public bool bOldEmpty;
		public string WhenChanged = string.Empty;
		public DateTime when;
		public string who = string.Empty;
	}

	[Serializable]
	public class FSChangeElem
	{
		public ChangeType ctChangeType;
		public EventType ctEventType;
		public string strObjectPath = string.Empty;
		public string strObjectPath_Local = string.Empty;
		public string strObjectType = string.Empty;
		public string strObjectGuid = string.Empty;
		public string SecurityDescriptor = string.Empty;
		public string DateCreated = string.Empty;
		public string WhenChanged = string.Empty;
		public DateTime when;
		public ArrayList arrDetails = new ArrayList();
	}

	[Serializable]
	public class FSAccessElem
	{
		public EventType etEventType;
		public string strObjectPath = string.Empty;
		public string strObjectPath_Local = string.Empty;
		public string strObjectType = string.Empty;
		public string WhoChanged = string.Empty;
		public Hashtable hWhenChanged = new Hashtable();

		public List<DateTime> GetWhenAccessedList()
		{
			List<DateTime> list = new List<DateTime>();
			foreach (object key in hWhenChanged.Keys)
				list.Add((DateTime)key);
			return list;
		}
	}

	[Serializable]
	public class FSChanges
	{
		public string strServerName = string.Empty;
		public int added;
		public int removed;
		public int modified;
		public ArrayList changes = new ArrayList();
	}

	[Serializable]
	public class FSAccesses
	{
		public ArrayList changes = new ArrayList();
	}

	[Serializable]
	public class FSObjects
	{
		public List<FSChangeElem> fso_changes;
		public List<FSAccessElem> fso_access;

		public FSObjects() : this(new List<FSChangeElem>(), new List<FSAccessElem>())
		{
		}

		public FSObjects(List<FSChangeElem> changes, List<FSAccessElem> accesses)
		{
			fso_changes = changes;
			fso_access = accesses;
		}
	}

	public class FSObjectDBSave
	{
		public FSChanges fschanges;
		public FSAccesses fsaccess;
	}

	public class DBSaver
	{
		public ProgressBarF pbar;

		public void SaveToDB(FSObjectDBSave data, DateTime time, int workerLimit, string productAndProfile, string serverName)
		{
			throw new NotImplementedException("DBSaver.SaveToDB: the folder-backed store (issue 9)");
		}
	}
}

namespace NetWrixLib
{
	using System.Windows.Forms;

	public static class DB_Utils
	{
		public static string UncompatibleDB = string.Empty;

		public static bool CheckDBVersionBeforeSaveProductChanges(string dbType, string jobAndProfile, int workerLimit)
		{
			throw new NotImplementedException("DB_Utils.CheckDBVersionBeforeSaveProductChanges: the folder-backed store (issue 9)");
		}

		public static void ConfigureDB(string dbType, string jobAndProfile, bool flag, int workerLimit, int ioLimit, IWin32Window owner)
		{
			throw new NotImplementedException("DB_Utils.ConfigureDB: the folder-backed store (issue 9)");
		}

		public static bool GetAREnabled(string dbTypeOrKey, string jobAndProfile)
		{
			throw new NotImplementedException("DB_Utils.GetAREnabled: the folder-backed store (issue 9)");
		}

		public static string GetDBReportManager(string productKey, string jobAndProfile)
		{
			throw new NotImplementedException("DB_Utils.GetDBReportManager: the folder-backed store (issue 9)");
		}
	}
}
