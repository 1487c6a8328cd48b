/*
 * Holds a flat set of scan flags, counters and a label behind get/set pairs, plus derived getters
 * that either alias another field or test the sentinel -5. retryDelay and errorCode start at -5,
 * which GetHasCustomValue and GetHasCustomMode treat as unset. CopyFrom copies every field from
 * another instance. A separate comparer orders FSChangeElem items by their when values.
 */
using System;
using System.Collections.Generic;
using NetWrixLib.DataBase.FS;

public sealed class ScanSettings
{
	private bool isEnabled = false;
	private bool isPaused = false;
	private int attempts = 0;
	/// <summary>
	/// -5 means no retry delay was set; any other value, 0 included, counts as a custom value.
	/// </summary>
	private int retryDelay = -5;
	private bool isSkipped = false;
	private int progress = 0;
	/// <summary>
	/// Uses the same -5 sentinel for no custom mode; GetIsCustomModeMatched compares it with
	/// priority.
	/// </summary>
	private int errorCode = -5;
	private bool isCompleted = false;
	private bool isCancelled = false;
	private int priority = 0;
	private bool isHidden = false;
	private bool isVisible = true;
	private bool isLocked = false;
	private string label = string.Empty;

	public ScanSettings()
	{
	}

	public int GetRetryDelay()
	{
		return retryDelay;
	}

	public void SetRetryDelay(int value)
	{
		retryDelay = value;
	}

	public int GetErrorCode()
	{
		return errorCode;
	}

	public void SetErrorCode(int value)
	{
		errorCode = value;
	}

	public string GetLabel()
	{
		return label;
	}

	public void SetLabel(string value)
	{
		label = value;
	}

	public bool GetIsLocked()
	{
		return isLocked;
	}

	public void SetIsLocked(bool value)
	{
		isLocked = value;
	}

	public bool GetIsVisible()
	{
		return isVisible;
	}

	public void SetIsVisible(bool value)
	{
		isVisible = value;
	}

	public bool GetIsHidden()
	{
		return isHidden;
	}

	public void SetIsHidden(bool value)
	{
		isHidden = value;
	}

	public int GetPriority()
	{
		return priority;
	}

	public void SetPriority(int value)
	{
		priority = value;
	}

	public bool GetIsCancelled()
	{
		return isCancelled;
	}

	public void SetIsCancelled(bool value)
	{
		isCancelled = value;
	}

	public bool GetIsCompleted()
	{
		return isCompleted;
	}

	public void SetIsCompleted(bool value)
	{
		isCompleted = value;
	}

	public int GetProgress()
	{
		return progress;
	}

	public void SetProgress(int value)
	{
		progress = value;
	}

	public bool GetIsSkipped()
	{
		return isSkipped;
	}

	public void SetIsSkipped(bool value)
	{
		isSkipped = value;
	}

	public int GetAttempts()
	{
		return attempts;
	}

	public void SetAttempts(int value)
	{
		attempts = value;
	}

	public bool GetIsPaused()
	{
		return isPaused;
	}

	public void SetIsPaused(bool value)
	{
		isPaused = value;
	}

	public bool GetIsEnabled()
	{
		return isEnabled;
	}

	public void SetIsEnabled(bool value)
	{
		isEnabled = value;
	}

	/// <summary>
	/// These getters alias fields under other names, so for example GetIsExcluded changes whenever
	/// SetIsHidden is called.
	/// </summary>
	public bool GetIsValid() { return GetIsEnabled(); }
	public string GetErrorText() { return GetLabel(); }
	public bool GetIsExcluded() { return GetIsHidden(); }
	public bool GetIsIgnored() { return GetIsSkipped(); }
	/// <summary>
	/// Example: after SetRetryDelay(10), GetHasCustomValue is true and GetCustomValue returns "10";
	/// with the default it returns "-5".
	/// </summary>
	public bool GetHasCustomValue() { return retryDelay != -5; }
	public string GetCustomValue() { return retryDelay.ToString(); }
	public bool GetIsCustomValueMatched() { return isCompleted; }
	public bool GetHasCustomMode() { return errorCode != -5; }
	/// <summary>
	/// With defaults errorCode is -5 and priority 0, so this is false until both hold the same
	/// number.
	/// </summary>
	public bool GetIsCustomModeMatched() { return errorCode == priority; }

	/// <summary>
	/// Copies all fourteen fields, the label reference included; a null rhs throws
	/// NullReferenceException.
	/// </summary>
	public void CopyFrom(ScanSettings rhs)
	{
		retryDelay = rhs.GetRetryDelay();
		errorCode = rhs.errorCode;
		isEnabled = rhs.GetIsEnabled();
		isPaused = rhs.GetIsPaused();
		attempts = rhs.GetAttempts();
		isSkipped = rhs.GetIsSkipped();
		progress = rhs.GetProgress();
		isCompleted = rhs.GetIsCompleted();
		isCancelled = rhs.GetIsCancelled();
		priority = rhs.GetPriority();
		isHidden = rhs.GetIsHidden();
		isVisible = rhs.GetIsVisible();
		isLocked = rhs.GetIsLocked();
		label = rhs.GetLabel();
	}
}


public sealed class ChangeTimeComparer2 : IComparer<FSChangeElem>
{
	/// <summary>
	/// Orders ascending by when: a negative result means left is earlier. A null element throws.
	/// </summary>
	public int Compare(FSChangeElem left, FSChangeElem right)
	{
		return left.when.CompareTo(right.when);
	}
}
