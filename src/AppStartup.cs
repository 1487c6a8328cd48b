/*
 * Starts the application. It sets up tracing, the thread pool, crash logging and the scheduler job
 * name, detects full or free edition, and builds the license helper. Then it picks one path from
 * the first command-line argument: known arguments open one of several forms or set background
 * mode, one special argument sets up a report export from positional arguments, and anything else
 * runs an audit through FsAuditRunner. The static fields hold state read afterwards (TaskConfig,
 * License, FullVersion, the licensed server count), so Main must run before GetProfileName or
 * GetLicenseCount return meaningful values. A finally block stops the shared Watcher on every
 * exit.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NetWrix.ChangeReporterProviderLib;

internal static class AppStartup
{
	#region Strings
	public	static  readonly string ProductName = MessageCaptions.GetProductName();
	public	static	readonly string JobName = MessageCaptions.GetJobName();
	#endregion

	#region Vars
	/// <summary>
	/// Stays null until Main builds it; ConfigureAbout and the server-count check dereference it,
	/// so they depend on Main having created it first.
	/// </summary>
	public static NetWrixLib.LicenseHelper License = null;
	/// <summary>
	/// Main only traces these two limits; the thread pool sizes it sets are the fixed numbers 10
	/// and 5.
	/// </summary>
	public static int DefaultWorkerLimit = 4;
	public static int DefaultIoLimit = 5;
	public static LicenseKind DefaultKind = default(LicenseKind);
	/// <summary>
	/// Set once in Main from the edition check and mirrored into FSCRLib.Globals.m_bFullVersion; it
	/// decides license checking, report sending, the compare-index mapping and the About product
	/// code.
	/// </summary>
	public static bool FullVersion = false;
	/// <summary>
	/// Loaded with defaults first, then overwritten by scheduler command-line parameters; Main
	/// passes it to the forms and to FsAuditRunner.
	/// </summary>
	public static FSCRLib.CTaskInfo TaskConfig = new FSCRLib.CTaskInfo();
	/// <summary>
	/// Becomes true only when, on the task-begun path, the first argument starts with
	/// Shared_Methods.strShortcutStart.
	/// </summary>
	public	static bool BackgroundMode = false;
	public	static string LongTaskName = string.Empty;
	/// <summary>
	/// Filled from License.licenseCount only for commercial licenses in the full version;
	/// int.TryParse leaves 0 when the text is not a number. Read through GetLicenseCount.
	/// </summary>
	private static int iCountOfNonEvaluationServersForAllUsersReport = 0;
	private static int userProfilesNumber = 0;
	/// <summary>
	/// Assigned from FSCRLib.Funcs.GetOneMOName only in the full version, so in the free version it
	/// stays empty.
	/// </summary>
	private static string strNumberedDbTableName = string.Empty;
	#endregion

	#region Main

	[STAThread]
	static void Main(string[] args)
	{
		// Becomes true when there are no arguments or the first argument is one of the seven mode
		// arguments; it decides whether errors are shown in message boxes.
		bool bTaskBegun = false;
		// Init tracing first 
		try
		{
			NetWrixLib.TraceHelper.InitTracing();
			System.Diagnostics.Trace.TraceInformation("");
			System.Diagnostics.Trace.TraceInformation("");
			System.Diagnostics.Trace.TraceInformation("========================================================");
			System.Diagnostics.Trace.TraceInformation("Main(string[] args): " + args);
			//  Init.
			NetWrixLib.CEventLog.SetSourceId(JobName);
			System.Diagnostics.Trace.TraceInformation("SetSourceId OK");
			// Initialize pool
			System.Threading.ThreadPool.SetMaxThreads(10, 10);
			System.Threading.ThreadPool.SetMinThreads(5, 5);
			System.Diagnostics.Trace.TraceInformation("ThreadPool.SetMin/MaxThreads OK");
			System.Diagnostics.Trace.TraceInformation("ADAccess=" + DefaultWorkerLimit.ToString() + "; NTFSAccess=" + DefaultIoLimit.ToString());
			// Exceptions handling
			AppDomain.CurrentDomain.UnhandledException += new System.UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
			System.Windows.Forms.Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
			System.Diagnostics.Trace.TraceInformation("Added ThreadPool Exceptions Handlers OK");
			//  Read taskname for scheduling.
			string[] mergedTaskNames = new string[] { "Information Changer Server Job" };
			NetWrixLib.TaskScheduler.CScheduledTaskMaster.SetJobName(JobName);
			System.Diagnostics.Trace.TraceInformation("Task name for scheduling OK");
			// Defaults are loaded before anything else touches TaskConfig, so later parsing only
			// overrides what the command line supplies.
			TaskConfig.DefaultLoad();

			// If reading trace settings from the registry throws, the catch traces the error and
			// continues with the tracer's default levels instead of aborting startup.
			try
			{
				FSCRLib.Tracer.InitFromRegistry();
				System.Diagnostics.Trace.TraceInformation("Tracing level=" + FSCRLib.Tracer.TraceLevel + "; Limit for AD attributes Access Warnings=" + FSCRLib.Tracer.AccessErrorLimit);
			}
			catch (System.Exception e1)
			{
				System.Diagnostics.Trace.TraceInformation("Error retrieving trace information. | " + e1.ToString());
				System.Diagnostics.Trace.TraceInformation("Tracing level by default=" + FSCRLib.Tracer.TraceLevel + "; Limit for AD attributes Access Warnings=" + FSCRLib.Tracer.AccessErrorLimit);
			}
			FullVersion = NetWrixLib.AD_Utils.IsFullVersion(ProductName);
			FSCRLib.Globals.m_bFullVersion = FullVersion;
			System.Diagnostics.Trace.TraceInformation("CCCCCC");
			// EnableVisualStyles and SetCompatibleTextRenderingDefault must run before the first
			// form or control is created, which is why they precede every Application.Run below.
			System.Windows.Forms.Application.EnableVisualStyles();
			System.Diagnostics.Trace.TraceInformation("BBBBBB");
			System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
			System.Diagnostics.Trace.TraceInformation("DDDDDD");
			bool bNoArgs = (args == null || (args.Length <= 0)) ? true : false;
			if (!bNoArgs)
				System.Diagnostics.Trace.TraceInformation("First argument: " + args[0]);
			// True only when a first argument exists and matches none of the seven listed mode
			// arguments. Example: no arguments gives false, so bTaskBegun becomes true; an
			// unrecognized first argument gives true, bTaskBegun stays false, and control later
			// reaches the sync-or-audit branch.
			bool bConsoleSynhro = (args.Length != 0) && (args[0].CompareTo(Shared_Methods.strConsoleMessageArg) != 0) &&
				(args[0].CompareTo(Shared_Methods.strCrSynchroThreadName) != 0) && (args[0].CompareTo(Shared_Methods.strConfSyncArg) != 0) &&
				(args[0].CompareTo(Shared_Methods.strCloseArg) != 0) && (args[0].CompareTo(Shared_Methods.strCloseConsoleMsgArg) != 0) &&
				(args[0].CompareTo(Shared_Methods.strCloseCRSynchroThreadArg) != 0) && (args[0].CompareTo(Shared_Methods.strCloseConfSyncArg) != 0);
			if (!bConsoleSynhro)
				bTaskBegun = true;

			// For Evaluation Start
			if (args.Length > 0 && args[0] == Shared_Methods.strUpdateStartPageArg)
			{
				// Shows the start-page form and returns before any license work; the finally block
				// still stops the Watcher.
				Application.Run(new sessioninterfaces.NMCEnterprise());
				return;
			}
			sessioninterfaces.IScheduleTasksNames tasksNames = new FSCRLib.ScheduleTaskNames();
			LongTaskName = tasksNames.LongTaskNameSuffix;
			string strRealTaskName2Set = null;
			
			List<string> conflictingShedTasks = new List<string>();
			bool bCanceled = false;
			// The helper receives whether a task was begun and the file version's major and minor
			// parts; the license is checked only in the full version, so bHFLicenseCheck stays
			// false in the free version.
			License = new NetWrixLib.LicenseHelper(ProductName, JobName, mergedTaskNames, bTaskBegun, FullVersion, FSCRLib.Funcs.GetVersion().FileMajorPart, FSCRLib.Funcs.GetVersion().FileMinorPart);
			bool bHFLicenseCheck = false;
			if (FullVersion)
			{
				bHFLicenseCheck = License.CheckLicense();
			};

			// Resolves the scheduled task name into strRealTaskName2Set; when this returns false,
			// nothing further runs except the finally block.
			bool bTaskNameFound = Shared_Methods.GetShedTaskRealName(bTaskBegun, tasksNames, string.Empty, ref strRealTaskName2Set, out conflictingShedTasks, bCanceled, License);
			if (FullVersion)
			{
				strNumberedDbTableName = FSCRLib.Funcs.GetOneMOName();
			};

			if (bTaskNameFound)
			{
				// In the free version, an existing scheduled task named JobName plus " Job" takes
				// precedence over the resolved name; the finally disposes the task list even if
				// reading names throws.
				if (!FullVersion)
				{
					//  Check out whether the task already exists.
					NetWrixLib.TaskScheduler.ScheduledTasks tasksList = new NetWrixLib.TaskScheduler.ScheduledTasks();
					try
					{
						string strTestName = JobName + " Job";
						if (new System.Collections.Generic.List<string>(tasksList.GetTaskNames()).Contains(strTestName))
							strRealTaskName2Set = strTestName;
					}
					finally
					{
						if (tasksList != null)
							((System.IDisposable)tasksList).Dispose();
					};
				};
				// Set it
				if (!string.IsNullOrEmpty(strRealTaskName2Set))
					NetWrixLib.TaskScheduler.CScheduledTaskMaster.SetJobName(strRealTaskName2Set);
				//  Set the profile default path.
				TaskConfig.strLocalSavePath = sessioninterfaces.Repository.GetConfigurationRepositary(FullVersion);
				System.Diagnostics.Trace.TraceInformation("TaskInfo = " + TaskConfig.strLocalSavePath);

				if (FullVersion)
				{
					FsAuditRunner CReporterMgrGUI = new FsAuditRunner(TaskConfig);
					// A failed license check ends the run here. Unless the helper asks to show its
					// GUI, one report is sent first: the detailed report when the license has
					// expired, otherwise the license report for old-generation licenses or the
					// summary report for newer ones.
					if (!bHFLicenseCheck)
					{
						if (!License.bShowGUI)
						{
							if (!License.IsLicenseExpired)
							{
								if (License.IsOldLicenseGeneration)
									CReporterMgrGUI.SendLicenseReport(args);
								else
									CReporterMgrGUI.SendSummaryReport(args);
							}
							else
							{
								CReporterMgrGUI.SendDetailedReport(args);
							}
						}
						return;
					}
					// Only commercial licenses fill the server count; for any other license it
					// stays 0.
					if (License.isCommercial)
						int.TryParse(License.licenseCount, out iCountOfNonEvaluationServersForAllUsersReport);
					System.Diagnostics.Trace.TraceInformation("GUI mode OK");

				};
				NetWrixLib.RegistryClass Reg = new NetWrixLib.RegistryClass(JobName);
				bool RegistryCRSKeyDropped = false;
				// The CRS key data is copied via CopyCRSToDS only when the registry helper reports
				// a good status.
				if (Reg != null)
				{
					if (Reg.Status)
					{
						RegistryCRSKeyDropped = Reg.CopyCRSToDS();
					}
				};
				// ConfigureAbout passes License to its calls, so it has to come after the
				// LicenseHelper is built above.
				ConfigureAbout();
				System.Diagnostics.Trace.TraceInformation("Command line args=");

				if (bTaskBegun)
				{
					System.Diagnostics.Trace.TraceInformation("Command line OK");
					System.Diagnostics.Trace.TraceInformation("ProcessCommandLineArgs");
					// Scheduler parameters are parsed into TaskConfig, then profileName is
					// replaced with the numbered table name, which is empty in the free version.
					FSCRLib.CmdLineParser.ParseParams(NetWrixLib.TaskScheduler.CScheduledTaskMaster.GetCmdLineParameters(), ref TaskConfig);
					TaskConfig.profileName = strNumberedDbTableName;
					FSCRLib.CTaskInfo TaskInfoHolder = TaskConfig;

					System.Diagnostics.Trace.TraceInformation("ProcessCommonServers");
					List<string> _uniqueServers = TaskInfoHolder.GetUniqueServers();
					// Trims servers beyond the license count. Example: count 3 and 5 unique
					// servers, so RemoveRange(0, 3) leaves the last 2 in the list and
					// RemoveOddServers removes those 2 from TaskConfig. Evaluation and
					// non-commercial licenses skip this.
					if (License.isCommercial && !License.IsEval() && AppStartup.GetLicenseCount() < _uniqueServers.Count)
					{
						_uniqueServers.RemoveRange(0, AppStartup.GetLicenseCount());
						TaskConfig.RemoveOddServers(_uniqueServers);
						System.Diagnostics.Trace.TraceError(License.STR_ERR_CANT_ALL_USER_ABOVE_LICENSE_COUNT, AppStartup.GetLicenseCount());
					}

					// Branch order matters: the prefix test runs first, so any argument starting
					// with strShortcutStart sets background mode even if it would match a later
					// test; this branch opens no form.
					if (args.Length > 0 && args[0].StartsWith(Shared_Methods.strShortcutStart)) //The processing of the One MO Environment ShortCut
					{
						BackgroundMode = true;
					}
					else if (args.Length == 1 && args[0].CompareTo(Shared_Methods.strCloseCRSynchroThreadArg) == 0)
					{
						// The close-synchro and close-config-sync arguments require exactly one
						// argument; the other mode arguments only need to come first.
						ServiceForm frmService = new ServiceForm();
						if (frmService != null && !frmService.IsDisposed)
						{
							Application.Run(frmService);
						};
					}
					else if (args.Length == 1 && args[0].CompareTo(Shared_Methods.strCloseConfSyncArg) == 0)
					{
						StatusForm frmStatus = new StatusForm();
						if (frmStatus != null && !frmStatus.IsDisposed)
						{
							Application.Run(frmStatus);
						};
					}
					else if (args.Length > 0 && args[0].CompareTo(Shared_Methods.strConfSyncArg) == 0)
					{
						ReportExportForm frmExport = new ReportExportForm(TaskInfoHolder);
						if (frmExport != null && frmExport.TaskInfo != null && !frmExport.IsDisposed)
						{
							Application.Run(frmExport);
						};
					}
					else if (FullVersion && args.Length > 0 && args[0].CompareTo(Shared_Methods.strCloseConsoleMsgArg) == 0)
					{
						// Offered only in the full version; in the free version this argument
						// falls through to the unknown-pass message.
						SnapshotPickerForm frmPicker = new SnapshotPickerForm(TaskInfoHolder);
						if (frmPicker != null && frmPicker.TaskInfo != null && !frmPicker.IsDisposed)
						{
							Application.Run(frmPicker);
						};
					}
					else if (args.Length > 0 && (args[0].CompareTo(Shared_Methods.strConsoleMessageArg) == 0 || args[0].CompareTo(Shared_Methods.strCrSynchroThreadName) == 0))
					{
						System.Diagnostics.Trace.TraceInformation("> Shared_Methods.strConsoleMessageArg");
						// Two different arguments open the same report form.
						Application.Run(new ReportForm(TaskInfoHolder));
						System.Diagnostics.Trace.TraceInformation("Shared_Methods.strConsoleMessageArg >");
					}
					else if (args.Length > 0 && args[0].CompareTo(Shared_Methods.strCloseArg) == 0)
					{
						Application.Run(new ShareAnalysisForm());
					}
					else if (args.Length == 0)
					{
						//The message for unknown pass
						MessageBox.Show(LocalizedText.GetText127(), LocalizedText.GetText089(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
					else
					{
						//The message for unknown pass
						MessageBox.Show(LocalizedText.GetText127(), LocalizedText.GetText089(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
				}
				else
				{
					// Reached when the first argument matches none of the mode arguments; one
					// specific value selects export sync mode, and every other value runs an
					// audit.
					if (args.Length > 0 && args[0].CompareTo(StringTable.GetString(1212682103)) == 0)
					{//synch mode						
						// Sync mode needs at least nine arguments: 1 log time, 2 check time, 3
						// file name, 4 email launcher, 5 server, 6 profile path, 7 report type, 8
						// disposition. With fewer, nothing happens.
						if (args.Length > 8)
						{
							System.Diagnostics.Trace.TraceInformation("RepoSync");
							FSCRLib.CmdLineParser.ParseParams(NetWrixLib.TaskScheduler.CScheduledTaskMaster.GetCmdLineParameters(), ref TaskConfig);
							// Both values come from the raw args[6], before placeholders are
							// replaced. Example: for C:\Data\Profiles\Main the profile name is
							// Main and the save path is C:\Data, two levels up, with each '#'
							// turned into a space.
							TaskConfig.profileName = new System.IO.DirectoryInfo(args[6]).Name;
							TaskConfig.strLocalSavePath = System.IO.Directory.GetParent(args[6]).Parent.FullName.Replace('#', ' ');
							string strLogTime = args[1];
							string strCheckTime = args[2];
							string strFileName = args[3];
							string strEmailLauncher = args[4];
							string strServerName = args[5];
							string strProfilePath = args[6];
							string strReportType = args[7];
							string strReportDisposition = args[8];
							string strNextScheduledTime = string.Empty;
							string strCurrentScheduledTime = string.Empty;

							// Scheduled start and end times are read only with eleven or more
							// arguments; otherwise they stay empty and the export dates are left
							// unset.
							if (args.Length > 10)
							{//for old args format backward compatibility
								strNextScheduledTime = args[9].Replace(Shared_Methods.strSpacePlaceHolder, Shared_Methods.strSpace);
								strCurrentScheduledTime = args[10].Replace(Shared_Methods.strSpacePlaceHolder, Shared_Methods.strSpace);
							};
							// Arguments carry spaces as Shared_Methods.strSpacePlaceHolder, so
							// each text value is restored before it is parsed or used.
							strLogTime = strLogTime.Replace(Shared_Methods.strSpacePlaceHolder, Shared_Methods.strSpace);
							strCheckTime = strCheckTime.Replace(Shared_Methods.strSpacePlaceHolder, Shared_Methods.strSpace);
							strFileName = strFileName.Replace(Shared_Methods.strSpacePlaceHolder, Shared_Methods.strSpace);
							strProfilePath = strProfilePath.Replace(Shared_Methods.strSpacePlaceHolder, Shared_Methods.strSpace);
							DateTime testLogTime;
							DateTime testCheckTime;
							// Both times must parse or the whole export setup is skipped; TryParse
							// only validates, and Convert.ToDateTime then produces the stored
							// values.
							if (DateTime.TryParse(strLogTime, out testLogTime) && DateTime.TryParse(strCheckTime, out testCheckTime))
							{
								ReportExportForm.isExportMode = true;
								ReportExportForm.FromDate = Convert.ToDateTime(strLogTime);
								ReportExportForm.ToDate = Convert.ToDateTime(strCheckTime);
                                //Time logging
                                if (!string.IsNullOrEmpty(strNextScheduledTime))
                                    ReportExportForm.exportStartDate = Convert.ToDateTime(strNextScheduledTime);
                                if (!string.IsNullOrEmpty(strCurrentScheduledTime))
                                    ReportExportForm.exportEndDate = Convert.ToDateTime(strCurrentScheduledTime);
                                
								ReportExportForm.exportServerName = strServerName;

								if (string.IsNullOrEmpty(strEmailLauncher))
								{
									strEmailLauncher = StringTable.GetString(1212682065);
								};

								// An empty launcher is first replaced by a default value, and that
								// default value selects the localized default folder.
								if (strEmailLauncher == StringTable.GetString(1212682065))
								{
									ReportExportForm.defaultFolder = LocalizedText.GetText146();
								}
								ReportExportForm.exportFileName = strFileName;
								ReportExportForm.exportProfilePath = strProfilePath;
								// Convert.ToInt32 throws on non-numeric text, and the outer catch
								// then only traces, since bTaskBegun is false on this path. In the
								// free version index 2 maps to 1, so "2" becomes 1 while "0" and
								// "1" pass through.
								int iCompareIndex = Convert.ToInt32(strReportType);
								if (!FullVersion && iCompareIndex == 2)
								{
									iCompareIndex = 1;
								}
								ReportExportForm.defaultCompareIndex = iCompareIndex;

								TaskConfig.ReportDisposition = (FSCRLib.EmailReportDisposition)Convert.ToInt32(args[8]);
								System.Diagnostics.Trace.TraceInformation(
									"LogTime=" + strLogTime + "; " +
									"CheckTime=" + strCheckTime + "; " +
									"ShowControl=" + strFileName + "; " +
									"strEmailLauncher=" + strEmailLauncher + "; " +
									"strRights=" + strReportType
								);
								ReportExportForm wrkFrm = new ReportExportForm(TaskConfig);
							}
						};
					}
					else
					{
						//  Code run from the standard Console's icon.
						System.Diagnostics.Trace.TraceInformation("Standard ICON");
						// The default path for any other first argument, including a launch from
						// the console icon.
						FsAuditRunner rmLocalReportMgr = new FsAuditRunner(TaskConfig);
						rmLocalReportMgr.RunAudit(args);
					};
				};
			};
		}
		catch (System.Exception err)
		{
			// The message, with stack trace, is always traced; a message box appears only when
			// bTaskBegun is true.
			string	strErrMessage = MessageCaptions.GetUnexpectedErrorText() + err.Message + Environment.NewLine + err.StackTrace + Environment.NewLine;
			System.Diagnostics.Trace.TraceInformation(strErrMessage);
			if (bTaskBegun)
			{
				MessageBox.Show(strErrMessage, LocalizedText.GetText089(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			};
		}
		finally
		{
			// Runs on every exit from Main, including the early returns, so a started Watcher is
			// stopped in each case.
			FSCRLib.Watcher oWatcher = FSCRLib.Watcher.GetWatcher();
			if (oWatcher.IsStarted)
			{
				oWatcher.Stop();
				System.Diagnostics.Trace.TraceInformation("Interactive Watcher Stopped");
			};
		};
	}
	#endregion
	#region About

	/// <summary>
	/// Fills the About information: product details from the assembly, a product code chosen by
	/// edition, the icon, license type and status, default URLs and support details. License is
	/// passed to two calls, so it must already exist. The update-settings button is always enabled.
	/// </summary>
	public	static	void	ConfigureAbout()
	{
		NetWrixLib.About.SetProductInfoByAssembly();
		NetWrixLib.About.productCode = (true == FullVersion)? ProductConsts.strOFRProductCode: ProductConsts.strOFRFreeProductCode;
		System.Diagnostics.Trace.TraceInformation("SetProductInfoByAssembly OK");
		NetWrixLib.About.iconImage = LocalizedText.GetIcon().ToBitmap();
		System.Diagnostics.Trace.TraceInformation("NetWrixLib.About.iconImage OK");
		NetWrixLib.About.SetProductTypeAndStatus(License);
		System.Diagnostics.Trace.TraceInformation("SetProductTypeAndStatus OK");
		NetWrixLib.About.SetUrlsDefault(Shared_Methods.strCRDefaultPageName);
		System.Diagnostics.Trace.TraceInformation("cp.bFullVersion OK");
		NetWrixLib.About.SetTechSupportDefault();
		System.Diagnostics.Trace.TraceInformation("SetTechSupportDefault OK");

		NetWrixLib.About.SetCheckLicenseInfo(License);
		System.Diagnostics.Trace.TraceInformation("SetCheckLicenseInfo OK");
		//Show Settings.
		NetWrixLib.About.bShowUpdSettingsBtn = true;
	}
	#endregion

	#region GetProfileName(s)

	/// <summary>
	/// Returns strNumberedDbTableName in the free version or when profileName is null; in the free
	/// version that is empty. In the full version after the task-begun path, both values hold the
	/// same numbered table name.
	/// </summary>
	public	static	string	GetProfileName()
	{
		if ((!AppStartup.FullVersion) || (AppStartup.TaskConfig.profileName == null))
		{
			return AppStartup.strNumberedDbTableName;
		};

		return AppStartup.TaskConfig.profileName;
	}
	#endregion
	#region Exception's handling

	/// <summary>
	/// Only traces the sender, the exception object and whether the runtime is terminating; it does
	/// not recover from the error.
	/// </summary>
	static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
	{
		string strError = StringTable.GetString(1212678309) + sender.ToString() + Environment.NewLine + e.ExceptionObject.ToString();
		System.Diagnostics.Trace.TraceInformation(strError);
		System.Diagnostics.Trace.TraceInformation(e.IsTerminating.ToString());
	}

	/// <summary>
	/// Traces exceptions raised on the Windows Forms thread; it neither rethrows nor shows
	/// anything.
	/// </summary>
	static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
	{
		string strError = StringTable.GetString(1212678276) + sender.ToString() + Environment.NewLine + e.Exception.ToString();
		System.Diagnostics.Trace.TraceInformation(strError);
	}
	#endregion
	#region
	/// <summary>
	/// Stays 0 until Main parses a commercial license count.
	/// </summary>
	public static int GetLicenseCount()
	{
		return iCountOfNonEvaluationServersForAllUsersReport;
	}

	/// <summary>
	/// This getter and SetErrorLimit both work on userProfilesNumber, which starts at 0.
	/// </summary>
	public static int GetErrorLimit()
	{
		return userProfilesNumber;
	}
	public static void SetErrorLimit(int value)
	{
		userProfilesNumber = value;
	}
	#endregion
};
