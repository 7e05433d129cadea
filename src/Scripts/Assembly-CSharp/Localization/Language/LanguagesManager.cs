/*
 * Keeps the chosen language in HPrefs, loads its string table into a LanguagesData, and raises an
 * event when the choice changes. The stored value may be system; each lookup resolves it to the
 * device language through Localization before loading or reading strings. Components subscribe
 * through the static RegisterEvent and UnRegisterEvent.
 */
using System;
using UnityEngine;

public class LanguagesManager : MonoSingleton<LanguagesManager>
{
    private const string PRE_LANGUAGE_KEY = "KEY_LANGUAGETYPE";
    [SerializeField]
    private enLanguage languageType;

    public event Action<enLanguage, enLanguage> OnLanguageChangedEvent;

    private LanguagesData languagesData;

    /// <summary>
    /// Stored as the enum name under KEY_LANGUAGETYPE, with system as the default; the setter also
    /// copies the value into the serialized field.
    /// </summary>
    public enLanguage LanguageType
    {
        get
        {
            return HPrefs.GetValue<string>(PRE_LANGUAGE_KEY, enLanguage.system.ToString()).ToEnum<enLanguage>();
        }
        set
        {
            HPrefs.SetValue<string>(PRE_LANGUAGE_KEY, value.ToString());
            languageType = value;
        }
    }

    /// <summary>
    /// Loads the current language's table as soon as the singleton wakes, before text components
    /// ask for strings.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        Initialize();
    }

    private void onChangeLanguage(enLanguage from, enLanguage to)
    {
        if (OnLanguageChangedEvent != null)
        {
            OnLanguageChangedEvent(from, to);
        }
    }

    public void Initialize()
    {
        if (languagesData == null)
        {
            languagesData = new LanguagesData();
        }
        ReloadLanguageConfig();
    }

    public enLanguage GetLanguageType(enLanguage inputLanguage)
    {
        if (inputLanguage == enLanguage.system)
        {
            return Localization.GetSystemLocalization();
        }
        else
        {
            return inputLanguage;
        }
    }

    public enLanguage GetLanguageType()
    {
        return GetLanguageType(LanguageType);
    }

    /// <summary>
    /// Reads the old value before overwriting it, so listeners get both. The table is reloaded
    /// before the event fires, so handlers read the new strings. The values passed are the stored
    /// ones and may still be system.
    /// </summary>
    public void ChangeLanguage(enLanguage enLanguage)
    {
        enLanguage from = LanguageType;
        LanguageType = enLanguage;
        ReloadLanguageConfig();
        onChangeLanguage(from, LanguageType);
    }

    /// <summary>
    /// Searches only the table of the resolved current language; a key missing from that table
    /// returns null.
    /// </summary>
    public Language GetLanguage(string key)
    {
        if (languagesData == null)
        {
            ReloadLanguageConfig();
        }
        enLanguage _enLanguage = GetLanguageType(LanguageType);
        return languagesData.GetLanguage(_enLanguage, key);
    }

    [ContextMenu("ReloadLanguageConfig")]
    public void ReloadLanguageConfig()
    {
        enLanguage _enLanguage = GetLanguageType(LanguageType);
        ReloadLanguageConfig(_enLanguage);
    }

    public void ReloadLanguageConfig(enLanguage enLanguage)
    {
        if (languagesData == null)
        {
            languagesData = new LanguagesData();
        }
        enLanguage _enLanguage = GetLanguageType(enLanguage);
        languagesData.LoadLanguage(_enLanguage);
    }

    /// <summary>
    /// When isQuit is set, both helpers return without touching Instance.
    /// </summary>
    public static void RegisterEvent(Action<enLanguage, enLanguage> action)
    {
        if (isQuit) return;
        Instance.OnLanguageChangedEvent += action;
    }

    public static void UnRegisterEvent(Action<enLanguage, enLanguage> action)
    {
        if (isQuit) return;
        Instance.OnLanguageChangedEvent -= action;
    }
}
