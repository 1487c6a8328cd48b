/*
 * Parses a full command line into a task, keeps it as the scheduler profile of a job, and reads it
 * back into a fresh task. A second test lists lines the parser must refuse.
 */
using FSCRLib;
using Xunit;

public class CmdLineParserTests
{
	[Fact]
	public void ParametersKeptForTheProfileReadBackIntoTheTask()
	{
		// A fresh folder, so the stub's ScheduledTasks.txt holds only this job.
		NetWrixLib.HostSettings.Folder = TestEnvironment.TempDir();
		NetWrixLib.TaskScheduler.CScheduledTaskMaster.SetJobName("Test Job");
		CTaskInfo task = new CTaskInfo();
		// "%5C" is an escaped backslash, so the second entry is \\FS02\docs. The double spaces
		// between switches are accepted.
		Assert.True(CmdLineParser.ParseParams("/server:FS01  /server:%5C%5CFS02%5Cdocs;0110;NetBox  /smtp:mail.local  /port:2525  /to:a@b.c,d@e.f  /disposition:Link  /history:3  /mode:SaveChanges", ref task));
		// Set after parsing, overriding /mode:SaveChanges, so the read-back value shows that the
		// profile keeps ProcMode itself.
		task.ProcMode = CTaskInfo.ProcessingMode.ProcessSnapshots;

		CmdLineParser.GetParamsLineProfile(task);
		CTaskInfo read = new CTaskInfo();
		CmdLineParser.ParseParamsProfile("=" + task.profileName, ref read);

		// FS02 comes from the host part of the UNC path.
		Assert.Equal(new string[] { "FS01", "FS02" }, read.GetUniqueServers().ToArray());
		Assert.True(read.ServerList[1].accessReport && read.ServerList[1].failtureAccessReport && !read.ServerList[1].changesReport);
		Assert.Equal(ServerType.NetBox, read.ServerList[1].ServerType);
		Assert.Equal("mail.local", read.strSmtpServer);
		Assert.Equal(2525, read.iSmtpPort);
		Assert.Equal("a@b.c,d@e.f", read.strMailTo);
		Assert.Equal(EmailReportDisposition.Link, read.ReportDisposition);
		Assert.True(read.bSaveHistory);
		Assert.Equal(3, read.iMonthsToSave);
		Assert.Equal(CTaskInfo.ProcessingMode.ProcessSnapshots, read.ProcMode);
	}

	[Fact]
	public void BadParametersAreRefused()
	{
		CTaskInfo task = new CTaskInfo();
		Assert.False(CmdLineParser.ParseParams("/server:FS01 /colour:blue", ref task));
		Assert.False(CmdLineParser.ParseParams("/smtp:mail.local", ref task));
		// A two-digit flags field with no server type is refused.
		Assert.False(CmdLineParser.ParseParams("/server:FS01;11", ref task));
		Assert.False(CmdLineParser.ParseParams(string.Empty, ref task));
	}
}
