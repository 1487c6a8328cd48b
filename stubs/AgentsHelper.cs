// Stand-in for the maker's remote service installer (NetWrixLib.AgentsHelper): installs and runs the agent service
// on a file server (issue 12).
using System;
using System.ServiceProcess;

namespace NetWrixLib.AgentsHelper
{
	public class InstallAgentHelper
	{
		public int WaitForPendingSet;
		public int WaitForCopySet;
		public ServiceStartMode StartMode;
		public ServiceControllerStatus ServiceStatus = ServiceControllerStatus.Stopped;

		public InstallAgentHelper(string server, string serviceName, int port, string logPath, string[] installFiles, string productName, string arg7, string displayText)
		{
		}

		public bool IsServiceInstalled() { throw new NotImplementedException("InstallAgentHelper: the agent stand-in (issue 12)"); }
		public bool IsNewVersionInstalled() { throw new NotImplementedException("InstallAgentHelper: the agent stand-in (issue 12)"); }
		public void Uninstall() { throw new NotImplementedException("InstallAgentHelper: the agent stand-in (issue 12)"); }
		public void InstallAgent() { throw new NotImplementedException("InstallAgentHelper: the agent stand-in (issue 12)"); }
		public void RunService(bool start) { throw new NotImplementedException("InstallAgentHelper: the agent stand-in (issue 12)"); }
		public void WaitForStatus(ServiceControllerStatus status, TimeSpan timeout) { throw new NotImplementedException("InstallAgentHelper: the agent stand-in (issue 12)"); }
	}
}
