// Stand-in for the Active Directory and group-policy part of the maker's NetWrixLib (ADChangeSecure,
// PolicyDCTemplateFile, Policy): security-descriptor text to readable accounts and rights (the accounts of this
// machine), the directory as a local LDAP server and the policy templates as files in a local folder.
using System;
using System.Collections.Generic;
using Mono.Unix;
using NetWrixLib.Net;

namespace NetWrixLib
{
	public enum ChangeSecurityFor
	{
		FSObject,
		ADObject
	}

	public class ADChangeSecure
	{
		public bool BShowDomainsInResolvedNames;

		// The directory address of the root domain of a DNS domain name: the host of the Domain setting, the name's DN.
		public static string GetRootDomainDName(string domainName)
		{
			string setting = System.Configuration.ConfigurationManager.AppSettings["Domain"] ?? string.Empty;
			string dn = "dc=" + domainName.Replace(".", ",dc=");
			return setting.IndexOf('/') > 0 ? setting.Substring(0, setting.IndexOf('/') + 1) + dn : dn;
		}

		public static string DnsName(string dn)
		{
			List<string> parts = new List<string>();
			foreach (string part in dn.Split(','))
				if (part.Trim().StartsWith("dc=", StringComparison.OrdinalIgnoreCase))
					parts.Add(part.Trim().Substring(3));
			return string.Join(".", parts.ToArray());
		}

		// The security-descriptor entries (see NetWrixLib.Net.FileServer) as readable text: owner, group and each
		// allowed access with its account and rights, accounts as DOMAIN\user (domain shown when asked).
		public void ReturnSecurityChangesObject(string server, string domain, string oldSddl, string newSddl, ref string oldText, ref string newText, ChangeSecurityFor target)
		{
			string prefix = BShowDomainsInResolvedNames ? (string.IsNullOrEmpty(domain) ? server : domain) + "\\" : string.Empty;
			oldText = Readable(oldSddl, prefix);
			newText = Readable(newSddl, prefix);
		}

		private static string Readable(string sddl, string prefix)
		{
			List<string> parts = new List<string>();
			foreach (string entry in (sddl ?? string.Empty).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] fields = entry.Split(':');
				if (fields[0] == "O" && fields.Length == 2)
					parts.Add("Owner: " + Account(fields[1], prefix));
				else if (fields[0] == "G" && fields.Length == 2)
					parts.Add("Group: " + Account(fields[1], prefix));
				else if (fields[0] == "A" && fields.Length == 3)
					parts.Add("Allow " + Account(fields[2], prefix) + ": " + Rights(Convert.ToInt32(fields[1], 16)));
				else
					parts.Add(entry);
			}
			return string.Join(", ", parts.ToArray());
		}

		private static string Account(string sid, string prefix)
		{
			try
			{
				if (sid == "S-1-1-0")
					return "Everyone";
				if (sid.StartsWith("S-1-22-1-"))
					return prefix + new UnixUserInfo(long.Parse(sid.Substring(9))).UserName;
				if (sid.StartsWith("S-1-22-2-"))
					return prefix + new UnixGroupInfo(long.Parse(sid.Substring(9))).GroupName;
			}
			catch (ArgumentException)
			{
			}
			return sid;
		}

		private static string Rights(int mask)
		{
			if (mask == 0)
				return "No access";
			if ((mask & 0x1f01ff) == 0x1f01ff)
				return "Full control";
			List<string> rights = new List<string>();
			if ((mask & FileServer.ReadMask) == FileServer.ReadMask) rights.Add("Read");
			if ((mask & FileServer.WriteMask) == FileServer.WriteMask) rights.Add("Write");
			if ((mask & FileServer.ExecuteMask) == FileServer.ExecuteMask) rights.Add("Execute");
			return string.Join(" and ", rights.ToArray());
		}
	}
}

namespace NetWrixLib.GPO
{
	public class Policy
	{
	}

	// A group policy's security template: <PolicyFolder>\<policy GUID>\GptTmpl.inf, an INI file in UTF-16 as Windows
	// writes it ([section] lines, key=value lines). PolicyFolder is the setting of that name, or Policies under the
	// HostSettings folder.
	public class PolicyDCTemplateFile
	{
		public bool Read_Success;
		public bool Is_Unicode;
		private readonly string path;
		private readonly Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

		public PolicyDCTemplateFile(string domain, string dc, string gpoName)
		{
			string folder = System.Configuration.ConfigurationManager.AppSettings["PolicyFolder"];
			if (string.IsNullOrEmpty(folder))
				folder = System.IO.Path.Combine(HostSettings.Folder, "Policies");
			string guid = gpoName.StartsWith("cn=", StringComparison.OrdinalIgnoreCase) ? gpoName.Substring(3) : gpoName;
			path = System.IO.Path.Combine(System.IO.Path.Combine(folder, guid), "GptTmpl.inf");
		}

		public void ReadFile()
		{
			if (!System.IO.File.Exists(path))
				return;
			byte[] bytes = System.IO.File.ReadAllBytes(path);
			Is_Unicode = bytes.Length >= 2 && bytes[0] == 0xFF && bytes[1] == 0xFE;
			Dictionary<string, string> section = null;
			foreach (string raw in System.Text.Encoding.Unicode.GetString(bytes, Is_Unicode ? 2 : 0, bytes.Length - (Is_Unicode ? 2 : 0)).Split('\n'))
			{
				string line = raw.Trim();
				if (line.StartsWith("[") && line.EndsWith("]"))
					sections[line.Substring(1, line.Length - 2)] = section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				else if (section != null && line.IndexOf('=') > 0)
					section[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
			}
			Read_Success = true;
		}

		// The value of the key in the section; line, when given, names the key instead.
		public string GetValue(string registryKey, string section, string line)
		{
			Dictionary<string, string> values;
			string value;
			if (sections.TryGetValue(section, out values) && values.TryGetValue(string.IsNullOrEmpty(line) ? registryKey : line, out value))
				return value;
			return string.Empty;
		}
	}
}

// The maker's library also has these namespaces; the program imports them but takes nothing from them.
namespace NetWrixLib.AuditConfig
{
	internal static class NamespaceMarker
	{
	}
}

namespace NetWrixLib.LocalDB
{
	internal static class NamespaceMarker
	{
	}
}
