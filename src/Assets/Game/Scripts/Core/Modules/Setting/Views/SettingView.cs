/*
 * Drives the settings screen: sound and notification toggles, language label, rate, feedback,
 * share and fan-page buttons, and a device ID display with a copy button. OnEnter fills the
 * toggles, language text and device info and subscribes to language changes, which OnExit
 * unsubscribes; OnResume re-reads both toggles so they match any change made while another view
 * was on top. Two hidden entry points sit in the same view: ten sound-toggle changes toggle a
 * shared reporter object, and a fixed tap sequence passed to onOpenTest opens the test info view.
 */
using UnityEngine;
using UnityEngine.UI;

using Hawk;

public class SettingView : BaseView
{
    [SerializeField]  Image toggleBackground;
    [SerializeField]  Toggle toggleSound;

    [SerializeField]  Toggle toggleNotification;

    [SerializeField]  Text txtLanguageType;
    public Text deviceID;
    public Text version;
    /// <summary>
    /// Counts sound-toggle changes toward the reporter; reset on each enter.
    /// </summary>
    int clickedCount;
    int orderIndex;
    /// <summary>
    /// Sequence onOpenTest must receive in order; orderIndex is the next expected position.
    /// </summary>
    int[] testOrder = new int[] { 0 ,0 ,2, 2, 1, 1, 3, 3, };

    public void OnBtnBackClicked()
    {
        Singleton<ContextManager>.Instance.Pop(UIType.SettingView);
    }

    public override void OnEnter(BaseContext context)
    {
        this.SetActive(true);     
        UpdateSoundToggleBackground();

        UpdateNotificationToggleBackground();

        refreshLanguageText();

        MonoSingleton<LanguagesManager>.Instance.OnLanguageChangedEvent += Instance_OnLanguageChangedEvent;
        clickedCount = 0;
        deviceID.text = SystemInfo.deviceUniqueIdentifier;
        version.text = "Puzzlebox V" + Application.version;

    }

    private void Instance_OnLanguageChangedEvent(enLanguage arg1, enLanguage arg2)
    {
        refreshLanguageText();
    }

    public override void OnExit(BaseContext context)
    {
        this.SetActive(false);
        MonoSingleton<LanguagesManager>.Instance.OnLanguageChangedEvent -= Instance_OnLanguageChangedEvent;
    }

    public override void OnResume(BaseContext context)
    {
        base.OnResume(context);
        UpdateSoundToggleBackground();

        UpdateNotificationToggleBackground();
    }

    void UpdateSoundToggleBackground()
    {
        toggleSound.isOn = !AudioManager.IsMuted;
    }

    void UpdateNotificationToggleBackground()
    {
        toggleNotification.isOn = HPrefs.GetValue<bool>("PUZZLEBOX_NOTIFICATION_SWITCH", true);
    }

    public void OnSoundToggleChanged(bool value)
    {
        // The toggle shows "on" for sound, so it is stored inverted as the mute flag.
        AudioManager.IsMuted = !value;
        UpdateSoundToggleBackground();
        OnBtnReporter();
    }

    public void OnBtnRateusClicked()
    {
        PbAnalytics.LogAppEvent(enFirebase.setting_rateus);
        MonoSingleton<GamePlayTimeLogic>.Instance.DoRateUs();
    }

    public void OnBtnSendFeedbackClicked()
    {
        EmailUtil.ContactUs(EmailUtil.getDefalutContent());
    }

    public void OnLikeFacebookFanPageClicked()
    {
        PbAnalytics.LogAppEvent(enFirebase.facebookfanpage);
        Application.OpenURL(LocalGlobalSetting.FACEBOOK_URL);
    }

    public void OnBtnInviteFriendClicked()
    {
        ShareManager.ShareResourceImage(ShareManager.GetShareText(enShareType.setting), enShareType.setting);
    }

    public void OnNotificationToggleChanged(bool value)
    {
        HPrefs.SetValue<bool>("PUZZLEBOX_NOTIFICATION_SWITCH", value);
        // The stored value is read back and passed to the notification manager, defaulting to
        // enabled when unset.
        MonoSingleton<LocalNotificationManager>.Instance.UpdateNoficication(HPrefs.GetValue<bool>("PUZZLEBOX_NOTIFICATION_SWITCH", true));
    }

    public void OnBtnLanguageClicked()
    {
        Singleton<ContextManager>.Instance.Push(new LanguageSettingContext());
    }

    public void OnBtnCopyClicked() {
        UniClipboard.SetText(deviceID.text);
    }

    void refreshLanguageText()
    {
        txtLanguageType.text = Localization.GetLoacalDisplayName(MonoSingleton<LanguagesManager>.Instance.GetLanguageType(MonoSingleton<LanguagesManager>.Instance.LanguageType));
    }

    /// <summary>
    /// Every tenth sound-toggle change calls CreateReporter and restarts the count.
    /// </summary>
    void OnBtnReporter()
    {
        clickedCount++;
        if (clickedCount >= 10)
        {
            CreateReporter();
            clickedCount = 0;
        }
    }

    /// <summary>
    /// Static, so the reporter object outlives this view and later calls toggle the same instance.
    /// </summary>
    static GameObject reporterObj;
    /// <summary>
    /// The first call loads and names the reporter (logged as type 1); later calls flip its active
    /// state (type 2), and doShow runs whenever it ends up active.
    /// </summary>
    public void CreateReporter()
    {
        int reportType = 0;
        if (!reporterObj)
        {
            reporterObj = GameObject.Instantiate(Resources.Load("View/Reporter") as GameObject);
            reporterObj.name = "Reporter";
            reportType = 1;
        }
        else
        {
            reporterObj.SetActive(!reporterObj.activeSelf);
            reportType = 2;
        }
        if (reporterObj.activeSelf)
        {
            reporterObj.GetComponent<Reporter>().doShow();
        }
        LogUtil.LogError("report:" + reportType);
    }

    /// <summary>
    /// On a mismatch, matching restarts at 1 if the tap equals the first expected value, else at 0;
    /// e.g. 0, 0, 2, 0 leaves orderIndex at 1. A full match of all eight opens the test info view
    /// and resets.
    /// </summary>
    public void onOpenTest(int order)
    {
        if (order == testOrder[orderIndex])
        {
            orderIndex++;
            if(orderIndex == testOrder.Length)
            {
                Singleton<ContextManager>.Instance.Push(new TestInfoContext());
                orderIndex = 0;
            }

        }
        else
        {
            if (order == testOrder[0])
            {
                orderIndex = 1;
            }
            else
            {
                orderIndex = 0;
            }
        }
    }
}
