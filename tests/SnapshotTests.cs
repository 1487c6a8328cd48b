/*
 * Checks that analysing a server's shares writes one snapshot file of its objects, listed
 * depth-first in lines ObjectPathInfo can parse. It also checks that a server with an unreachable
 * share keeps no snapshot at all. Compare writes two snapshot files from key lists through
 * SessionBatch.SnapshotLine and returns ChangeComparer's changes as sorted text, so each assertion
 * on it reads as one string.
 */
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
		// The share map gives server FS01 the single share docs, served from root/docs.
		NetWrixLib.HostSettings.Folder = TestEnvironment.HostWithShares(root, "docs");
		Directory.CreateDirectory(Path.Combine(root, "docs", "b"));
		File.WriteAllText(Path.Combine(root, "docs", "b", "x.txt"), "12345");
		File.WriteAllText(Path.Combine(root, "docs", "a.txt"), "1");
		CTaskInfo task = new CTaskInfo();
		task.strLocalSavePath = Path.Combine(root, "repository");
		task.ServerList.Add(new CTaskInfo.ServerShare("FS01"));
		AppStartup.TaskConfig = task;

		SessionBatch batch = new SessionBatch(task);
		batch.AnalyzeShares();

		// Only one server is in the task, so exactly one snapshot file is expected.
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
				// The size is read back as text; x.txt holds the five characters "12345".
				Assert.Equal("5", ((ObjectAttribute)info.properties["size"]).Value);
				Assert.StartsWith("O:S-1-22-1-", info.GetSecurityDescriptor());
			}
		}
		// The share itself comes first, and each folder is followed by its own contents.
		Assert.Equal(new string[] { "\\\\FS01\\docs", "\\\\FS01\\docs\\a.txt", "\\\\FS01\\docs\\b", "\\\\FS01\\docs\\b\\x.txt" }, keys.ToArray());
		Assert.Equal("FS01", FSSnapFunctions.GetServerNameByPathDump(batch.LocalFileNames()[0]));
		// No earlier snapshot exists for this server, so the run warns that this is its first.
		Assert.Contains("first snapshot", batch.GetInformation()[0].strWarning);

		// A share that cannot be reached leaves no part of its server's snapshot to be compared later.
		File.AppendAllText(Path.Combine(NetWrixLib.HostSettings.Folder, "Shares.txt"), "FS02\tdata\t" + root + "\nFS02\tgone\t" + Path.Combine(root, "gone") + "\n");
		// FS02 has a reachable share, data, and a share, gone, whose folder is never created.
		task.ServerList[0] = new CTaskInfo.ServerShare("FS02");
		Assert.Throws<NetShareEnumException>(delegate { new SessionBatch(task).AnalyzeShares(); });
		// The snapshot of the reachable share data must not be kept either.
		Assert.Empty(Directory.GetFiles(FSSnapFunctions.GetDumpDir(task.strLocalSavePath, AppStartup.GetProfileName(), "FS02")));
	}

	// Two snapshots of one share, written without a byte-order mark as other tools write them; the changes found.
	private static string Compare(string[] oldKeys, string[] newKeys)
	{
		string root = TestEnvironment.TempDir();
		string[] files = { Path.Combine(root, "old.FSCR"), Path.Combine(root, "new.FSCR") };
		string[][] keys = { oldKeys, newKeys };
		for (int i = 0; i < 2; i++)
			File.WriteAllText(files[i], string.Join("", System.Array.ConvertAll(keys[i], delegate (string key) { return SessionBatch.SnapshotLine("\\\\FS01\\docs\\" + key, root, "Folder") + "\r\n"; })), new System.Text.UTF8Encoding(false));
		List<string> found = new List<string>();
		foreach (NetWrixLib.DataBase.FS.FSChangeElem change in new ChangeComparer(new CTaskInfo()).CompareFiles(files[0], files[1], files[1]).changes)
			found.Add(change.ctChangeType + " " + change.strObjectPath.Replace("\\\\FS01\\docs\\", ""));
		// Sorting makes the result independent of the order in which the comparer reports changes.
		found.Sort();
		return string.Join(", ", found.ToArray());
	}

	[Fact]
	public void ComparisonFindsEveryAddedAndRemovedObject()
	{
		// The new file is not in name order and adds bc next to its prefix b; all three additions
		// must still be found.
		Assert.Equal("Added a, Added b, Added bc", Compare(new[] { "f", "z" }, new[] { "f", "a", "b", "bc", "z" }));
		Assert.Equal("Added a, Removed zz", Compare(new[] { "m", "z", "zz" }, new[] { "a", "m", "z" }));
		// Names with non-ASCII characters, written without a byte-order mark, must match in both
		// files, so only a is reported.
		Assert.Equal("Added a", Compare(new[] { "\u00e9t\u00e9", "z" }, new[] { "\u00e9t\u00e9", "a", "z" }));
	}
}
