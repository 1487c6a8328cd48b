// Stand-in for the utility part of the maker's NetWrixLib library (AD_Utils, XmlUtility, Repository_Utils,
// TraceHelper, CEventLog): string, encoding and wildcard helpers, XML serialisation, and tracing to a log file.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace NetWrixLib
{
	public static class AD_Utils
	{
		public static string ATTR_OBJECT_DELETED = "<object deleted>";
		public static string ATTR_VAL_NOT_DEFINED = "<not set>";

		public static bool IsFullVersion(string productName)
		{
			string edition = System.Configuration.ConfigurationManager.AppSettings["Edition"];
			return string.Equals(edition, "full", StringComparison.OrdinalIgnoreCase);
		}

		public static string GetServer()
		{
			return Environment.MachineName;
		}

		// The encoding of a text file by its byte order mark: Encoding.Unicode, Encoding.UTF8, else Encoding.Default.
		public static Encoding DetectEncoding(string path)
		{
			byte[] bom = new byte[3];
			int read;
			using (FileStream stream = File.OpenRead(path))
				read = stream.Read(bom, 0, 3);
			if (read >= 2 && bom[0] == 0xFF && bom[1] == 0xFE)
				return Encoding.Unicode;
			if (read == 3 && bom[0] == 0xEF && bom[1] == 0xBB && bom[2] == 0xBF)
				return Encoding.UTF8;
			// A file without a mark is in the system's code page, which has no mark of its own (Mono's may be UTF-8).
			return Encoding.Default.GetPreamble().Length == 0 ? Encoding.Default : new UTF8Encoding(false);
		}

		public static bool IsInWildcards(string value, string pattern)
		{
			if (value == null || pattern == null)
				return false;
			string regex = "^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
			return Regex.IsMatch(value, regex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
		}

		public static string UnescapeString(string value)
		{
			return value == null ? null : Uri.UnescapeDataString(value);
		}

		public static string EncodeString(string value)
		{
			if (string.IsNullOrEmpty(value))
				return string.Empty;
			byte[] data = Encoding.UTF8.GetBytes(value);
			for (int i = 0; i < data.Length; i++)
				data[i] ^= 0x5A;
			return Convert.ToBase64String(data);
		}

		public static string DecodeString(string value)
		{
			if (string.IsNullOrEmpty(value))
				return string.Empty;
			byte[] data = Convert.FromBase64String(value);
			for (int i = 0; i < data.Length; i++)
				data[i] ^= 0x5A;
			return Encoding.UTF8.GetString(data);
		}

		// The domain's DNS name and base DN from its directory address (host:port/base DN, or a DNS name); the
		// directory must answer.
		public static void GetDomainParameters(string domain, ref string domainName, ref string ldapDomainName)
		{
			int slash = domain.IndexOf('/');
			if (slash < 0)
				throw new ArgumentException("The domain " + domain + " has no directory address (host:port/base DN).");
			ldapDomainName = domain.Substring(slash + 1);
			domainName = ADChangeSecure.DnsName(ldapDomainName);
			using (System.DirectoryServices.DirectorySearcher searcher = new System.DirectoryServices.DirectorySearcher(new System.DirectoryServices.DirectoryEntry("LDAP://" + domain)))
			{
				searcher.SearchScope = System.DirectoryServices.SearchScope.Base;
				searcher.FindOne();
			}
		}
	}

	public static class XmlUtility
	{
		public static string Obj2XmlStr<T>(T obj)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			using (StringWriter writer = new StringWriter())
			{
				serializer.Serialize(writer, obj);
				return writer.ToString();
			}
		}

		public static T XmlStr2Obj<T>(string xml)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			using (StringReader reader = new StringReader(xml))
				return (T)serializer.Deserialize(reader);
		}

		public static void WriteToFile(string data, string path)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, data, Encoding.UTF8);
		}
	}

	public static class Repository_Utils
	{
		public static DateTime ParseDateTime(string value)
		{
			return DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal);
		}
	}

	// The folder where the Windows stand-ins keep what Windows would keep (logs, scheduled tasks, licence record):
	// the HostFolder setting of FSCR.exe.config, or FSCR under the user's local application data.
	public static class HostSettings
	{
		private static string folder;

		public static string Folder
		{
			get
			{
				if (folder == null)
					folder = System.Configuration.ConfigurationManager.AppSettings["HostFolder"];
				if (string.IsNullOrEmpty(folder))
					folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FSCR");
				Directory.CreateDirectory(folder);
				return folder;
			}
			set { folder = value; }
		}
	}

	public static class TraceHelper
	{
		public static void InitTracing()
		{
			string name = Path.GetFileNameWithoutExtension(System.Windows.Forms.Application.ExecutablePath) + ".trace.log";
			Trace.Listeners.Add(new TextWriterTraceListener(Path.Combine(HostSettings.Folder, name)));
			Trace.AutoFlush = true;
		}
	}

	// Stand-in for the Windows event log: entries go to a log file beside the trace log, and to Trace.
	public class CEventLog
	{
		private static string sourceId = "FSCR";
		private static readonly CEventLog instance = new CEventLog();

		public static void SetSourceId(string source)
		{
			sourceId = source;
		}

		public static CEventLog GetInstance()
		{
			return instance;
		}

		public static string LogPath
		{
			get { return Path.Combine(HostSettings.Folder, "EventLog.txt"); }
		}

		public void LogEvent(string kind, string message)
		{
			string line = DateTime.Now.ToString("s") + "\t" + sourceId + "\t" + kind + "\t" + message;
			Trace.TraceInformation(line);
			lock (instance)
				File.AppendAllText(LogPath, line + Environment.NewLine);
		}
	}
}
