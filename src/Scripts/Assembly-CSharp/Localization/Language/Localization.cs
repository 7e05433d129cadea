/*
 * Maps the game's languages to Unity SystemLanguage values and native display names, and picks a
 * game language from the device language. The order of configs defines the order of the options:
 * EditorDisplayNames is built from it index for index and cached on first read.
 */
using System.Collections.Generic;
using UnityEngine;

public struct LocalizationConfig
{
    public enLanguage enLanguage;
    public SystemLanguage systemLanguage;
    public string localDisplayName;

    public LocalizationConfig(enLanguage _enLanguage, SystemLanguage _systemLanguage, string _localDisplayName)
    {
        this.enLanguage = _enLanguage;
        this.systemLanguage = _systemLanguage;
        this.localDisplayName = _localDisplayName;
    }
}

public class Localization
{
    /// <summary>
    /// Each enLanguage value appears exactly once, so the first match in GetLoacalDisplayName is
    /// the only one. The system entry's name labels the choice that follows the device.
    /// </summary>
    public static readonly List<LocalizationConfig> configs = new List<LocalizationConfig>()
										{
                                            new LocalizationConfig(enLanguage.system,SystemLanguage.English,"系统默认"),
                                            new LocalizationConfig(enLanguage.id,SystemLanguage.Indonesian,"Bahasa indonesia"),
                                            new LocalizationConfig(enLanguage.de, SystemLanguage.German, "Deutsch"),
										    new LocalizationConfig(enLanguage.en, SystemLanguage.English, "English"),
										    new LocalizationConfig(enLanguage.es, SystemLanguage.Spanish, "Español"),
										    new LocalizationConfig(enLanguage.fr, SystemLanguage.French, "Français"),
										    new LocalizationConfig(enLanguage.pt, SystemLanguage.Portuguese, "Português"),
										    new LocalizationConfig(enLanguage.ru, SystemLanguage.Russian,"Pусский"),
											new LocalizationConfig(enLanguage.tr, SystemLanguage.Turkish,"Türk dili"),
										    new LocalizationConfig(enLanguage.zh, SystemLanguage.ChineseSimplified,"中文简体"),
                                            new LocalizationConfig(enLanguage.zf, SystemLanguage.ChineseTraditional,"中文繁体")
										};
    /// <summary>
    /// Built on first access and then reused, so any later change to configs does not show up in
    /// it.
    /// </summary>
    private static string[] editorDisplayNames = null;
    public static string[] EditorDisplayNames
    {
        get
        {
            if (editorDisplayNames == null)
            {
                editorDisplayNames = new string[configs.Count];
                for (int i = 0; i < configs.Count; i++)
                {
                    editorDisplayNames[i] = configs[i].localDisplayName;
                }
            }
            return editorDisplayNames;
        }
    }

    /// <summary>
    /// Searches configs in order and returns "UNKNOWN" for a value with no entry.
    /// </summary>
    public static string GetLoacalDisplayName(enLanguage enLanguage)
    {
        foreach (LocalizationConfig config in configs)
        {
            if (config.enLanguage == enLanguage)
            {
                return config.localDisplayName;
            }
        }
        return "UNKNOWN";
    }

    /// <summary>
    /// Every device language without its own table falls back to en, both the listed ones and any
    /// other through default. For example, Japanese gives en, Chinese or ChineseSimplified gives
    /// zh, ChineseTraditional gives zf, and Indonesian gives id.
    /// </summary>
    public static enLanguage GetSystemLocalization()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Afrikaans:
            case SystemLanguage.Arabic:
            case SystemLanguage.Basque:
            case SystemLanguage.Belarusian:
            case SystemLanguage.Bulgarian:
            case SystemLanguage.Catalan:
            case SystemLanguage.Czech:
            case SystemLanguage.Danish:
            case SystemLanguage.Dutch:
            case SystemLanguage.English:
            case SystemLanguage.Estonian:
            case SystemLanguage.Faroese:
            case SystemLanguage.Finnish:
            case SystemLanguage.Greek:
            case SystemLanguage.Hebrew:
            case SystemLanguage.Hungarian:
            case SystemLanguage.Icelandic:
            case SystemLanguage.Italian:
            case SystemLanguage.Japanese:
            case SystemLanguage.Korean:
            case SystemLanguage.Latvian:
            case SystemLanguage.Lithuanian:
            case SystemLanguage.Norwegian:
            case SystemLanguage.Polish:
            case SystemLanguage.Romanian:
            case SystemLanguage.SerboCroatian:
            case SystemLanguage.Slovak:
            case SystemLanguage.Slovenian:
            case SystemLanguage.Swedish:
            case SystemLanguage.Thai:
            case SystemLanguage.Ukrainian:
            case SystemLanguage.Unknown:
            case SystemLanguage.Vietnamese:
                return enLanguage.en;
            case SystemLanguage.French:
                return enLanguage.fr;
            case SystemLanguage.German:
                return enLanguage.de;
            case SystemLanguage.Portuguese:
                return enLanguage.pt;
            case SystemLanguage.Russian:
                return enLanguage.ru;
            case SystemLanguage.Spanish:
                return enLanguage.es;
            case SystemLanguage.Turkish:
                return enLanguage.tr;
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
                return enLanguage.zh;
            case SystemLanguage.ChineseTraditional:
                return enLanguage.zf;
            case SystemLanguage.Indonesian:
                return enLanguage.id;
            default:
                return enLanguage.en;
        }
    }
}
