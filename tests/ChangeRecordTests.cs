/*
 * Builds a change-record message from StringTable entries. It then checks that ChangeRecord, for a
 * Windows2003 server, fills in the size, event kind, time, both halves of the user value, the
 * object name and the action.
 */
using System;
using NetWrixLib.DataBase;
using NetWrixLib.DataBase.FS;
using FSCRLib;
using Xunit;

public class ChangeRecordTests
{
	/// <summary>
	/// Joins each id/value pair as the table entry of the id, a separator entry, the value and a
	/// terminator entry. The ids come as decimal strings, and an odd number of arguments throws
	/// when pairs[i + 1] runs past the end.
	/// </summary>
	private static string Record(params string[] pairs)
	{
		string record = string.Empty;
		for (int i = 0; i < pairs.Length; i += 2)
			record += StringTable.Get(int.Parse(pairs[i])) + StringTable.Get(1212693306) + pairs[i + 1] + StringTable.Get(1212693298);
		return record;
	}

	[Fact]
	public void WindowsFileRecordParsesIntoItsFields()
	{
		string message = StringTable.Get(1212693374) + StringTable.Get(1212693298) + StringTable.Get(1212693353) + StringTable.Get(1212693298) +
			Record("1212693282", "3000000000", "1212693289", StringTable.Get(1212693432), "1212693278", "2026-12-01 10:20:30",
				"1212693253", "CONTOSO\\alice", "1212693490", "C:\\Data\\report.txt", "1212693451", StringTable.Get(1212693746));

		ChangeRecord record = new ChangeRecord(message, ServerType.Windows2003);

		// 3000000000 is beyond the int range, so this checks that Size is read as a long.
		Assert.Equal(3000000000L, record.Size);
		Assert.Equal(EventType.Success, record.EventKind);
		Assert.Equal(new DateTime(2026, 12, 1, 10, 20, 30), record.ChangeTime);
		// The user value CONTOSO\alice is split at the backslash: the assertions expect the part
		// before it in OwnerName and the part after it in ServerName.
		Assert.Equal("CONTOSO", record.OwnerName);
		Assert.Equal("alice", record.ServerName);
		Assert.Equal("C:\\Data\\report.txt", record.ObjectName);
		Assert.Equal(ChangeType.Modified, record.Action);
	}
}
