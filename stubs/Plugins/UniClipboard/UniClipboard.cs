// Stand-in for the UniClipboard plugin: the system clipboard is not reached; the text is kept and printed.
using System;

public static class UniClipboard
{
    static string text = "";

    public static void SetText(string value)
    {
        text = value ?? "";
        Console.WriteLine("[clipboard] " + text);
    }

    public static string GetText()
    {
        return text;
    }
}
