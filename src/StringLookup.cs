/*
 * Static pass-through accessors: each method returns the string obtained from the MessageCaptions
 * method of the same name, unchanged. Callers get one class for the filter formats, event id
 * strings, tooltip, status and pages dialog title. Nothing is cached, formatted or checked here,
 * so every call goes to MessageCaptions again. Any change in what those values hold must be made
 * there, not in this class.
 */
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
		return MessageCaptions.GetAccessMaskFilterFormat();
	}

	static public string GetEventFilterFormat()
	{
		return MessageCaptions.GetEventFilterFormat();
	}

	static public string GetObjectDeletedEventId()
	{
		return MessageCaptions.GetObjectDeletedEventId();
	}

	static public string GetObjectAccessEventId()
	{
		return MessageCaptions.GetObjectAccessEventId();
	}

	static public string GetObjectOpenEventId()
	{
		return MessageCaptions.GetObjectOpenEventId();
	}

	static public string GetObjectOpenForDeleteEventId()
	{
		return MessageCaptions.GetObjectOpenForDeleteEventId();
	}

	static public string GetTooltipText()
	{
		return MessageCaptions.GetTooltipText();
	}

	static public string GetStatusText()
	{
		return MessageCaptions.GetStatusText();
	}

	static public string GetEventIdFilterFormat()
	{
		return MessageCaptions.GetEventIdFilterFormat();
	}

	static public string GetPagesDialogTitle()
	{
		return MessageCaptions.GetPagesDialogTitle();
	}
}	
