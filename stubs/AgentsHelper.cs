// Stand-in for the maker's remote service installer (NetWrixLib.AgentsHelper) and for the agent service it runs on a
// file server. The agent is installed into the server's admin share (ADMIN$, reached through the file-server stand-in's
// map) under NetWrix_Logger_<product>; the installed services are kept in Services.txt of the HostSettings folder.
// Running the service runs the agent once: it reads the agent configuration (FSAgentConfig.xml) that the installer
// left beside it and writes a snapshot of the configured shares, with the installed product's own snapshot code,
// into Snapshots\<server> of its folder; then the service stops.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Xml;
using NetWrixLib.Net;

namespace NetWrixLib.AgentsHelper
{
	public class InstallAgentHelper
	{
		public int WaitForPendingSet;
		public int WaitForCopySet;
		public ServiceStartMode StartMode;
		public ServiceControllerStatus ServiceStatus = ServiceControllerStatus.Stopped;
		private readonly string server;
		private readonly string serviceName;
		private readonly string[] installFiles;
		private readonly string productName;

		public InstallAgentHelper(string server, string serviceName, int port, string logPath, string[] installFiles, string productName, string arg7, string displayText)
		{
			this.server = server;
			this.serviceName = serviceName;
			this.installFiles = installFiles;
			this.productName = productName;
		}

		private static string ServicesPath
		{
			get { return Path.Combine(HostSettings.Folder, "Services.txt"); }
		}

		private string Folder
		{
			get
			{
				string folder = FileServer.MapUncPath("\\\\" + server + "\\ADMIN$\\NetWrix_Logger_" + productName);
				if (folder == null)
					throw new IOException("The network path \\\\" + server + "\\ADMIN$ was not found.");
				return folder;
			}
		}

		private string Version
		{
			get { return FileVersionInfo.GetVersionInfo(installFiles[0]).FileVersion; }
		}

		private List<string> Records()
		{
			return new List<string>(File.Exists(ServicesPath) ? File.ReadAllLines(ServicesPath) : new string[0]);
		}

		private string Record()
		{
			return Records().Find(delegate (string line) { return line.StartsWith(server + "\t" + serviceName + "\t", StringComparison.OrdinalIgnoreCase); });
		}

		public bool IsServiceInstalled()
		{
			return Directory.Exists(Folder) && Record() != null;
		}

		public bool IsNewVersionInstalled()
		{
			string record = Record();
			return record != null && record.EndsWith("\t" + Version);
		}

		public void Uninstall()
		{
			List<string> records = Records();
			records.Remove(Record());
			File.WriteAllLines(ServicesPath, records.ToArray());
			if (Directory.Exists(Folder))
				Directory.Delete(Folder, true);
		}

		public void InstallAgent()
		{
			Directory.CreateDirectory(Folder);
			foreach (string file in installFiles)
				File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)), true);
			List<string> records = Records();
			records.Remove(Record());
			records.Add(server + "\t" + serviceName + "\t" + Version);
			File.WriteAllLines(ServicesPath, records.ToArray());
		}

		// Starts the service: the agent takes its snapshot and the service stops again.
		public void RunService(bool start)
		{
			if (!IsServiceInstalled())
				throw new InvalidOperationException("The service " + serviceName + " is not installed on " + server + ".");
			ServiceStatus = ServiceControllerStatus.Running;
			try
			{
				string config = Path.Combine(Folder, "FSAgentConfig.xml");
				if (!File.Exists(config))
					throw new FileNotFoundException("The agent has no configuration.", config);
				XmlDocument document = new XmlDocument();
				document.LoadXml(File.ReadAllText(config));
				List<string> shares = new List<string>();
				foreach (XmlNode share in document.SelectNodes("/FSAgentConfig/shares/string"))
					shares.Add("\\\\" + server + "\\" + share.InnerText);
				string output = Path.Combine(Path.Combine(Folder, "Snapshots"), server);
				Directory.CreateDirectory(output);
				Assembly agent = Assembly.LoadFrom(Path.Combine(Folder, Path.GetFileName(installFiles[0])));
				string name = (string)agent.GetType("FSCRLib.FSSnapFunctions").GetMethod("ConstructFileName").Invoke(null, new object[] { DateTime.UtcNow });
				agent.GetType("SessionBatch").GetMethod("WriteSnapshot").Invoke(null, new object[] { shares, Path.Combine(output, name) });
			}
			finally
			{
				ServiceStatus = ServiceControllerStatus.Stopped;
			}
		}

		/// <summary>
		/// The timeout is ignored and the status is checked once, so a mismatch throws at once.
		/// ServiceController.WaitForStatus polls until the status or the timeout, then throws
		/// System.ServiceProcess.TimeoutException rather than System.TimeoutException.
		/// </summary>
		public void WaitForStatus(ServiceControllerStatus status, TimeSpan timeout)
		{
			if (ServiceStatus != status)
				throw new System.TimeoutException("The service " + serviceName + " on " + server + " did not reach " + status + ".");
		}
	}
}
