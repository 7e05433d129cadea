/*
 * Fills a Text component from the localization table by key, optionally formatting the text with
 * arguments or replacing it with a fixed string, and applies the entry's font. The text is
 * refreshed on enable, by each setter, and on every language change.
 */
using Hawk;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class MultiText : BaseMultiText
{
    [SerializeField]
    private string MultiKey;

    [SerializeField]
    private string value;

    private object[] parameters;
    private string mFontName;

    public void SetKey(string key)
    {
        MultiKey = key;
        UpdateText();
    }

    /// <summary>
    /// Shows the given text as-is with the given font, bypassing the table; a later UpdateText
    /// overwrites it from MultiKey.
    /// </summary>
    public void SetText(string value, string fontName)
    {
        mFontName = fontName;
        textComp.text = value;
        SetFont(fontName);
    }

    public void SetFixedText(string key, string _value)
    {
        value = _value;
        MultiKey = key;
        UpdateText();
    }

    public void SetFormatText(string key, params object[] param)
    {
        MultiKey = key;
        parameters = param;
        UpdateText();
    }

    /// <summary>
    /// Loads only when there is no font or its name differs, so repeated refreshes with the same
    /// font do no work; an empty name keeps the current font.
    /// </summary>
    void SetFont(string fontName)
    {
        if (string.IsNullOrEmpty(fontName))
        {
            return;
        }
        if (textComp.font == null || textComp.font != null && textComp.font.name != fontName)
        {
            FontLoader.Instance.LoadFont(fontName, delegate (Font font)
            {
                textComp.font = font;
            });
        }
    }

    void OnEnable()
    {
        UpdateText();
    }

    /// <summary>
    /// A non-empty value replaces the table text, but the key is still looked up so its font is
    /// applied. With parameters the table string acts as a format pattern, e.g. "Level {0}" with 5
    /// gives "Level 5".
    /// </summary>
    public void UpdateText()
    {
        if (string.IsNullOrEmpty(value))
        {
            if (parameters == null)
            {
                textComp.text = MultiUtils.GetString(MultiKey, out mFontName);
            }
            else
            {
                textComp.text = string.Format(MultiUtils.GetString(MultiKey, out mFontName), parameters);
            }
        }
        else
        {
            MultiUtils.GetString(MultiKey, out mFontName);
            textComp.text = value;
        }
        SetFont(mFontName);
    }

    void Awake()
    {
        LanguagesManager.RegisterEvent(Instance_onLanguageChangedEvent);
    }

    void Instance_onLanguageChangedEvent(enLanguage arg1, enLanguage arg2)
    {
        UpdateText();
    }

    void OnDestroy()
    {
        LanguagesManager.UnRegisterEvent(Instance_onLanguageChangedEvent);
    }
}
