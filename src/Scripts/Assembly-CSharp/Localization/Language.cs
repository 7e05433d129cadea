/*
 * Holds parsed localization entries. Each Language pairs a key with its text and font name, and
 * Languages keeps the list for one language with linear lookups over it.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Language
{
    public string Key;
    public string Str;
    public string FontName;

    public override string ToString()
    {
        return string.Format("{0}-{1}-{2}", Key, Str, FontName);
    }
}

public class Languages
{
    public List<Language> languages = new List<Language>();

    /// <summary>
    /// Debug dump: one line per entry, then a separator line and the distinct font names.
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        foreach (Language lang in languages)
        {
            sb.AppendLine(lang.ToString());
        }
        sb.AppendLine("===========fonts==============");
        foreach (string name in GetFontNames())
        {
            sb.AppendLine(name);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Returns the first entry whose key matches exactly, or null when none does.
    /// </summary>
    public Language GetLanguage(string key)
    {
        foreach (Language l in languages)
        {
            if (l.Key == key)
            {
                return l;
            }
        }
        return null;
    }

    /// <summary>
    /// Collects each distinct font name once, in the order it is first seen.
    /// </summary>
    public List<string> GetFontNames()
    {
        List<string> names = new List<string>();
        foreach (Language l in languages)
        {
            if (!names.Contains(l.FontName))
            {
                names.Add(l.FontName);
            }
        }
        return names;
    }
}
