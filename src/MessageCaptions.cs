/// <summary>
/// The program's names and captions, and the parts of the event filter given to the collect engine.
/// </summary>
public static class MessageCaptions
{
	public static string GetProductName() { return "File Server Change Reporter"; }
	public static string GetJobName() { return "File Server Change Reporter"; }
	public static string GetUnexpectedErrorText() { return "Unexpected error: "; }
	public static string GetDbType() { return "FSCR"; }
	public static string GetProductKey() { return "FSCR"; }
	public static string GetCaption() { return "File Server Change Reporter"; }
	public static string GetTitle() { return "File Server Change Reporter - Reports"; }
	public static string GetPagesDialogTitle() { return "Schedule"; }
	/// <summary>
	/// The doubled backslash is a single backslash in the key name.
	/// </summary>
	public static string GetLicenseKeyName() { return "File Server Change Reporter\\License"; }
	public static string GetLicenseAbsenceValueName() { return "LicenseAbsent"; }
	// The event filter: "{footer}" = eventID;mask, eventID = the ids of the file-access events.
	public static string GetEventFilterFormat() { return "{0};{1}"; }
	/// <summary>
	/// There are four placeholders, one for each of the four event id getters below.
	/// </summary>
	public static string GetEventIdFilterFormat() { return "EventID={0},{1},{2},{3}"; }
	public static string GetObjectOpenEventId() { return "560"; }
	public static string GetObjectOpenForDeleteEventId() { return "563"; }
	public static string GetObjectDeletedEventId() { return "564"; }
	public static string GetObjectAccessEventId() { return "4663"; }
	/// <summary>
	/// The mask values are filled in here as one comma-separated text, such as
	/// ChangeSet.GetChangingAccesses gives.
	/// </summary>
	public static string GetAccessMaskFilterFormat() { return "Mask={0}"; }
	public static string GetTooltipText() { return "File Server Change Reporter"; }
	public static string GetStatusText() { return "Ready"; }
}
