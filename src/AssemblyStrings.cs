/// <summary>
/// Button captions and labels shared by the dialogs.
/// </summary>
public static class AssemblyStrings
{
	public static string OkCaption = "OK";
	public static string CancelCaption = "Cancel";
	public static string sstrDateTimeChange = "Schedule of the report:";
}
