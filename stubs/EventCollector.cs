// Stand-in for the maker's event collector (EventCollectorLib and CollectEngineLib, COM servers on Windows) and for
// its event repository (RepositoryLib): event records are text files in the repository folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace EventCollectorLib
{
	public interface ITaskConfig
	{
		void SetLoadFromEvtFile(string path);
		void SetSavePath(string path);
		void SetEventLog(string log);
		void SetLastPosition(uint position, uint count);
		void SetFilter(string filter);
		string Commit();
	}

	public interface ITaskResult
	{
		void Init(string result);
		string Warning { get; }
		string ErrorText { get; }
		int ErrorCode { get; }
		string EventFileName { get; }
	}

	// A collect task: its settings as name=value lines.
	public class TaskConfigClass : ITaskConfig
	{
		private readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public void SetLoadFromEvtFile(string path) { values["Load"] = path; }
		public void SetSavePath(string path) { values["Save"] = path; }
		public void SetEventLog(string log) { values["Log"] = log; }
		public void SetLastPosition(uint position, uint count) { values["Position"] = position + "," + count; }
		public void SetFilter(string filter) { values["Filter"] = filter; }

		public string Commit()
		{
			return Lines.Write(values);
		}
	}

	public class TaskResultClass : ITaskResult
	{
		private Dictionary<string, string> values = new Dictionary<string, string>();

		public void Init(string result) { values = Lines.Read(result); }
		public string Warning { get { return Lines.Get(values, "Warning"); } }
		public string ErrorText { get { return Lines.Get(values, "ErrorText"); } }
		public int ErrorCode { get { return int.Parse(Lines.Get(values, "ErrorCode")); } }
		public string EventFileName { get { return Lines.Get(values, "EventFileName"); } }
	}

	internal static class Lines
	{
		public static string Write(Dictionary<string, string> values)
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, string> value in values)
				text.Append(value.Key).Append('=').Append(value.Value).Append('\n');
			return text.ToString();
		}

		public static Dictionary<string, string> Read(string text)
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			foreach (string line in text.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = line.IndexOf('=');
				values[line.Substring(0, eq)] = line.Substring(eq + 1);
			}
			return values;
		}

		public static string Get(Dictionary<string, string> values, string name)
		{
			string value;
			return values.TryGetValue(name, out value) ? value : string.Empty;
		}
	}
}

namespace CollectEngineLib
{
	using EventCollectorLib;

	public interface ICollectSession
	{
		string AddTask(string taskConfig);
		void Run(string taskId);
		string GetTaskResult(string taskId);
	}

	public interface ICollectEngine
	{
		ICollectSession CreateSession(string name, bool flag);
	}

	public class CollectEngineClass : ICollectEngine
	{
		public ICollectSession CreateSession(string name, bool flag)
		{
			return new CollectSession(name);
		}
	}

	// Runs its tasks: each keeps the records of its event file that the filter selects
	// ("EventID=<ids>;Mask=<access names>": the record's EVENTID is one of the ids and its ACCESSES or ACCESSMASK
	// names one of the accesses) and writes them to the save path as an event file of the session's server.
	internal sealed class CollectSession : ICollectSession
	{
		private readonly string server;
		private readonly List<Dictionary<string, string>> tasks = new List<Dictionary<string, string>>();
		private readonly Dictionary<string, string> results = new Dictionary<string, string>();

		public CollectSession(string server)
		{
			this.server = server;
		}

		public string AddTask(string taskConfig)
		{
			tasks.Add(Lines.Read(taskConfig));
			return (tasks.Count - 1).ToString();
		}

		public void Run(string name)
		{
			for (int i = 0; i < tasks.Count; i++)
				if (!results.ContainsKey(i.ToString()))
					results[i.ToString()] = RunTask(tasks[i]);
		}

		private static HashSet<string> Field(string filter, string name)
		{
			foreach (string part in filter.Split(';'))
				if (part.StartsWith(name + "="))
					return new HashSet<string>(part.Substring(name.Length + 1).Split(','));
			return new HashSet<string>();
		}

		private string RunTask(Dictionary<string, string> task)
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			string load = Lines.Get(task, "Load");
			if (!File.Exists(load))
			{
				result["ErrorCode"] = "2";
				result["ErrorText"] = "The event file " + load + " was not found.";
				return Lines.Write(result);
			}
			HashSet<string> ids = Field(Lines.Get(task, "Filter"), "EventID");
			HashSet<string> mask = Field(Lines.Get(task, "Filter"), "Mask");
			List<string> kept = new List<string>();
			foreach (string line in File.ReadAllLines(load))
			{
				Dictionary<string, string> record = new Dictionary<string, string>();
				foreach (string pair in line.Split(';'))
				{
					int eq = pair.IndexOf('=');
					if (eq > 0)
						record[pair.Substring(0, eq)] = pair.Substring(eq + 1);
				}
				string id, accesses, accessMask;
				record.TryGetValue("ACCESSES", out accesses);
				record.TryGetValue("ACCESSMASK", out accessMask);
				accesses += ";" + accessMask;
				if (record.TryGetValue("EVENTID", out id) && ids.Contains(id) && new List<string>(mask).Exists(delegate (string access) { return accesses.Contains(access); }))
					kept.Add(line);
			}
			string output = Path.Combine(Lines.Get(task, "Save"), RepositoryLib.Repository.EventFileName(server, DateTime.UtcNow, (uint)results.Count));
			File.WriteAllLines(output, kept.ToArray(), new UTF8Encoding(false));
			result["ErrorCode"] = "0";
			result["EventFileName"] = output;
			if (kept.Count == 0)
				result["Warning"] = "No event of " + load + " matched the filter.";
			return Lines.Write(result);
		}

		public string GetTaskResult(string taskId)
		{
			return results[taskId];
		}
	}
}

namespace RepositoryLib
{
	// The event repository: one event file a collection from a server, named <server>_<yyyyMMddHHmmss>_<seq>.evt
	// (time in UTC), beside the server's snapshots; one event record a line, KEY=value pairs separated by ';' as
	// ChangeRecord reads them (EVENTID, TYPE, TIME in UTC, USER as DOMAIN\user, OBJECTNAME as the local path on the
	// server, ACCESSES, SIZE ...).
	public static class Repository
	{
		private const string TimeFormat = "yyyyMMddHHmmss";

		public static string EventFileName(string server, DateTime time, uint seqNum)
		{
			return server + "_" + time.ToUniversalTime().ToString(TimeFormat, CultureInfo.InvariantCulture) + "_" + seqNum + ".evt";
		}

		public static List<string> GetEventLogNames(string folder, DateTime from, DateTime to)
		{
			List<string> names = new List<string>();
			if (Directory.Exists(folder))
				foreach (string file in Directory.GetFiles(folder, "*_*_*.evt"))
				{
					DateTime time = ParseFileName(file);
					if (time > from && time <= to)
						names.Add(file);
				}
			names.Sort(StringComparer.Ordinal);
			return names;
		}

		public static void ParseEventFileName(string fileName, out string replDN, out string ouConstruct, out uint replTick, out DateTime time, out uint seqNum, out DateTime timeUsn)
		{
			string name = Path.GetFileNameWithoutExtension(fileName);
			int last = name.LastIndexOf('_');
			int middle = name.LastIndexOf('_', last - 1);
			replDN = name.Substring(0, middle);
			ouConstruct = string.Empty;
			replTick = 0;
			time = ParseTime(name.Substring(middle + 1, last - middle - 1));
			seqNum = uint.Parse(name.Substring(last + 1));
			timeUsn = time;
		}

		private static DateTime ParseTime(string text)
		{
			return DateTime.ParseExact(text, TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
		}

		// The time of a snapshot (<time>.<ext>) or of an event file.
		public static DateTime ParseFileName(string fileName)
		{
			string name = Path.GetFileName(fileName);
			if (name.EndsWith(".evt", StringComparison.OrdinalIgnoreCase))
			{
				string replDN, ou;
				uint tick, seq;
				DateTime time, usn;
				ParseEventFileName(name, out replDN, out ou, out tick, out time, out seq, out usn);
				return time;
			}
			return ParseTime(name.Substring(0, TimeFormat.Length));
		}

		// Removes the event files up to the given time: their events are in the changes already.
		public static void ManageOldEvents2(string folder, DateTime upTo)
		{
			foreach (string file in Directory.GetFiles(folder, "*_*_*.evt"))
				if (ParseFileName(file) <= upTo)
					File.Delete(file);
		}
	}
}
