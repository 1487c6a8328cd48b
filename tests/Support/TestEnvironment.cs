using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

// Temporary folders, a local SMTP sink, and the program started as a user starts it.
internal static class TestEnvironment
{
	public static string TempDir()
	{
		// Each call makes a fresh folder, so tests share no files; nothing deletes it.
		string dir = Path.Combine(Path.GetTempPath(), "fscr-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	// A host folder (the stand-ins' settings) whose share map has server FS01 with the given shares.
	public static string HostWithShares(string root, params string[] shares)
	{
		string host = Path.Combine(root, "host");
		Directory.CreateDirectory(host);
		StringBuilder map = new StringBuilder();
		foreach (string share in shares)
		{
			Directory.CreateDirectory(Path.Combine(root, share));
			// Each line is server, share and local folder, tab-separated and ending in "\n".
			map.Append("FS01\t" + share + "\t" + Path.Combine(root, share) + "\n");
		}
		File.WriteAllText(Path.Combine(host, "Shares.txt"), map.ToString());
		return host;
	}

	/// <summary>
	/// Walks up from the test binaries to the folder holding README.md; if none is found, the path
	/// becomes null and Path.Combine throws.
	/// </summary>
	private static string RepositoryRoot()
	{
		string dir = AppDomain.CurrentDomain.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "README.md")))
			dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
		return dir;
	}

	// A copy of the built program whose FSCR.exe.config points the stand-ins at the host folder.
	public static string ProgramCopy(string root, string host)
	{
		return ProgramCopy(root, host, "free");
	}

	public static string ProgramCopy(string root, string host, string edition)
	{
		// The Debug net48 build of the program must exist before these tests run.
		string source = Path.Combine(RepositoryRoot(), "src", "bin", "Debug", "net48");
		string app = Path.Combine(root, "app");
		Directory.CreateDirectory(app);
		foreach (string file in Directory.GetFiles(source))
			File.Copy(file, Path.Combine(app, Path.GetFileName(file)));
		string config = Path.Combine(app, "FSCR.exe.config");
		// Replace matches the exact default text; if the config differs, nothing changes and the
		// run keeps the default host folder and edition.
		File.WriteAllText(config, File.ReadAllText(config).Replace("key=\"HostFolder\" value=\"\"", "key=\"HostFolder\" value=\"" + host + "\"")
			.Replace("key=\"Edition\" value=\"free\"", "key=\"Edition\" value=\"" + edition + "\""));
		return app;
	}

	// The audit run of server FS01 mailing to a local sink, once and then again after each change (a second apart, as
	// snapshots are named by the second); the mails it sent.
	public static List<string> AuditRuns(string app, params Action[] changes)
	{
		using (SmtpSink sink = new SmtpSink())
		{
			// The same task is used for every run so all snapshots land in one profile and server
			// folder.
			string[] task = { "/server:FS01", "/smtp:127.0.0.1", "/port:" + sink.Port, "/to:admin@example.com", "/history:1" };
			Run(app, task);
			foreach (Action change in changes)
			{
				Thread.Sleep(1100);
				change();
				Run(app, task);
			}
			return sink.Messages;
		}
	}

	public static string Run(string app, params string[] args)
	{
		// The program runs under mono; arguments are joined with spaces unquoted, so an argument
		// holding a space splits in two.
		ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(app, "FSCR.exe") + "\" " + string.Join(" ", args));
		start.UseShellExecute = false;
		start.RedirectStandardOutput = true;
		start.RedirectStandardError = true;
		using (Process process = Process.Start(start))
		{
			// Standard output and error are returned together as one string.
			string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
			process.WaitForExit();
			return output;
		}
	}
}

// A minimal SMTP server on loopback that keeps each message it receives, its base64 parts decoded.
internal sealed class SmtpSink : IDisposable
{
	/// <summary>
	/// Port 0 lets the system pick a free port; Port reads it after Start.
	/// </summary>
	private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
	private readonly Thread thread;
	public readonly List<string> Messages = new List<string>();

	public SmtpSink()
	{
		listener.Start();
		thread = new Thread(Serve);
		// A background thread blocked in AcceptTcpClient does not keep the test process alive.
		thread.IsBackground = true;
		thread.Start();
	}

	public int Port
	{
		get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
	}

	private void Serve()
	{
		try
		{
			// One client is served at a time, so messages are kept in the order they arrive.
			while (true)
				using (TcpClient client = listener.AcceptTcpClient())
				using (NetworkStream stream = client.GetStream())
				{
					StreamReader reader = new StreamReader(stream, Encoding.ASCII);
					StreamWriter writer = new StreamWriter(stream, Encoding.ASCII);
					writer.NewLine = "\r\n";
					writer.AutoFlush = true;
					writer.WriteLine("220 sink");
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						string command = line.ToUpperInvariant();
						if (command.StartsWith("DATA"))
						{
							writer.WriteLine("354 go on");
							StringBuilder data = new StringBuilder();
							// A line holding only "." ends the message body.
							while ((line = reader.ReadLine()) != null && line != ".")
								data.Append(line).Append("\n");
							lock (Messages)
								Messages.Add(Decode(data.ToString()));
							writer.WriteLine("250 kept");
						}
						else if (command.StartsWith("QUIT"))
						{
							writer.WriteLine("221 bye");
							break;
						}
						else
							writer.WriteLine(command.StartsWith("EHLO") ? "250 sink" : "250 OK");
					}
				}
		}
		catch (SocketException)
		{
		}
		catch (ObjectDisposedException)
		{
		}
	}

	private static string Decode(string raw)
	{
		StringBuilder text = new StringBuilder(raw);
		// Blocks of 16 or more base64 characters after a blank line are decoded and appended; the
		// raw text stays, so a test can match either form.
		foreach (Match block in Regex.Matches(raw, @"\n\n([A-Za-z0-9+/=\n]{16,})"))
			try
			{
				text.Append("\n").Append(Encoding.UTF8.GetString(Convert.FromBase64String(block.Groups[1].Value.Replace("\n", ""))));
			}
			catch (FormatException)
			{
			}
		return text.ToString();
	}

	public void Dispose()
	{
		listener.Stop();
	}
}

// Runs code that ends with message boxes, closing each box and keeping its caption and button texts.
internal static class MessageBoxes
{
	public static List<string> Closing(Action action)
	{
		List<string> texts = new List<string>();
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		// A Windows Forms timer ticks only while messages are pumped, which a shown modal message
		// box does.
		timer.Interval = 100;
		timer.Tick += delegate
		{
			// The open forms are copied first because closing one changes Application.OpenForms.
			foreach (System.Windows.Forms.Form form in new List<System.Windows.Forms.Form>(System.Linq.Enumerable.Cast<System.Windows.Forms.Form>(System.Windows.Forms.Application.OpenForms)))
				if (form.GetType().Name.Contains("MessageBox"))
				{
					// The form's Text is the box's caption.
					texts.Add(form.Text);
					form.Close();
				}
		};
		timer.Start();
		try
		{
			action();
		}
		finally
		{
			timer.Stop();
		}
		return texts;
	}
}
