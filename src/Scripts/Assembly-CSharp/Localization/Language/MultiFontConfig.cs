/*
 * Editor-created asset that holds a serialized table of font names by language, exposed as the
 * dictionary inside its EnLanguageStringDictionary field.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Tools/Localization/Create Multi Font Config")]
public class MultiFontConfig : ScriptableObject
{
    [SerializeField]
    private EnLanguageStringDictionary languageFontConfig = new EnLanguageStringDictionary();

    public Dictionary<enLanguage, string> LanguageFontConfig
    {
        get
        {
            return languageFontConfig.dictionary;
        }
    }
}
