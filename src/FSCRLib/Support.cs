/*
 * Shared helpers for the rest of the program. They cover the full-version flag and the snapshot
 * extension, the fixed folder names that FSSnapFunctions builds snapshot paths from, a trace
 * filter configured from the application settings, a lock file that keeps one run at a time, and a
 * serializable set of agent settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FSCRLib
{
	public static class Globals
	{
		public static bool m_bFullVersion;
		public static string AgentProductName = "FSCR";

		public static string DumpFileExt()
		{
			return FSSnapFunctions.GetSnapshotFileExt();
		}
	}

	public static class fsCollectionHelper
	{
		// The property that carries a share's or folder's permissions.
		public static string strProt = "Permissions";
	}

	public static class Funcs
	{
		public static string Combine(string a, string b)
		{
			return Path.Combine(a, b);
		}

		/// <summary>
		/// Snapshots are kept under Changes\&lt;profile&gt;\&lt;server&gt; in the save path, and
		/// Default stands in for an empty profile name.
		/// </summary>
		public static string GetChangesName()
		{
			return "Changes";
		}

		public static string GetOneMOName()
		{
			return "Default";
		}

		public static FileVersionInfo GetVersion()
		{
			return FileVersionInfo.GetVersionInfo(typeof(Funcs).Assembly.Location);
		}

		public static Image GetTriangleBitmap()
		{
			return new Bitmap(8, 8);
		}

		// Snapshot files are removed once compared unless the task keeps history.
		public static bool NeedRemoveFscrDumps()
		{
			// Reads AppStartup.TaskConfig, so the task must be loaded first.
			return !AppStartup.TaskConfig.bSaveHistory;
		}

		public static string RemoveTrailingSlash(string path)
		{
			// Strips every trailing backslash and slash: C:\data\\ gives C:\data and C:\ gives C:,
			// while null stays null.
			return path == null ? null : path.TrimEnd('\\', '/');
		}
	}

	/// <summary>
	/// Trace level and access-warning limit: the TraceLevel and AccessErrorLimit settings of FSCR.exe.config.
	/// </summary>
	public static class Tracer
	{
		public enum Level
		{
			ERROR = 1,
			INFO = 3
		}

		/// <summary>
		/// A message passes when its level number is at most TraceLevel: 3 lets both ERROR and INFO
		/// through, 1 lets only ERROR through, and 0 lets nothing through.
		/// </summary>
		public static int TraceLevel = (int)Level.INFO;
		public static int AccessErrorLimit = 100;

		public static void InitFromRegistry()
		{
			string level = System.Configuration.ConfigurationManager.AppSettings["TraceLevel"];
			string limit = System.Configuration.ConfigurationManager.AppSettings["AccessErrorLimit"];
			if (!string.IsNullOrEmpty(level))
				TraceLevel = int.Parse(level);
			if (!string.IsNullOrEmpty(limit))
				AccessErrorLimit = int.Parse(limit);
		}

		public static void TraceInfo(Level level, string message)
		{
			if ((int)level > TraceLevel)
				return;
			if (level == Level.ERROR)
				Trace.TraceError(message);
			else
				Trace.TraceInformation(message);
		}

		public static void TraceFormatInfo(string format, params object[] args)
		{
			TraceInfo(Level.INFO, string.Format(format, args));
		}
	}

	/// <summary>
	/// Keeps one audit run at a time: a lock file in the configuration folder while a run goes on.
	/// </summary>
	public class Watcher
	{
		private static readonly Watcher watcher = new Watcher();
		private FileStream lockFile;

		public static Watcher GetWatcher()
		{
			return watcher;
		}

		public bool IsStarted
		{
			get { return lockFile != null; }
		}

		public void Start(CTaskInfo task, bool interactive)
		{
			Directory.CreateDirectory(task.strLocalSavePath);
			// FileShare.None makes a second open of run.lock fail with an IOException while a run
			// holds it. DeleteOnClose removes the file once the handle is closed.
			lockFile = new FileStream(Path.Combine(task.strLocalSavePath, "run.lock"), FileMode.Create, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose);
		}

		public void Stop()
		{
			// Needs a prior Start, because lockFile is null otherwise.
			lockFile.Dispose();
			lockFile = null;
		}
	}

	public class ScheduleTaskNames : sessioninterfaces.IScheduleTasksNames
	{
		public string LongTaskNameSuffix
		{
			get { return " Job"; }
		}
	}

	[Serializable]
	public class FSAgentConfig
	{
		public List<string> shares = new List<string>();
		public int TraceLevel;
		public int AccessErrorLimit;
		public CTaskInfo.ProcessingMode procMode;
		public bool ifv;
	}
}
