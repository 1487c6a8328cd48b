using System;
using System.Collections;
using System.Collections.Generic;

public enum ReportCompareType
{
	Changes = 0,
	Access,
	UnlicensedServersChanges,
	ConfigSnapshots,
	ADChanges,
	ADChangesWithDetails,
	AddAfterChange,
	RemoveOld,
	RemoveBeforeChange,
	Actions,
	StateOverTime,
	State_Reconvol,
	Overview
}

public enum ReportStatus
{
	Success,
	Warning,
	Error
}

public enum ProductWorkingType
{
	Undefined
}

public enum CompareMode
{
	Disabled,
	Enabled,
	Extended
}

public enum PolicyMode
{
	None = 0,
	Failure = 1,
	Success = 2,
	Both = 3
}

public enum SettingFlag
{
	None = 0
}

[Flags]
public enum ButtonFlags
{
	None = 0,
	Backward = 1,
	Forward = 2,
	Finish = 4,
	Cancel = 8
}

/// <summary>
/// The wizard's pages, in their order.
/// </summary>
public enum PageKind
{
	Servers = 0,
	Results = 1
}

/// <summary>
/// A position in a snapshot file: the object key of the row that starts there, and which side it belongs to.
/// </summary>
public sealed class StreamPosition
{
	public string Key;
	public long Position;
	public bool IsLeft;

	public StreamPosition(string line, long position, bool isLeft)
	{
		int hash = line.IndexOf('#');
		Key = hash < 0 ? line : line.Substring(0, hash);
		Position = position;
		IsLeft = isLeft;
	}
}

/// <summary>
/// Key-to-index maps of the six event record parsers of ChangeRecord, built on first use.
/// </summary>
public static class LookupTables
{
	public static Dictionary<string, int> KeyIndexFirst;
	public static Dictionary<string, int> KeyIndexSecond;
	public static Dictionary<string, int> KeyIndexThird;
	public static Dictionary<string, int> KeyIndexFourth;
	public static Dictionary<string, int> KeyIndexFifth;
	public static Dictionary<string, int> KeyIndexSixth;
}

/// <summary>
/// The results of the wizard's three checks.
/// </summary>
public sealed class ConfigCheck
{
	public bool FirstPassed = true;
	public bool SecondPassed = true;
	public bool ThirdPassed = true;

	public bool GetFirstPassed() { return FirstPassed; }
	public bool GetSecondPassed() { return SecondPassed; }
	public bool GetThirdPassed() { return ThirdPassed; }
}

public sealed class ReportInfo
{
}
