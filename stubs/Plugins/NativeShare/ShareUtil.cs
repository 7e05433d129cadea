// Stand-in for the native share SDK wrapper (ShareUtil): there is no share sheet here; it prints what it was given.
using System;

public static class ShareUtil
{
    public static void ShareNative(string text, string imagePath, string url)
    {
        Console.WriteLine("[share] text: " + (text ?? "").Replace("\n", "\\n") + " | image: " + imagePath + " | url: " + url);
    }
}
