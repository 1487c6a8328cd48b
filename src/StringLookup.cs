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
	static public string GetAccessMaskFilterFormat()
	{
		string strRet = MessageCaptions.GetAccessMaskFilterFormat();
		return strRet;
	}

	static public string GetEventFilterFormat()
	{
		string strRet = MessageCaptions.GetEventFilterFormat();
		return strRet;
	}

	static public string GetObjectDeletedEventId()
	{
		string strRet = MessageCaptions.GetObjectDeletedEventId();
		return strRet;
	}

	static public string GetObjectAccessEventId()
	{
		string strRet = MessageCaptions.GetObjectAccessEventId();
		return strRet;
	}

	static public string GetObjectOpenEventId()
	{
		string strRet = MessageCaptions.GetObjectOpenEventId();
		return strRet;
	}

	static public string GetObjectOpenForDeleteEventId()
	{
		string strRet = MessageCaptions.GetObjectOpenForDeleteEventId();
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

	static public string GetEventIdFilterFormat()
	{
		string strRet = MessageCaptions.GetEventIdFilterFormat();
		return strRet;
	}

	static public string GetPagesDialogTitle()
	{
		string strRet = MessageCaptions.GetPagesDialogTitle();
		return strRet;
	}
}	
