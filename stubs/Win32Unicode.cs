// Stand-in for the maker's Win32Unicode library: path helpers for Windows paths (backslash-separated, UNC or
// drive), which keep their Windows form on every system.
namespace Win32Unicode
{
	public static class FileInfoU
	{
		private static int LastSeparator(string path)
		{
			return path.TrimEnd('\\').LastIndexOf('\\');
		}

		public static string GetFileName(string path)
		{
			int i = path.LastIndexOfAny(new char[] { '\\', '/' });
			return i < 0 ? path : path.Substring(i + 1);
		}

		public static string GetDirectoryName(string path)
		{
			int i = LastSeparator(path);
			return i < 0 ? string.Empty : path.Substring(0, i);
		}

		public static string GetParent(string path)
		{
			return GetDirectoryName(path);
		}
	}
}
