// Stand-in for the data classes of the maker's NetWrixLib.DataBase library (changes, change details, accesses),
// and for its SQL Server part (DB_Utils, DBSaver): the store is a folder that ConfigureDB sets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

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

	// Saves a step's changes (with their details) and accesses to the store folder of the product and profile:
	// one text file a step, <server>_<time>.txt, one line a change, a detail or an access, tab-separated.
	public class DBSaver
	{
		public ProgressBarF pbar;

		public void SaveToDB(FSObjectDBSave data, DateTime time, int workerLimit, string productAndProfile, string serverName)
		{
			string folder = DB_Utils.GetStoreFolder(productAndProfile);
			if (folder == null)
				throw new InvalidOperationException("No database store is configured for " + productAndProfile + ".");
			Directory.CreateDirectory(folder);
			string server = Path.GetFileNameWithoutExtension(serverName ?? string.Empty);
			List<string> lines = new List<string>();
			int total = (data.fschanges == null ? 0 : data.fschanges.changes.Count) + (data.fsaccess == null ? 0 : data.fsaccess.changes.Count);
			if (pbar != null)
			{
				pbar.min = 0;
				pbar.max = Math.Max(total, 1);
			}
			if (data.fschanges != null)
				foreach (FSChangeElem change in data.fschanges.changes)
				{
					lines.Add(string.Join("\t", new string[] { "Change", time.ToString("s"), server, change.ctChangeType.ToString(), change.strObjectType, change.strObjectPath, change.WhenChanged }));
					foreach (FSChangeDetails detail in change.arrDetails)
						lines.Add(string.Join("\t", new string[] { "Detail", time.ToString("s"), server, detail.strPropName, detail.strOldVal, detail.strNewVal }));
					Progress(lines.Count, total);
				}
			if (data.fsaccess != null)
				foreach (FSAccessElem access in data.fsaccess.changes)
				{
					lines.Add(string.Join("\t", new string[] { "Access", time.ToString("s"), server, access.etEventType.ToString(), access.strObjectPath, access.WhoChanged }));
					Progress(lines.Count, total);
				}
			File.WriteAllLines(Path.Combine(folder, server + "_" + time.ToString("yyyyMMddHHmmss") + ".txt"), lines.ToArray());
		}

		private void Progress(int done, int total)
		{
			if (pbar != null)
				pbar.ShowProgress(Math.Min(done, total), "Saving to the database: " + Math.Min(done, total) + " of " + total);
		}
	}
}

namespace NetWrixLib
{
	using System.Windows.Forms;

	// The store settings are kept in Databases.txt of the HostSettings folder, one store a line: the product and
	// profile key, a tab, the store folder, a tab, 1 when the audit archive is on.
	public static class DB_Utils
	{
		public static string UncompatibleDB = string.Empty;

		public static string SettingsPath
		{
			get { return Path.Combine(HostSettings.Folder, "Databases.txt"); }
		}

		private static string Key(string jobAndProfile)
		{
			return jobAndProfile.Replace('\\', ';');
		}

		private static string[] Read(string jobAndProfile)
		{
			if (File.Exists(SettingsPath))
				foreach (string line in File.ReadAllLines(SettingsPath))
				{
					string[] parts = line.Split('\t');
					if (parts.Length == 3 && parts[0] == Key(jobAndProfile))
						return parts;
				}
			return null;
		}

		public static string GetStoreFolder(string jobAndProfile)
		{
			string[] settings = Read(jobAndProfile);
			return settings == null ? null : settings[1];
		}

		public static void SetStore(string jobAndProfile, string folder, bool archive)
		{
			List<string> lines = new List<string>();
			if (File.Exists(SettingsPath))
				foreach (string line in File.ReadAllLines(SettingsPath))
					if (!line.StartsWith(Key(jobAndProfile) + "\t"))
						lines.Add(line);
			lines.Add(Key(jobAndProfile) + "\t" + folder + "\t" + (archive ? "1" : "0"));
			File.WriteAllLines(SettingsPath, lines.ToArray());
		}

		// Passes only when a store is set and its folder can be written.
		public static bool CheckDBVersionBeforeSaveProductChanges(string dbType, string jobAndProfile, int workerLimit)
		{
			string folder = GetStoreFolder(jobAndProfile);
			if (string.IsNullOrEmpty(folder))
			{
				UncompatibleDB = "No database store is configured: press DB Setting to set it.";
				return false;
			}
			try
			{
				Directory.CreateDirectory(folder);
				string probe = Path.Combine(folder, ".probe");
				File.WriteAllText(probe, string.Empty);
				File.Delete(probe);
			}
			catch (Exception e)
			{
				UncompatibleDB = "The database store " + folder + " cannot be written: " + e.Message;
				return false;
			}
			UncompatibleDB = string.Empty;
			return true;
		}

		public static void ConfigureDB(string dbType, string jobAndProfile, bool flag, int workerLimit, int ioLimit, IWin32Window owner)
		{
			string[] settings = Read(jobAndProfile);
			using (Form dialog = new Form())
			{
				dialog.Text = "Database settings";
				dialog.ClientSize = new System.Drawing.Size(420, 120);
				dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
				Label label = new Label();
				label.SetBounds(12, 12, 396, 18);
				label.Text = "Store folder:";
				TextBox folder = new TextBox();
				folder.SetBounds(12, 32, 396, 20);
				folder.Text = settings == null ? string.Empty : settings[1];
				CheckBox archive = new CheckBox();
				archive.SetBounds(12, 58, 300, 20);
				archive.Text = "Audit archive on";
				archive.Checked = settings != null && settings[2] == "1";
				Button ok = new Button();
				ok.SetBounds(246, 86, 78, 26);
				ok.Text = "OK";
				ok.DialogResult = DialogResult.OK;
				Button cancel = new Button();
				cancel.SetBounds(330, 86, 78, 26);
				cancel.Text = "Cancel";
				cancel.DialogResult = DialogResult.Cancel;
				dialog.Controls.AddRange(new Control[] { label, folder, archive, ok, cancel });
				dialog.AcceptButton = ok;
				dialog.CancelButton = cancel;
				if (dialog.ShowDialog(owner) == DialogResult.OK && folder.Text.Trim().Length > 0)
					SetStore(jobAndProfile, folder.Text.Trim(), archive.Checked);
			}
		}

		public static bool GetAREnabled(string dbTypeOrKey, string jobAndProfile)
		{
			string[] settings = Read(jobAndProfile);
			return settings != null && settings[2] == "1";
		}

		public static string GetDBReportManager(string productKey, string jobAndProfile)
		{
			return GetStoreFolder(jobAndProfile) ?? string.Empty;
		}
	}
}
