/*
 * Builds one language toggle per entry in Localization.configs, skipping Arabic, each time the
 * object is enabled, and switches the app language when a toggle turns on. Each item is cloned
 * from itemPrefab under the prefab's own parent and named after its language enum value, so the
 * change handler can turn the name back into an enum. The toggle that starts on is the one
 * matching LanguagesManager's current language.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Hawk;
using UnityEngine;

public class LanguageSettingView : BaseView
{
    [SerializeField]
    private GameObject itemPrefab;
    [SerializeField]
    private ToggleGroup toggleGroup;


    public override void OnEnter(BaseContext context) {
        SetActive(true);
    }

    public override void OnExit(BaseContext context) {
        SetActive(false);
        ClearCaches();
    }

    void OnEnable() {
        initUi();
    }

    void OnDisable() {
        ClearCaches();
    }

    void initUi() {
        foreach (var config in Localization.configs) {
            if(config.enLanguage == enLanguage.Arabic) {
                continue;
            }
            GameObject go = Instantiate(itemPrefab) as GameObject;
            Toggle toggle = go.GetComponent<Toggle>();
            // The handler parses this name back with ToEnum, so it must stay the exact enum
            // string.
            go.name = config.enLanguage.ToString();
            Text txtName = go.transform.Find("Label").GetComponent<Text>();
            txtName.text = config.localDisplayName;
            go.transform.SetParent(this.itemPrefab.transform.parent);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.SetActive(true);
            // isOn is set before the listener is attached, so this initial state does not trigger
            // a language change.
            toggle.isOn = MonoSingleton<LanguagesManager>.Instance.GetLanguageType() == config.enLanguage;
            toggle.onValueChanged.AddListener(OnLanguageToggleChanged);
        }
    }

    /// <summary>
    /// The bool argument is ignored; the first active toggle in toggleGroup that is on decides the
    /// language, and one analytics event is logged for it.
    /// </summary>
    public void OnLanguageToggleChanged(bool value) {
        try {
            foreach (Toggle item in toggleGroup.ActiveToggles()) {
                if(item.isOn) {
                    enLanguage enLanguage = UtilExtension.ToEnum<enLanguage>(item.name);
                    MonoSingleton<LanguagesManager>.Instance.ChangeLanguage(enLanguage);
                    PbAnalytics.LogAppEvent(enFirebase.language_click, new Dictionary<string, object>() {
                            { "click", enLanguage.ToString() },
                        });
                    break;
                }
            }
        } catch (System.Exception ex) {
            throw ex;
        }
    }

}
