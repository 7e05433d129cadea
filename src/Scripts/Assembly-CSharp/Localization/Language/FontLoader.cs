/*
 * Caches fonts by name. "Arial" comes from Unity's built-in resources and any other name from
 * Resources under "font/". The callback receives the result at once, in the same call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FontLoader : MonoSingleton<FontLoader>
{
    private Dictionary<string, Font> fonts = new Dictionary<string, Font>();

    public void LoadFont(string fontName, Action<Font> callback)
    {
        Font font = fonts.TryGet(fontName);
        if (font == null)
        {
            if (fontName == "Arial")
            {
                font = Resources.GetBuiltinResource<Font>("Arial.ttf");
            }
            else
            {
                font = Resources.Load<Font>("font/" + fontName);
            }
        }
        fonts.TryAdd(fontName, font);
        if (callback != null)
        {
            callback(font);
        }
    }
}
