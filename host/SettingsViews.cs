using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>What the settings, language, test info, player level and rate-us prefabs hold: their buttons and toggles
    /// wired to the views' methods, and the language list's item.</summary>
    public static partial class SceneTable
    {
        static void RegisterSettings()
        {
            Placeholders.Prefabs["View/SettingView"] = SettingPrefab;
            Placeholders.Prefabs["View/LanguageSettingView"] = LanguageSettingPrefab;
            Placeholders.Prefabs["View/Dialogs/TestInfoView"] = TestInfoPrefab;
            Placeholders.Prefabs["View/Dialogs/PlayerLevelView"] = root => Wire(root, "btnClose", root.GetComponent<PlayerLevelView>().UIPopSelf);
            Placeholders.Prefabs["View/Dialogs/RateusView"] = RateusPrefab;
        }

        /// <summary>A call the prefab sets on an event with a fixed argument, or with none from an event that carries a value.</summary>
        static PersistentCall Call(GameObject on, MonoBehaviour target, string method, params int[] arguments)
        {
            var call = on.AddComponent<PersistentCall>();
            call.target = target;
            call.method = method;
            call.arguments = arguments;
            return call;
        }

        /// <summary>Sound and push toggles (on in the prefab), the buttons, and four corners tapped in the secret order for
        /// the test info.</summary>
        static void SettingPrefab(GameObject root)
        {
            var view = root.GetComponent<SettingView>();
            Placeholders.Create("toggleBackground", root.transform);
            Toggle sound = Add<Toggle>("toggleSound", root.transform);
            sound.isOn = true;
            sound.onValueChanged.AddListener(view.OnSoundToggleChanged);
            Toggle push = Add<Toggle>("toggleNotification", root.transform);
            push.isOn = true;
            push.onValueChanged.AddListener(view.OnNotificationToggleChanged);
            Wire(root, "btnBack", view.OnBtnBackClicked);
            Wire(root, "btnLanguage", view.OnBtnLanguageClicked);
            Wire(root, "btnRateus", view.OnBtnRateusClicked);
            Wire(root, "btnFeedback", view.OnBtnSendFeedbackClicked);
            Wire(root, "btnFacebook", view.OnLikeFacebookFanPageClicked);
            Wire(root, "btnInvite", view.OnBtnInviteFriendClicked);
            Wire(root, "btnCopy", view.OnBtnCopyClicked);
            for (int i = 0; i < 4; i++)
            {
                GameObject corner = Node("testCorner" + i, root.transform);
                Wire(root, corner.name, Call(corner, view, "onOpenTest", i).Call);
            }
        }

        /// <summary>The list's item (hidden; one copy per language) with its label, in the list's toggle group.</summary>
        static void LanguageSettingPrefab(GameObject root)
        {
            var group = Add<ToggleGroup>("toggleGroup", root.transform);
            GameObject item = Node("itemPrefab", Node("content", root.transform).transform);
            item.SetActive(false);
            item.AddComponent<Image>();
            item.AddComponent<Toggle>().group = group;
            Label("Label", item.transform, "");
            Wire(root, "btnBack", root.GetComponent<LanguageSettingView>().UIPopSelf);
        }

        static void TestInfoPrefab(GameObject root)
        {
            var view = root.GetComponent<TestInfoView>();
            Toggle log = Add<Toggle>("log", root.transform);
            log.onValueChanged.AddListener(Call(log.gameObject, view, "onToggleChanged").Call);
            Wire(root, "btnClose", view.UIPopSelf);
        }

        static void RateusPrefab(GameObject root)
        {
            var view = root.GetComponent<RateusView>();
            Wire(root, "btnRateus", view.OnBtnRateusClicked);
            Wire(root, "btnClose", view.OnBtnCloseClicked);
        }
    }

    /// <summary>Stands in for a call of a prefab's event list: the named method of a script in the prefab, with the
    /// arguments set there.</summary>
    public class PersistentCall : MonoBehaviour
    {
        public MonoBehaviour target;
        public string method;
        public int[] arguments = new int[0];

        public void Call()
        {
            target.GetType().GetMethod(method).Invoke(target, arguments.Cast<object>().ToArray());
        }

        public void Call(bool value)
        {
            Call();
        }
    }
}
