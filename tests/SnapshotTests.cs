using System.Collections.Generic;
using System.IO;
using FSCRLib;
using FSCRLib.ShareAnalysis;
using Xunit;

public class SnapshotTests
{
	[Fact]
	public void SnapshotListsTheTreeDepthFirstInTheFormObjectPathInfoReads()
	{
		string root = TestEnvironment.TempDir();
		NetWrixLib.HostSettings.Folder = TestEnvironment.HostWithShares(root, "docs");
		Directory.CreateDirectory(Path.Combine(root, "docs", "b"));
		File.WriteAllText(Path.Combine(root, "docs", "b", "x.txt"), "12345");
		File.WriteAllText(Path.Combine(root, "docs", "a.txt"), "1");
		CTaskInfo task = new CTaskInfo();
		task.strLocalSavePath = Path.Combine(root, "repository");
		task.ServerList.Add(new CTaskInfo.ServerShare("FS01"));
		AppStartup.TaskConfig = task;

		SessionBatch batch = new SessionBatch(task);
		batch.bad();

		Assert.Single(batch.LocalFileNames());
		List<string> keys = new List<string>();
		foreach (string line in File.ReadAllLines(batch.LocalFileNames()[0]))
		{
			ObjectPathInfo info = new ObjectPathInfo(line);
			info.Parse();
			keys.Add(info.objectGuid);
			if (info.objectGuid == "\\\\FS01\\docs\\b\\x.txt")
			{
				Assert.Equal("File", info.objectType);
				Assert.Equal(Path.Combine(root, "docs", "b", "x.txt"), info.localObjectPath);
				Assert.Equal("5", ((ShareMembers)info.properties["size"]).Members);
				Assert.StartsWith("O:S-1-22-1-", info.GetSecurityDescriptor());
			}
		}
		Assert.Equal(new string[] { "\\\\FS01\\docs", "\\\\FS01\\docs\\a.txt", "\\\\FS01\\docs\\b", "\\\\FS01\\docs\\b\\x.txt" }, keys.ToArray());
		Assert.Equal("FS01", FSSnapFunctions.GetServerNameByPathDump(batch.LocalFileNames()[0]));
		Assert.Contains("first snapshot", batch.GetInformation()[0].strWarning);
	}
}
