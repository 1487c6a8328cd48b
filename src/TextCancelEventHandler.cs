/// <summary>
/// Signature for handlers receiving TextCancelEventArgs, which can set Cancel or change its text.
/// </summary>
public delegate void TextCancelEventHandler(object sender, TextCancelEventArgs e);
