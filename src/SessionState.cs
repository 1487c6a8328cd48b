using System;
using System.Windows.Forms; 
using FSCRLib;
using NetWrixLib;
using NetWrixLib.DataBase.FS; 
using NetWrixLib.AuditConfig;
using NetWrixLib.LocalDB;
using Microsoft.Win32; 
using NetWrix.ChangeReporterProviderLib;
using System.DirectoryServices;

public sealed class SessionState
{
	private ScanSettings options = new ScanSettings();
	private string sourceName = string.Empty;
	private string targetName = string.Empty;
	private bool hasChanges = false;
	private int retryCount = 0;
	private bool isPaused = false;
	private bool isEnabled = false;
	private int errorCount = 0;
	private int totalItems = 0;
	private bool isRunning = false;
	private bool isCompleted = false;
	private bool isCancelled = false;
	private bool isSilent = false;
	private bool isVerbose = false;
	private int progressValue = 0;
	private int maxValue = 0;
	private bool isLocked = false;
	private int lowerBound = -5;
	private int upperBound = -5;
	private int lastIndex = 0;
	private int currentIndex = -5;
	private bool isActive = false;

	public SessionState()
	{
	}

	public int GetCurrentIndex()
	{
		int intRet = currentIndex;
		return intRet;
	}

	public void SetCurrentIndex( int value )
	{
		currentIndex = value;
	}
	
	public int GetUpperBound()
	{
		int intRet = upperBound;
		return intRet;
	}

	public void SetUpperBound( int value )
	{
		upperBound = value;
	}		

	public int GetLowerBound()
	{
		int intRet = lowerBound;
		return intRet;
	}

	public void SetLowerBound( int value )
	{
		lowerBound = value;
	}

	public ScanSettings GetOptions()
	{
		ScanSettings objRet = options;
		return objRet;
	}

	public void SetOptions( ScanSettings value )
	{
		options = value;
	}

	public bool GetIsCancelled() 
	{
		bool bres = isCancelled;
		return bres;
	}

	public void SetIsCancelled( bool value )
	{
		isCancelled = value;
	}

	public bool GetIsCompleted()
	{
		bool bres = isCompleted;
		return bres;
	}

	public void SetIsCompleted( bool value )
	{
		isCompleted = value;
	}

	public bool GetIsActive()
	{
		bool bres = isActive;
		return bres;
	}

	public void SetIsActive( bool value )
	{
		isActive = value;
	}

	public bool GetIsRunning()
	{
		bool bres = isRunning;
		return bres;
	}

	public void SetIsRunning( bool value )
	{
		isRunning = value;
	}

	public int GetTotalItems()
	{
		int intRet = totalItems;
		return intRet;
	}

	public void SetTotalItems( int value )
	{
		totalItems = value;
	}

	public bool GetIsPaused()
	{
		bool bres = isPaused;
		return bres;
	}

	public void SetIsPaused( bool value )
	{
		isPaused = value;
	}

	public int GetErrorCount()
	{
		int intRet = errorCount;
		return intRet;
	}

	public void SetErrorCount( int value )
	{
		errorCount = value;
	}	

	public bool GetIsLocked()
	{
		bool bres = isLocked;
		return bres;
	}

	public void SetIsLocked( bool value )
	{
		isLocked = value;
	}

	public int GetLastIndex()
	{
		int intRet = lastIndex;
		return intRet;
	}

	public void SetLastIndex( int value )
	{
		lastIndex = value;
	}

	public bool GetIsEnabled()
	{
		bool bres = isEnabled;
		return bres;
	}

	public void SetIsEnabled( bool value )
	{
		isEnabled = value;
	}

	public int GetRetryCount()
	{
		int intRet = retryCount;
		return intRet;
	}

	public void SetRetryCount( int value )
	{
		retryCount = value;
	}

	public int GetMaxValue()
	{
		int intRet = maxValue;
		return intRet;
	}

	public void SetMaxValue( int value )
	{
		maxValue = value;
	}

	public int GetProgressValue()
	{
		int intRet = progressValue;
		return intRet;
	}

	public void SetProgressValue( int value )
	{
		progressValue = value;
	}

	public bool GetIsVerbose()
	{
		bool bres = isVerbose;
		return bres;
	}

	public void SetIsVerbose( bool value )
	{
		isVerbose = value;
	}

	public bool GetIsSilent()
	{
		bool bres = isSilent;
		return bres;
	}

	public void SetIsSilent( bool value )
	{
		isSilent = value;
	}

	public bool GetHasChanges()
	{
		bool bres = hasChanges;
		return bres;
	}

	public void SetHasChanges( bool value )
	{
		hasChanges = value;
	}

	public string GetTargetName()
	{
		string strRet = targetName;
		return strRet;
	}

	public void SetTargetName( string value )
	{
		targetName = value;
	}

	public string GetSourceName()
	{
		string strRet = sourceName;
		return strRet;
	}

	public void SetSourceName( string value )
	{
		sourceName = value;
	}
}

public sealed class ChangeTimeComparer : System.Collections.IComparer 
{
	public int Compare(object x, object y) 
	{
		int res = ( (FSChangeElem) x ).@when.CompareTo( ( (FSChangeElem) y ).@when );
		return res;
	}
}
