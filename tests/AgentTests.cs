/*
 * Runs the agent installer against a host folder whose share map gives FS01 a docs share and an
 * ADMIN$ share, then checks where the result file lands and what it lists. A server that the map
 * does not know must fail, with its name in LastError.
 */
using System.IO;
using FSCRLib;
using Xunit;

public class AgentTests
{
	// A whole-server entry: the agent audits the server's shares, not its admin share.
	[Fact]
	public void InstalledAgentLeavesTheServersSnapshotInItsDumpFolder()
	{
		string root = TestEnvironment.TempDir();
		NetWrixLib.HostSettings.Folder = TestEnvironment.HostWithShares(root, "docs");
		Directory.CreateDirectory(Path.Combine(root, "admin"));
		File.AppendAllText(Path.Combine(NetWrixLib.HostSettings.Folder, "Shares.txt"), "FS01\tADMIN$\t" + Path.Combine(root, "admin") + "\n");
		File.WriteAllText(Path.Combine(root, "docs", "report.txt"), "q4");
		CTaskInfo task = new CTaskInfo();
		task.strLocalSavePath = Path.Combine(root, "repository");
		task.ServerList.Add(new CTaskInfo.ServerShare("FS01"));
		// The installer is given only the server name, so the repository path behind the expected
		// dump folder reaches it through this static task, which must be set before the installer
		// runs.
		AppStartup.TaskConfig = task;

		AgentInstaller installer = new AgentInstaller("FS01");
		Assert.True(installer.InstallAndStartAgent(), installer.LastError);

		Assert.Equal(Path.Combine(FSSnapFunctions.GetDumpDir(task.strLocalSavePath, null, "FS01"), Path.GetFileName(installer.ResultFilePath)), installer.ResultFilePath);
		string[] lines = File.ReadAllLines(installer.ResultFilePath);
		// Exactly two lines, the second being report.txt under its UNC name, so nothing from the
		// ADMIN$ folder entered the file.
		Assert.Equal(2, lines.Length);
		Assert.StartsWith("\\\\FS01\\docs\\report.txt#File#", lines[1]);

		// FS99 has no line in Shares.txt.
		AgentInstaller unknown = new AgentInstaller("FS99");
		Assert.False(unknown.InstallAndStartAgent());
		Assert.Contains("FS99", unknown.LastError);
	}
}
