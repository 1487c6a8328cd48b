// Stand-in for the maker's NetWrix.ChangeReporterProviderLib: the product codes, the command-line argument
// constants shared by the Change Reporter products, the scheduled-task name lookup, and the launcher of the
// Changes Manager program (not installed here).
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NetWrixLib;
using NetWrixLib.TaskScheduler;
using sessioninterfaces;

namespace NetWrix.ChangeReporterProviderLib
{
	public enum LicenseKind
	{
		None = 0,
		Evaluation,
		Commercial
	}

	public static class ProductConsts
	{
		public static string strOFRProductCode = "FSCR";
		public static string strOFRFreeProductCode = "FSCRFREE";
	}

	public static class Shared_Methods
	{
		public static string strConsoleMessageArg = "/console";
		public static string strCrSynchroThreadName = "/settings";
		public static string strConfSyncArg = "/export";
		public static string strCloseArg = "/analysis";
		public static string strCloseConsoleMsgArg = "/savetodb";
		public static string strCloseCRSynchroThreadArg = "/agent";
		public static string strCloseConfSyncArg = "/import";
		public static string strUpdateStartPageArg = "/startpage";
		public static string strShortcutStart = "/shortcut";
		public static string strCRDefaultPageName = "file-server-change-reporter";
		public static string strSpace = " ";
		public static string strSpacePlaceHolder = "#";

		// Finds the scheduled task of this job: realTaskName is the task that carries the long-task suffix, if one
		// is scheduled; the other tasks of the job are the conflicting ones. False when the lookup was cancelled.
		public static bool GetShedTaskRealName(bool taskBegun, IScheduleTasksNames names, string prefix, ref string realTaskName, out List<string> conflictingTasks, bool canceled, LicenseHelper license)
		{
			conflictingTasks = new List<string>();
			string job = prefix + CScheduledTaskMaster.JobName;
			using (ScheduledTasks tasks = new ScheduledTasks())
				foreach (string name in tasks.GetTaskNames())
				{
					if (name == job + names.LongTaskNameSuffix)
						realTaskName = name;
					else if (name != job && name.StartsWith(job, StringComparison.OrdinalIgnoreCase))
						conflictingTasks.Add(name);
				}
			return !canceled;
		}

		// The Changes Manager program is not installed here: says so and returns 0.
		public static int Run_NCRM(eSessionProvider provider)
		{
			MessageBox.Show("The Changes Manager is not installed on this computer.", "Changes Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
			return 0;
		}
	}
}
