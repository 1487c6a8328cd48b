// Stand-in for the maker's sessioninterfaces library: the session providers, the configuration repository folder,
// the evaluation start page, and the Changes Manager's store of FSObjects files (binary-serialised).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace sessioninterfaces
{
	public enum eSessionProvider
	{
		FileSystem,
		NetWrix,
		ChangesManager
	}

	public interface IScheduleTasksNames
	{
		string LongTaskNameSuffix { get; }
	}

	public static class Repository
	{
		// The configuration repository: the RepositoryFolder setting of FSCR.exe.config, or a folder under the
		// HostSettings folder, one for each edition.
		public static string GetConfigurationRepositary(bool fullVersion)
		{
			string folder = System.Configuration.ConfigurationManager.AppSettings["RepositoryFolder"];
			if (string.IsNullOrEmpty(folder))
				folder = Path.Combine(NetWrixLib.HostSettings.Folder, fullVersion ? "Repository" : "RepositoryFree");
			Directory.CreateDirectory(folder);
			return folder;
		}
	}

	// Stand-in for the evaluation start page: a window with the product's getting-started text.
	public class NMCEnterprise : Form
	{
		public NMCEnterprise()
		{
			Text = "File Server Change Reporter - Getting started";
			ClientSize = new System.Drawing.Size(480, 200);
			Label text = new Label();
			text.Dock = DockStyle.Fill;
			text.Padding = new Padding(12);
			text.Text = "Welcome to the evaluation of File Server Change Reporter." + Environment.NewLine + Environment.NewLine +
				"1. Open the task console and add the file servers to audit." + Environment.NewLine +
				"2. Set the e-mail settings and the schedule." + Environment.NewLine +
				"3. Each scheduled run e-mails the changes since the previous run.";
			Controls.Add(text);
		}
	}
}

namespace sessioninterfaces.ChangesManager
{
	// The changes of one step are kept beside the snapshot they were found in: SaveChanges(data, "<name>") writes
	// "<name>.changes", where "<name>" is the snapshot's file name, the time (UTC, yyyyMMddHHmmss) and extension.
	public class ChangesManager
	{
		private const string TimeFormat = "yyyyMMddHHmmss";
		private const string Suffix = ".changes";
		private readonly string folder;

		public ChangesManager(string folder, eSessionProvider provider)
		{
			this.folder = folder;
		}

		public string ConstructChangesFileName(DateTime time, string extension)
		{
			return time.ToString(TimeFormat, CultureInfo.InvariantCulture) + "." + extension.TrimStart('.');
		}

		public List<DateTime> GetAvailableChanges(string changesFolder, string extension)
		{
			List<DateTime> dates = new List<DateTime>();
			if (!Directory.Exists(changesFolder))
				return dates;
			foreach (string file in Directory.GetFiles(changesFolder, "*." + extension.TrimStart('.') + Suffix))
			{
				DateTime time;
				string name = Path.GetFileName(file);
				if (name.Length > TimeFormat.Length && DateTime.TryParseExact(name.Substring(0, TimeFormat.Length), TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out time))
					dates.Add(time);
			}
			dates.Sort();
			return dates;
		}

		public List<DateTime> GetfromDatetoDateChanges(List<DateTime> dates, DateTime from, DateTime to)
		{
			return dates.FindAll(delegate (DateTime d) { return d >= from && d <= to; });
		}

		public void SaveChanges<T>(T data, string fileName)
		{
			using (FileStream stream = File.Create(Path.Combine(folder, fileName + Suffix)))
				new BinaryFormatter().Serialize(stream, data);
		}

		public T ReadChanges<T>(string fileName)
		{
			using (FileStream stream = File.OpenRead(Path.Combine(folder, fileName + Suffix)))
				return (T)new BinaryFormatter().Deserialize(stream);
		}
	}
}
