// Stand-in for the Active Directory and group-policy part of the maker's NetWrixLib (ADChangeSecure,
// PolicyDCTemplateFile, Policy): the directory is a local LDAP server and the policy templates are files in a
// local folder (issue 11).
using System;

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

		public void ReturnSecurityChangesObject(string server, string domain, string oldSddl, string newSddl, ref string oldText, ref string newText, ChangeSecurityFor target)
		{
			throw new NotImplementedException("ADChangeSecure.ReturnSecurityChangesObject: security-descriptor text (issue 5)");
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
