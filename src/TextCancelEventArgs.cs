/*
 * Cancelable event data carrying a string that handlers can read and replace.
 */
using System.ComponentModel;

public sealed class TextCancelEventArgs : CancelEventArgs
{
    /// <summary>
    /// Stays null until SetText assigns it.
    /// </summary>
    private string text = null;

    public TextCancelEventArgs()
    {
    }

    public string GetText()
    {
        return this.text;
    }

    public void SetText(string value)
    {
        this.text = value;
    }
}
