/*
 * Holds mutable settings for a policy DC template: an enabled flag, start, end and current integer
 * values, and the template file itself. Each is exposed through a plain getter and setter pair,
 * with no validation or cross-checking between the values.
 */
using System;

public sealed class PolicyTemplateState
{
	private System.Boolean isEnabled = false;
	/// <summary>
	/// All three integers start at -5 and template starts null, so callers reading before any
	/// setter runs get these defaults.
	/// </summary>
	private System.Int32 startValue = System.Int32.Parse("-5");
	private System.Int32 endValue = System.Int32.Parse("-5");
	private System.Int32 currentValue = System.Int32.Parse("-5");
	private NetWrixLib.GPO.PolicyDCTemplateFile template = null;

	public PolicyTemplateState()
	{
	}

	public System.Boolean GetIsEnabled()
	{
		return this.isEnabled;
	}

	public void SetIsEnabled(System.Boolean value)
	{
		this.isEnabled = value;
	}

	public System.Int32 GetEndValue()
	{
		return this.endValue;
	}

	public void SetEndValue(System.Int32 value)
	{
		this.endValue = value;
	}

	public System.Int32 GetStartValue()
	{
		return this.startValue;
	}

	public void SetStartValue(System.Int32 value)
	{
		this.startValue = value;
	}

	public System.Int32 GetCurrentValue()
	{
		return this.currentValue;
	}

	public void SetCurrentValue(System.Int32 value)
	{
		this.currentValue = value;
	}

	public NetWrixLib.GPO.PolicyDCTemplateFile GetTemplate()
	{
		return this.template;
	}

	public void SetTemplate(NetWrixLib.GPO.PolicyDCTemplateFile value)
	{
		this.template = value;
	}
}
