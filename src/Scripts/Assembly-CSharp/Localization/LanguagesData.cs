/*
 * Loads each language's text table from a Resources TextAsset and keeps the parsed result per
 * language, replacing any earlier load of the same language. Lookups read only tables already
 * loaded and return null otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Hawk;

public class LanguagesData
{
    private const string default_value = "UNKNOWN_";
    private Dictionary<enLanguage, Languages> languages = new Dictionary<enLanguage, Languages>();

    public LanguagesData()
    {
    }

    /// <summary>
    /// Reads "localization/bytes/" plus the enum name. A missing asset logs an error and returns
    /// false, and any table already loaded for that language is kept.
    /// </summary>
    public bool LoadLanguage(enLanguage _enLanguage)
    {
        TextAsset text = null;
        text = Resources.Load(getResLanguagePath(_enLanguage)) as TextAsset;
        if (text == null)
        {
            LogUtil.LogError("LoadLanguage config failured,because of the " + _enLanguage + " language config was not found!");
            return false;
        }
        string s = text.text;
        Languages lan = parseLanguageStr(s);
        if (languages.ContainsKey(_enLanguage))
        {
            languages.Remove(_enLanguage);
        }
        languages.Add(_enLanguage, lan);
        return true;
    }

    private string getResLanguagePath(enLanguage _enLanguage)
    {
        return string.Format("localization/bytes/{0}", _enLanguage.ToString());
    }

    /// <summary>
    /// Skips the first line as a header. Each later non-blank line is split on "[@]" and needs at
    /// least three fields: key, text and font. Shorter lines are skipped and extra fields are
    /// ignored. "{newline}" in the text becomes Environment.NewLine, e.g.
    /// "title[@]Hi{newline}there[@]Arial" gives key title, two-line text and font Arial.
    /// </summary>
    private Languages parseLanguageStr(string str)
    {
        MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(str));
        StreamReader reader = new StreamReader(ms);
        Languages lans = new Languages();
        int indexLine = 0;
        while (reader.Peek() > 0)
        {
            if (indexLine > 0)
            {
                string line = reader.ReadLine().Trim();
                if (string.IsNullOrEmpty(line))
                {
                    continue;
                }
                try
                {
                    string[] values = line.Split(new string[] { "[@]" }, StringSplitOptions.None);
                    Language language = new Language();
                    if (values.Length < 3)
                    {
                        continue;
                    }
                    language.Key = values[0];
                    language.Str = values[1];
                    if (!string.IsNullOrEmpty(language.Str))
                    {
                        language.Str = language.Str.Replace("{newline}", Environment.NewLine);
                    }
                    language.FontName = values[2];
                    lans.languages.Add(language);
                }
                catch (Exception e)
                {
                    // A parse failure is logged with the line that caused it and then rethrown, so
                    // LoadLanguage fails for the whole file.
                    LogUtil.LogError(line + " " + e);
                    throw e;
                }
            }
            ++indexLine;
        }
        return lans;
    }

    public Languages GetLanguages(enLanguage enLanguage)
    {
        return languages.TryGet(enLanguage);
    }

    /// <summary>
    /// Returns null if the language has not been loaded or the key is absent.
    /// </summary>
    public Language GetLanguage(enLanguage enLanguage, string key)
    {
        Languages _lan = GetLanguages(enLanguage);
        if (_lan != null)
        {
            return _lan.GetLanguage(key);
        }
        else
        {
            return null;
        }
    }
}
