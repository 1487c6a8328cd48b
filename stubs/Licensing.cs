// Stand-in for the maker's licensing, about-box and update services (NetWrixLib LicenseHelper, About, Updater,
// RegistryClass). The licence server always refuses: CheckLicense() is false and nothing here turns it true.
// What the refusal reports say follows the stored licence record (License.txt in the HostSettings folder), if any.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace NetWrixLib
{
	/// <summary>
	/// LicenseHelper's constructor reads License.txt as trimmed key=value lines with
	/// case-insensitive keys; a missing file or key keeps the defaults (expired, count "0"), and a
	/// flag value other than true or false makes bool.Parse throw. About turns those flags into its
	/// status text: SetProductTypeAndStatus sets it and SetCheckLicenseInfo appends the server
	/// count for commercial licences, so SetCheckLicenseInfo must come second. Updater finds no
	/// update and RegistryClass copies nothing.
	/// </summary>
	public class LicenseHelper
	{
		public string STR_ERR_CANT_ALL_USER_ABOVE_LICENSE_COUNT = "The licence covers {0} servers; the servers above that count are left out of the report.";
		public bool bShowGUI;
		public bool IsLicenseExpired = true;
		public bool IsOldLicenseGeneration;
		public bool isCommercial;
		public string licenseCount = "0";
		private readonly bool eval;

		public LicenseHelper(string productName, string jobName, string[] mergedTaskNames, bool taskBegun, bool fullVersion, int majorVersion, int minorVersion)
		{
			bShowGUI = taskBegun;
			Dictionary<string, string> record = ReadRecord();
			string value;
			if (record.TryGetValue("Expired", out value))
				IsLicenseExpired = bool.Parse(value);
			if (record.TryGetValue("OldGeneration", out value))
				IsOldLicenseGeneration = bool.Parse(value);
			if (record.TryGetValue("Commercial", out value))
				isCommercial = bool.Parse(value);
			if (record.TryGetValue("Count", out value))
				licenseCount = value;
			if (record.TryGetValue("Eval", out value))
				eval = bool.Parse(value);
		}

		public static string RecordPath
		{
			get { return Path.Combine(HostSettings.Folder, "License.txt"); }
		}

		private static Dictionary<string, string> ReadRecord()
		{
			Dictionary<string, string> record = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			if (File.Exists(RecordPath))
				foreach (string line in File.ReadAllLines(RecordPath))
				{
					int eq = line.IndexOf('=');
					if (eq > 0)
						record[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
				}
			return record;
		}

		// The licence server refuses every licence; in the program's windows the refusal is shown.
		public bool CheckLicense()
		{
			if (bShowGUI)
				MessageBox.Show("The licence server refused the licence of this product, so it cannot start. Request a valid licence.", "Licence", MessageBoxButtons.OK, MessageBoxIcon.Error);
			return false;
		}

		public bool IsEval()
		{
			return eval;
		}

		public static string GetOldLicenseGenerationText(bool fullVersion, string productName)
		{
			return "The licence of " + productName + " belongs to an earlier product generation and is no longer valid. Request a licence for the current version.";
		}
	}

	public static class About
	{
		public static bool bShowUpdSettingsBtn;
		public static Image iconImage;
		public static string productCode = string.Empty;
		public static string title = string.Empty;
		public static string version = string.Empty;
		public static string productName = string.Empty;
		public static string url = string.Empty;
		public static string techSupport = string.Empty;
		public static string status = string.Empty;

		public static void SetProductInfoByAssembly()
		{
			System.Diagnostics.FileVersionInfo info = System.Diagnostics.FileVersionInfo.GetVersionInfo(Application.ExecutablePath);
			productName = info.ProductName;
			title = info.ProductName;
			version = info.FileVersion;
		}

		public static void SetProductTypeAndStatus(LicenseHelper license)
		{
			status = license.IsLicenseExpired ? "Licence expired" : (license.IsEval() ? "Evaluation" : "Licensed");
		}

		public static void SetUrlsDefault(string page)
		{
			url = page;
		}

		public static void SetTechSupportDefault()
		{
			techSupport = url;
		}

		public static void SetCheckLicenseInfo(LicenseHelper license)
		{
			status += license.isCommercial ? ", " + license.licenseCount + " servers" : string.Empty;
		}

		public static void AppendSystemMenu(int hwnd)
		{
		}

		public static void Show()
		{
			MessageBox.Show(title + " " + version + Environment.NewLine + status + Environment.NewLine + url, title);
		}
	}

	// Stand-in for the update service: no update is ever found.
	public class Updater
	{
		public Updater(string title, string productCode, string version, string productName)
		{
		}

		public static string GetKey(string name)
		{
			return "Software\\NetWrix\\" + name;
		}

		public void StartUpdate(LicenseHelper license, bool silent)
		{
			System.Diagnostics.Trace.TraceInformation("No update is available.");
		}
	}

	// Stand-in for the registry settings of earlier versions: there are none to copy on this machine.
	public class RegistryClass
	{
		public bool Status;

		public RegistryClass(string jobName)
		{
			Status = false;
		}

		public bool CopyCRSToDS()
		{
			return false;
		}
	}
}
