using System;
using System.ComponentModel;
using System.Windows.Forms;
using FSCRLib;

/// <summary>
/// A page of the audit configuration wizard.
/// </summary>
public abstract class WizardPage : UserControl
{
	// Activated.
	public virtual void __nd2b43db8146b0d0bb26a7040(CancelEventArgs e) { }
	// Next.
	public virtual void __n78688414bbb099b420d20309(TextCancelEventArgs e) { }
	// Back.
	public virtual void __n8ddb5072fad40d622fc9068a(TextCancelEventArgs e) { }
	// Finish.
	public virtual void __n7e064f57131b54d81a9595e8(CancelEventArgs e) { }
	// Closing.
	public virtual void __n19bc771ced645f9fb3aaa794(CancelEventArgs e) { }
}

public sealed class ReportForm : Form
{
	public ReportForm(CTaskInfo task)
	{
		throw new NotImplementedException("ReportForm (issue 10)");
	}
}

public sealed class ServiceForm : Form
{
	public ServiceForm()
	{
		throw new NotImplementedException("ServiceForm (issue 12)");
	}
}

public sealed class StatusForm : Form
{
	public StatusForm()
	{
		throw new NotImplementedException("StatusForm (issue 6)");
	}
}
