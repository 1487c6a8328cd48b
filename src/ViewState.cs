/*
 * Holds view flags (active, locked, dirty) and row, column and page offsets, each read and written
 * through a getter and setter with no checks, so any value, negatives included, is stored exactly
 * as given.
 */
using System;

public sealed class ViewState
{
	private System.Boolean isActive = false;
	private System.Boolean isLocked = false;
	private System.Boolean isDirty = false;
	/// <summary>
	/// Each offset starts at -5 and every flag starts false until a setter changes it.
	/// </summary>
	private System.Int32 rowOffset = -5;
	private System.Int32 columnOffset = -5;
	private System.Int32 pageOffset = -5;

	public ViewState()
	{
	}

	public System.Boolean GetIsActive()
	{
		return this.isActive;
	}

	public void SetIsActive(System.Boolean b)
	{
		this.isActive = b;
	}

	public System.Boolean GetIsLocked()
	{
		return this.isLocked;
	}

	public void SetIsLocked(System.Boolean b)
	{
		this.isLocked = b;
	}

	public System.Boolean GetIsDirty()
	{
		return this.isDirty;
	}

	public void SetIsDirty(System.Boolean b)
	{
		this.isDirty = b;
	}

	public System.Int32 GetRowOffset()
	{
		return this.rowOffset;
	}

	public void SetRowOffset(System.Int32 value)
	{
		this.rowOffset = value;
	}

	public System.Int32 GetColumnOffset()
	{
		return this.columnOffset;
	}

	public void SetColumnOffset(System.Int32 value)
	{
		this.columnOffset = value;
	}

	public System.Int32 GetPageOffset()
	{
		return this.pageOffset;
	}

	public void SetPageOffset(System.Int32 value)
	{
		this.pageOffset = value;
	}
}
