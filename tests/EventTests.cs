/*
 * Checks how ChangeRecord turns KEY=value event text into an action for each server kind. It then
 * runs a program copy end to end. Events dropped into a server's dump folder name the remover in
 * the change mail and fill in the access mail. Events imported from a saved file are joined to the
 * changes kept beside the snapshot that matches their time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FSCRLib;
using NetWrixLib.DataBase;
using NetWrixLib.DataBase.FS;
using Xunit;

public class EventTests
{
	// An event record as the servers' security log gives it, KEY=value pairs.
	private static string Event(string type, string user, string localPath, string accesses, DateTime time)
	{
		// Every pair ends with ';', and the time carries milliseconds. OBJECTNAME is a local path,
		// which the program maps to its UNC form through the share map.
		return "EVENTID=560;OBJECTSERVER=Security;OBJECTTYPE=File;TYPE=" + type + ";TIME=" + time.ToString("yyyy-MM-ddTHH:mm:ss.fff") +
			";USER=" + user + ";OBJECTNAME=" + localPath + ";ACCESSES=" + accesses + ";SIZE=0;";
	}

	/// <summary>
	/// Each row gives the server kind, the leading fields, the access list, the expected action and
	/// IsRemoved. For a Windows2003 File, DELETE alone gives Unknown yet IsRemoved true, while the
	/// same access on a Key gives neither. For NetBox, DELETE,DeleteChild gives Removed; for EMC,
	/// Remove,CreateDir gives Added. The rows also switch between ACCESSES and ACCESSMASK as the
	/// field name.
	/// </summary>
	[Theory]
	[InlineData(ServerType.Windows2003, "OBJECTSERVER=Security;OBJECTTYPE=File;ACCESSES=", "DELETE", ChangeType.Unknown, true)]
	[InlineData(ServerType.Windows2003, "OBJECTSERVER=Security;OBJECTTYPE=Folder;ACCESSMASK=", "AddSubdirectory", ChangeType.Added, false)]
	[InlineData(ServerType.Windows2003, "OBJECTSERVER=Security;OBJECTTYPE=File;ACCESSES=", "WriteData", ChangeType.Modified, false)]
	[InlineData(ServerType.Windows2003, "OBJECTSERVER=Security;OBJECTTYPE=File;ACCESSES=", "DeleteChild", ChangeType.Removed, false)]
	[InlineData(ServerType.Windows2003, "OBJECTSERVER=Security;OBJECTTYPE=Key;ACCESSES=", "DELETE", ChangeType.Unknown, false)]
	[InlineData(ServerType.NetBox, "OBJECTTYPE=File;ACCESSMASK=", "DELETE,DeleteChild", ChangeType.Removed, false)]
	[InlineData(ServerType.NetBox, "OBJECTTYPE=Folder;ACCESSES=", "AddFile", ChangeType.Unknown, false)]
	[InlineData(ServerType.EMC, "ACCESSES=", "Unlink", ChangeType.Removed, false)]
	[InlineData(ServerType.EMC, "ACCESSES=", "Remove,CreateDir", ChangeType.Added, false)]
	public void RecordsOfEachServerKindGiveTheirActionFromTheAccessMask(ServerType server, string kind, string accesses, ChangeType action, bool removed)
	{
		// Every row shares the success type and the user CONTOSO\alice, whose part after the
		// backslash is expected in ServerName.
		ChangeRecord record = new ChangeRecord(kind + accesses + ";TYPE=Success Audit;USER=CONTOSO\\alice;OBJECTNAME=C:\\Data\\x;SIZE=1;", server);

		Assert.Equal(action, record.Action);
		Assert.Equal(removed, record.IsRemoved);
		Assert.Equal(EventType.Success, record.EventKind);
		Assert.Equal("alice", record.ServerName);
	}

	// The security log may write a path in other letter case than the share map.
	[Fact]
	public void AuditRunNamesWhoRemovedAnObjectAndReportsTheAccesses()
	{
		string root = TestEnvironment.TempDir();
		string host = TestEnvironment.HostWithShares(root, "docs");
		string app = TestEnvironment.ProgramCopy(root, host);
		string docs = Path.Combine(root, "docs");
		Directory.CreateDirectory(Path.Combine(docs, "old"));
		File.WriteAllText(Path.Combine(docs, "target.txt"), "1");
		// The free edition's dump folder for FS01 under the Default profile; the events file is
		// written there between the two runs.
		string dump = Path.Combine(host, "RepositoryFree", "Changes", "Default", "FS01");
		List<string> mails = TestEnvironment.AuditRuns(app, delegate
		{
			Directory.Delete(Path.Combine(docs, "old"));
			DateTime now = DateTime.UtcNow;
			// Bob's event is a failed DELETE whose path has the share folder upper-cased, so it
			// checks that the mapping to \\FS01\docs ignores letter case.
			File.WriteAllLines(Path.Combine(dump, RepositoryLib.Repository.EventFileName("FS01", now, 1)), new string[] {
				Event("Success Audit", "CONTOSO\\alice", Path.Combine(docs, "old"), "DELETE", now),
				Event("Failure Audit", "CONTOSO\\bob", Path.Combine(docs.ToUpperInvariant(), "target.txt"), "DELETE", now) });
			// Keeps the next run at least a second after the events' time stamp.
			System.Threading.Thread.Sleep(1100);
		});

		// The last two mails of the runs are the change report and then the access report.
		string changes = mails[mails.Count - 2];
		string accesses = mails[mails.Count - 1];
		// The change row leaves the details cell empty and takes the user from Alice's event.
		Assert.Contains("<td>Removed</td><td>Folder</td><td>\\\\FS01\\docs\\old</td><td></td><td>CONTOSO\\alice</td>", changes);
		// The access row writes the DELETE access as Delete.
		Assert.Contains("<td>Success</td><td>Folder</td><td>\\\\FS01\\docs\\old</td><td>Delete</td><td>CONTOSO\\alice</td>", accesses);
		Assert.Contains("<td>Failure</td><td>File</td><td>\\\\FS01\\docs\\target.txt</td><td>Delete</td><td>CONTOSO\\bob</td>", accesses);
		// The counts follow the event types: one Success Audit and one Failure Audit.
		Assert.Contains("Accesses: 1 successful, 1 failed.", accesses);
	}

	[Fact]
	public void ImportedEventsJoinTheChangesKeptBesideTheSnapshotOfTheirTime()
	{
		string root = TestEnvironment.TempDir();
		string host = TestEnvironment.HostWithShares(root, "docs");
		string app = TestEnvironment.ProgramCopy(root, host);
		// An empty delegate still gives two runs, hence snapshots[0] and snapshots[1].
		TestEnvironment.AuditRuns(app, delegate { });
		string dump = Path.Combine(host, "RepositoryFree", "Changes", "Default", "FS01");
		List<DateTime> snapshots = FSSnapFunctions.GetAvailableSnapshotsByMO(Path.Combine(host, "RepositoryFree"), null, "FS01");
		// An empty events file named for snapshots[1] sits in the dump folder before the import.
		File.WriteAllText(Path.Combine(dump, RepositoryLib.Repository.EventFileName("FS01", snapshots[1], 0)), string.Empty);
		string saved = Path.Combine(root, "saved.evt");
		// Both saved events fall half a second after snapshots[0], which places them in the step
		// ending at snapshots[1].
		File.WriteAllLines(saved, new string[] {
			Event("Success Audit", "CONTOSO\\carol", Path.Combine(root, "docs", "report.txt"), "DELETE", snapshots[0].AddMilliseconds(500)),
			Event("Success Audit", "CONTOSO\\dave", Path.Combine(root, "docs", "read.txt"), "ReadData", snapshots[0].AddMilliseconds(500)) });
		NetWrixLib.HostSettings.Folder = host;
		CTaskInfo task = new CTaskInfo();
		task.ServerList.Add(new CTaskInfo.ServerShare("FS01"));
		AppStartup.TaskConfig = task;

		List<string> messages = MessageBoxes.Closing(delegate { new EventTaskRunner().ProcessTasks(new List<string> { saved }, dump, "FS01", task); });

		Assert.Contains(MessageTexts.GetEventImportCaption(), messages);
		sessioninterfaces.ChangesManager.ChangesManager manager = new sessioninterfaces.ChangesManager.ChangesManager(dump, sessioninterfaces.eSessionProvider.ChangesManager);
		// The changes kept beside snapshots[1] are read back through the same manager that the
		// program uses.
		FSObjects kept = manager.ReadChanges<FSObjects>(manager.ConstructChangesFileName(snapshots[1], FSSnapFunctions.GetSnapshotFileExt()));
		// Only Carol's DELETE is kept; Dave's ReadData event is not among the accesses.
		FSAccessElem access = Assert.Single(kept.fso_access);
		Assert.Equal("CONTOSO\\carol", access.WhoChanged);
		Assert.Equal("\\\\FS01\\docs\\report.txt", access.strObjectPath);

		// A saved file that the collect engine cannot read is reported, not imported.
		messages = MessageBoxes.Closing(delegate { new EventTaskRunner().ProcessTasks(new List<string> { saved + ".gone" }, dump, "FS01", task); });
		Assert.Contains(LocalizedText.GetText167(), messages);
	}
}
