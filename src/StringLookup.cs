using System.Windows.Forms; 
using FSCRLib;
using NetWrixLib;
using NetWrixLib.DataBase.FS; 
using NetWrixLib.AuditConfig;
using NetWrixLib.LocalDB;
using Microsoft.Win32; 
using NetWrix.ChangeReporterProviderLib;

public sealed class StringLookup
{
	static public string GetHeaderText()
	{
		string strRet = MessageCaptions.GetHeaderText();
		return strRet;
	}

	static public string GetFooterText()
	{
		string strRet = MessageCaptions.GetFooterText();
		return strRet;
	}

	static public string GetSubjectText()
	{
		string strRet = MessageCaptions.GetSubjectText();
		return strRet;
	}

	static public string GetBodyText()
	{
		string strRet = MessageCaptions.GetBodyText();
		return strRet;
	}

	static public string GetLabelText()
	{
		string strRet = MessageCaptions.GetLabelText();
		return strRet;
	}

	static public string GetHintText()
	{
		string strRet = MessageCaptions.GetHintText();
		return strRet;
	}

	static public string GetTooltipText()
	{
		string strRet = MessageCaptions.GetTooltipText();
		return strRet;
	}

	static public string GetStatusText()
	{
		string strRet = MessageCaptions.GetStatusText();
		return strRet;
	}

	static public string GetErrorText()
	{
		string strRet = MessageCaptions.GetErrorText();
		return strRet;
	}

	static public string GetPagesDialogTitle()
	{
		string strRet = MessageCaptions.GetPagesDialogTitle();
		return strRet;
	}
}	
