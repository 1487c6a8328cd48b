// Stand-in for the Windows Task Scheduler (NetWrixLib.TaskScheduler): the scheduled tasks are kept in
// ScheduledTasks.txt in the HostSettings folder, one task a line: name, a tab, its command-line parameters.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace NetWrixLib.TaskScheduler
{
	public static class CScheduledTaskMaster
	{
		private static string jobName = string.Empty;

		public static string JobName
		{
			get { return jobName; }
		}

		public static void SetJobName(string name)
		{
			jobName = name;
		}

		public static string GetCmdLineParameters()
		{
			string parameters;
			return ScheduledTasks.Read().TryGetValue(jobName, out parameters) ? parameters : string.Empty;
		}

		public static void SetCmdLineParameters(string parameters)
		{
			Dictionary<string, string> tasks = ScheduledTasks.Read();
			tasks[jobName] = parameters;
			ScheduledTasks.Write(tasks);
		}

		public static string GetReportWarningNoSnapshots()
		{
			return "No snapshots are available yet: a report needs at least two snapshots of a server. Run the scheduled task \"" + jobName + "\" to take them.";
		}

		// The schedule pages: the task is kept with its parameters; returns whether it is scheduled.
		public static bool ShowPages()
		{
			if (!ScheduledTasks.Read().ContainsKey(jobName))
				SetCmdLineParameters(string.Empty);
			MessageBox.Show("The task \"" + jobName + "\" is scheduled; its parameters are kept in " + ScheduledTasks.FilePath + ".", jobName);
			return true;
		}
	}

	public class ScheduledTasks : IDisposable
	{
		public static string FilePath
		{
			get { return Path.Combine(HostSettings.Folder, "ScheduledTasks.txt"); }
		}

		internal static Dictionary<string, string> Read()
		{
			Dictionary<string, string> tasks = new Dictionary<string, string>();
			if (File.Exists(FilePath))
				foreach (string line in File.ReadAllLines(FilePath))
				{
					int tab = line.IndexOf('\t');
					if (tab > 0)
						tasks[line.Substring(0, tab)] = line.Substring(tab + 1);
				}
			return tasks;
		}

		internal static void Write(Dictionary<string, string> tasks)
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> task in tasks)
				lines.Add(task.Key + "\t" + task.Value);
			File.WriteAllLines(FilePath, lines.ToArray());
		}

		public string[] GetTaskNames()
		{
			return new List<string>(Read().Keys).ToArray();
		}

		public void Dispose()
		{
		}
	}
}
