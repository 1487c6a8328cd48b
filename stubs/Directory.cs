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

		public static string GetRootDomainDName(string domainName)
		{
			throw new NotImplementedException("ADChangeSecure.GetRootDomainDName: the directory stand-in (issue 11)");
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

	public class PolicyDCTemplateFile
	{
		public bool Read_Success;
		public bool Is_Unicode;

		public PolicyDCTemplateFile(string domain, string dc, string gpoName)
		{
		}

		public void ReadFile()
		{
			throw new NotImplementedException("PolicyDCTemplateFile.ReadFile: the policy template folder (issue 11)");
		}

		public string GetValue(string registryKey, string section, string line)
		{
			throw new NotImplementedException("PolicyDCTemplateFile.GetValue: the policy template folder (issue 11)");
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
