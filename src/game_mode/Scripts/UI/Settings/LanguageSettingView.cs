/*
 * Context binding the language settings screen to its UI type.
 */
using Hawk;
using UnityEngine;
using UnityEngine.UI;

public class LanguageSettingContext :BaseContext
{
    public LanguageSettingContext() : base(UIType.LanguageSettingView)
    {

    }

}
