// Stand-in for the maker's event collector (EventCollectorLib and CollectEngineLib, COM servers on Windows) and for
// its event repository (RepositoryLib): event records are text files in the repository folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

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

	public class TaskConfigClass : ITaskConfig
	{
		public void SetLoadFromEvtFile(string path) { throw new NotImplementedException("TaskConfigClass: the collect-engine stand-in (issue 6)"); }
		public void SetSavePath(string path) { throw new NotImplementedException("TaskConfigClass: the collect-engine stand-in (issue 6)"); }
		public void SetEventLog(string log) { throw new NotImplementedException("TaskConfigClass: the collect-engine stand-in (issue 6)"); }
		public void SetLastPosition(uint position, uint count) { throw new NotImplementedException("TaskConfigClass: the collect-engine stand-in (issue 6)"); }
		public void SetFilter(string filter) { throw new NotImplementedException("TaskConfigClass: the collect-engine stand-in (issue 6)"); }
		public string Commit() { throw new NotImplementedException("TaskConfigClass: the collect-engine stand-in (issue 6)"); }
	}

	public class TaskResultClass : ITaskResult
	{
		public void Init(string result) { throw new NotImplementedException("TaskResultClass: the collect-engine stand-in (issue 6)"); }
		public string Warning { get { throw new NotImplementedException("TaskResultClass (issue 6)"); } }
		public string ErrorText { get { throw new NotImplementedException("TaskResultClass (issue 6)"); } }
		public int ErrorCode { get { throw new NotImplementedException("TaskResultClass (issue 6)"); } }
		public string EventFileName { get { throw new NotImplementedException("TaskResultClass (issue 6)"); } }
	}
}

namespace CollectEngineLib
{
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
			throw new NotImplementedException("CollectEngineClass: the collect-engine stand-in (issue 6)");
		}
	}
}

namespace RepositoryLib
{
	// The event repository: one event file a collection from a server, named <server>_<yyyyMMddHHmmss>_<seq>.evt
	// (time in UTC), beside the server's snapshots; one event record a line.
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
				foreach (string file in Directory.GetFiles(folder, "*.evt"))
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
			foreach (string file in Directory.GetFiles(folder, "*.evt"))
				if (ParseFileName(file) <= upTo)
					File.Delete(file);
		}
	}
}
