/// <summary>
/// The texts of the task console's e-mail settings.
/// </summary>
public static class MainFormStrings
{
	public static string sstrSmtpCaption = "SMTP settings";
	public static string sstrSmtpServerRequiresAuth = "The SMTP server requires authentication";
	public static string sstrAuthUsername = "User name:";
	public static string sstrAuthPassword = "Password:";
	public static string sstrChangeCaption = "Change...";
	public static string sstrUseSSL = "Use SSL";
}
