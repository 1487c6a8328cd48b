/// <summary>
/// The program's message texts.
/// </summary>
public static class MessageTexts
{
	/// <summary>
	/// The import caption pairs with these messages. GetEventImportError ends in a colon and a
	/// space, so the cause can be appended directly.
	/// </summary>
	public static string GetEventsImportedText() { return "The events were imported."; }
	public static string GetEventImportCaption() { return "Event import"; }
	public static string GetEventImportError() { return "Cannot import the events: "; }
	public static string GetShareDialogCaption() { return "Edit server or share"; }
	public static string GetSelectShareTitle() { return "Select a share"; }
	public static string GetAuditProblemsHeader() { return "Objects with incomplete audit settings:"; }
	/// <summary>
	/// The C# literal holds two backslashes, which start a computer name in a UNC path such as
	/// \\server.
	/// </summary>
	public static string GetComputerPrefix() { return "\\\\"; }
	public static string GetLocalText() { return "Local: "; }
	/// <summary>
	/// The arrow is padded with spaces so it can sit directly between two mode names.
	/// </summary>
	public static string GetModeSeparator() { return " -> "; }
	public static string GetPeriodText() { return "for the period "; }
	public static string GetProcessFinishedText() { return "No snapshot was taken: check the servers and shares of the task."; }
	public static string GetSmtpPasswordNotFilled() { return "Enter the SMTP password."; }
	public static string GetSmtpUserNotFilled() { return "Enter the SMTP user name."; }
	public static string GetTakeSnapshotError() { return "Cannot take the snapshot: "; }
}
