/*
 * Starts a program copy with a server and SMTP switches pointed at a local sink, then checks the
 * mails and the repository it leaves. This is done for each licence record in the full edition,
 * and for an expired record in the free edition.
 */
using System.IO;
using Xunit;

// A scheduled run: in the full edition the licence server refuses and the stored licence record picks the report.
public class LicenseTests
{
	/// <summary>
	/// With no License.txt, the refusal says the licence has expired; the two record fields choose
	/// between the other texts.
	/// </summary>
	[Theory]
	[InlineData(null, "The licence has expired.")]
	[InlineData("Expired=false\nOldGeneration=true\n", "belongs to an earlier product generation")]
	[InlineData("Expired=false\nOldGeneration=false\n", "The licence is not valid.")]
	public void FullEditionMailsTheRefusalReportTheRecordSelectsAndTakesNoSnapshot(string record, string text)
	{
		string root = TestEnvironment.TempDir();
		string host = TestEnvironment.HostWithShares(root, "docs");
		if (record != null)
			File.WriteAllText(Path.Combine(host, "License.txt"), record);
		string app = TestEnvironment.ProgramCopy(root, host, "full");
		using (SmtpSink sink = new SmtpSink())
		{
			TestEnvironment.Run(app, "/server:FS01", "/smtp:127.0.0.1", "/port:" + sink.Port, "/to:admin@example.com");

			// The first mail carries the refusal text, and the second the licence subject.
			Assert.Equal(2, sink.Messages.Count);
			Assert.Contains(text, sink.Messages[0]);
			Assert.Contains("Subject: File Server Change Reporter: licence", sink.Messages[1]);
		}
		// No Changes folder under Repository shows that no snapshot was taken.
		Assert.False(Directory.Exists(Path.Combine(host, "Repository", "Changes")));
	}

	[Fact]
	public void FreeEditionRunsTheAuditWhateverTheRecord()
	{
		string root = TestEnvironment.TempDir();
		string host = TestEnvironment.HostWithShares(root, "docs");
		// In the free edition this expired record is not consulted.
		File.WriteAllText(Path.Combine(host, "License.txt"), "Expired=true\n");
		string app = TestEnvironment.ProgramCopy(root, host);
		using (SmtpSink sink = new SmtpSink())
		{
			TestEnvironment.Run(app, "/server:FS01", "/smtp:127.0.0.1", "/port:" + sink.Port, "/to:admin@example.com");

			Assert.Contains("Subject: File Server Change Reporter: change report", sink.Messages[0]);
		}
		// A single snapshot in the free edition's folder shows that the run audited FS01 despite
		// Expired=true.
		Assert.Single(Directory.GetFiles(Path.Combine(host, "RepositoryFree", "Changes", "Default", "FS01"), "*.FSCR"));
	}
}
