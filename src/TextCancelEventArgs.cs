using System.ComponentModel;

public sealed class TextCancelEventArgs : CancelEventArgs
{
    private string text = null;

    public TextCancelEventArgs()
    {
    }

    public string GetText()
    {
        string value = this.text;
        return value;
    }

    public void SetText(string value)
    {
        this.text = value;
    }
}
