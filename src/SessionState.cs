/*
 * Holds the mutable state of one scan session as private fields, each read and written only
 * through a Get/Set method pair that stores or returns the value as given, with no validation,
 * change events or locking. Fields start at fixed defaults: the strings are empty, the flags
 * false, the counters 0, and lowerBound, upperBound and currentIndex -5. Callers can therefore
 * tell "never set" apart from a real zero index. ChangeTimeComparer is a separate non-generic
 * IComparer that orders FSChangeElem objects by their when member.
 */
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
	/// <summary>
	/// Starts as a new ScanSettings instance, so GetOptions returns non-null until SetOptions
	/// replaces it. SetOptions does not reject null.
	/// </summary>
	private ScanSettings options = new ScanSettings();
	/// <summary>
	/// Both names start empty rather than null, so callers can read Length without a null check
	/// until a setter stores null.
	/// </summary>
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
	/// <summary>
	/// The three index-like fields start at -5, unlike lastIndex, which starts at 0. A caller that
	/// tests against 0 or -1 will not see them as unset.
	/// </summary>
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
		return currentIndex;
	}

	/// <summary>
	/// The value is stored without any check against GetLowerBound or GetUpperBound. For example,
	/// SetCurrentIndex(100) with an upper bound of 10 is kept as 100.
	/// </summary>
	public void SetCurrentIndex( int value )
	{
		currentIndex = value;
	}
	
	public int GetUpperBound()
	{
		return upperBound;
	}

	public void SetUpperBound( int value )
	{
		upperBound = value;
	}		

	public int GetLowerBound()
	{
		return lowerBound;
	}

	public void SetLowerBound( int value )
	{
		lowerBound = value;
	}

	public ScanSettings GetOptions()
	{
		return options;
	}

	public void SetOptions( ScanSettings value )
	{
		options = value;
	}

	public bool GetIsCancelled() 
	{
		return isCancelled;
	}

	public void SetIsCancelled( bool value )
	{
		isCancelled = value;
	}

	public bool GetIsCompleted()
	{
		return isCompleted;
	}

	public void SetIsCompleted( bool value )
	{
		isCompleted = value;
	}

	public bool GetIsActive()
	{
		return isActive;
	}

	public void SetIsActive( bool value )
	{
		isActive = value;
	}

	public bool GetIsRunning()
	{
		return isRunning;
	}

	public void SetIsRunning( bool value )
	{
		isRunning = value;
	}

	public int GetTotalItems()
	{
		return totalItems;
	}

	/// <summary>
	/// No relation to progressValue or maxValue is kept. Progress above total is stored as is.
	/// </summary>
	public void SetTotalItems( int value )
	{
		totalItems = value;
	}

	public bool GetIsPaused()
	{
		return isPaused;
	}

	public void SetIsPaused( bool value )
	{
		isPaused = value;
	}

	public int GetErrorCount()
	{
		return errorCount;
	}

	public void SetErrorCount( int value )
	{
		errorCount = value;
	}	

	public bool GetIsLocked()
	{
		return isLocked;
	}

	public void SetIsLocked( bool value )
	{
		isLocked = value;
	}

	public int GetLastIndex()
	{
		return lastIndex;
	}

	public void SetLastIndex( int value )
	{
		lastIndex = value;
	}

	public bool GetIsEnabled()
	{
		return isEnabled;
	}

	public void SetIsEnabled( bool value )
	{
		isEnabled = value;
	}

	public int GetRetryCount()
	{
		return retryCount;
	}

	public void SetRetryCount( int value )
	{
		retryCount = value;
	}

	public int GetMaxValue()
	{
		return maxValue;
	}

	public void SetMaxValue( int value )
	{
		maxValue = value;
	}

	public int GetProgressValue()
	{
		return progressValue;
	}

	public void SetProgressValue( int value )
	{
		progressValue = value;
	}

	public bool GetIsVerbose()
	{
		return isVerbose;
	}

	public void SetIsVerbose( bool value )
	{
		isVerbose = value;
	}

	public bool GetIsSilent()
	{
		return isSilent;
	}

	public void SetIsSilent( bool value )
	{
		isSilent = value;
	}

	public bool GetHasChanges()
	{
		return hasChanges;
	}

	public void SetHasChanges( bool value )
	{
		hasChanges = value;
	}

	public string GetTargetName()
	{
		return targetName;
	}

	public void SetTargetName( string value )
	{
		targetName = value;
	}

	public string GetSourceName()
	{
		return sourceName;
	}

	public void SetSourceName( string value )
	{
		sourceName = value;
	}
}

/// <summary>
/// Used with non-generic sorts such as ArrayList.Sort, which take a System.Collections.IComparer.
/// </summary>
public sealed class ChangeTimeComparer : System.Collections.IComparer 
{
	public int Compare(object x, object y) 
	{
		// Both arguments are cast to FSChangeElem, so any other object type fails the cast and a
		// null argument throws. The sign follows CompareTo on when, so a sort using this comparer
		// puts earlier-ranked when values first.
		return ( (FSChangeElem) x ).@when.CompareTo( ( (FSChangeElem) y ).@when );
	}
}
