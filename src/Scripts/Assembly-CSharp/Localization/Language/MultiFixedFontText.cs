/*
 * Keeps a Text component's font matched to the current language through a per-language font table,
 * and leaves the text itself alone. It refreshes at Start and on each language change reported by
 * LanguagesManager.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class MultiFixedFontText : BaseMultiText
{
    [SerializeField]
    private MultiFontConfig multiFontConfig;

    void Awake()
    {
        LanguagesManager.RegisterEvent(Instance_OnLanguageChangedEvent);
    }

    // Use this for initialization
    void Start()
    {
        refreshFont();
    }

    void OnDestroy()
    {
        if (mIsQuit)
            return;
        LanguagesManager.UnRegisterEvent(Instance_OnLanguageChangedEvent);
    }

    void Instance_OnLanguageChangedEvent(enLanguage arg1, enLanguage arg2)
    {
        refreshFont();
    }

    /// <summary>
    /// Resolves system to the device language before looking it up in the table, passing "Arial" as
    /// the fallback name. An empty name only logs an error, and a null loaded font keeps the
    /// current one.
    /// </summary>
    void refreshFont()
    {
        if (multiFontConfig == null)
            return;
        enLanguage language = LanguagesManager.Instance.GetLanguageType(LanguagesManager.Instance.LanguageType);
        string FontName = multiFontConfig.LanguageFontConfig.TryGet(language, "Arial");
        if (string.IsNullOrEmpty(FontName))
        {
            LogUtil.LogError("MultiFixedFontText.refreshFont:" + language);
        }
        else
        {
            FontLoader.Instance.LoadFont(FontName, delegate (Font font)
            {
                if (font != null)
                {
                    textComp.font = font;
                }
            });
        }
    }
}
