// Stand-in for the maker's event collector (EventCollectorLib and CollectEngineLib, COM servers on Windows) and for
// its event repository (RepositoryLib): event records are text files in the repository folder.
using System;
using System.Collections.Generic;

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
	public static class Repository
	{
		public static List<string> GetEventLogNames(string folder, DateTime from, DateTime to)
		{
			throw new NotImplementedException("Repository.GetEventLogNames: the event repository stand-in (issue 6)");
		}

		public static void ParseEventFileName(string fileName, out string replDN, out string ouConstruct, out uint replTick, out DateTime time, out uint seqNum, out DateTime timeUsn)
		{
			throw new NotImplementedException("Repository.ParseEventFileName: the event repository stand-in (issue 6)");
		}

		public static DateTime ParseFileName(string fileName)
		{
			throw new NotImplementedException("Repository.ParseFileName: the event repository stand-in (issue 6)");
		}

		public static void ManageOldEvents2(string folder, DateTime olderThan)
		{
			throw new NotImplementedException("Repository.ManageOldEvents2: the event repository stand-in (issue 6)");
		}
	}
}
