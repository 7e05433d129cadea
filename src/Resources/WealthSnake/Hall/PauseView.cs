/*
 * Pause menu. Its buttons toggle sound, resume or close, or leave the level for level select,
 * section select or home, logging analytics for each. Red dots show for the section and ask-friend
 * entries. Ask friends only sets a flag and pops the view. The share itself runs from OnExit after
 * a short timer.
 */
using System.Collections.Generic;
using Hawk;
using UnityEngine;
using UnityEngine.UI;

public class PauseContext : BaseContext {
    public PauseContext() : base(UIType.PauseView) {
    }
}

public class PauseView : BaseView {
    [SerializeField] private Text txtSound;
    [SerializeField] private Toggle soundToggle;
    [SerializeField] private Image toggleBg;

    public GameObject sectionDot;
    public GameObject askFriendDot;

    /// <summary>
    /// Set by OnAskFriends and cleared in OnExit, so the share fires once per click, after the view
    /// has closed.
    /// </summary>
    bool hasAskFriendClick;
    public override void OnEnter(BaseContext context) {
        SetActive(true);
        InitUI();
    }

    public override void OnExit(BaseContext context) {
        SetActive(false);

        if (hasAskFriendClick) {
            hasAskFriendClick = false;
            // Delays the share by 0.025 seconds after the view is hidden.
            Timer.Register(0.025f, () => ShareManager.ShareImage(ShareManager.GetShareText(enShareType.askfriend), enShareType.askfriend));
        }
       
    }

    public void OnToggleSoundValueChanged(bool value) {
        PbAnalytics.LogAppEvent(enFirebase.pause_sound, "from", LevelManager.gameType.ToString());
        Dictionary<string, object> dict = new Dictionary<string, object>() { { "from", LevelManager.gameType.ToString()}, { "click", "sound" } };
        PbAnalytics.LogAppEvent(enFirebase.Pause_click, dict);
      
        // A checked toggle means muted. InitUI then refreshes the label key and the red dots.
        AudioManager.IsMuted = soundToggle.isOn;
        InitUI();
    }

    static System.Action atc, atd, ate;
    

    private void InitUI() {
        // Both the label key and the toggle state are re-derived from AudioManager.IsMuted, so
        // they stay in step after each change.
        Utils.GetOrAddComponent<MultiText>(txtSound.transform).SetKey(AudioManager.IsMuted ? "str_SoundOff" : "str_SoundOn");
            soundToggle.isOn = AudioManager.IsMuted;

        sectionDot.SetActive(GameData.IsNeedRedDot("KEY_PAUSE_SECTION"));
        askFriendDot.SetActive(GameData.IsNeedRedDot("KEY_PAUSE_ASK_FRIEND"));
    }

    public void OnBtnLevelSelectClicked() {
        // Game view buttons are disabled before the 0.5-second delayed return home.
        HUIEventHelper.DisableGameViewButtons();
        PbAnalytics.LogAppEvent(enFirebase.pause_levelselect,
            new Dictionary<string, object> {
                { "from" , LevelManager.gameType.ToString()},
                { "section", LevelManager.getCurrentSection().GetEnName()},
                { "level",string.Format("{0}",LevelManager.currentLevel+1)}
            });

       
        Dictionary<string, object> dict = new Dictionary<string, object>() { { "from", LevelManager.gameType.ToString() }, { "click", "level" } };
        PbAnalytics.LogAppEvent(enFirebase.Pause_click, dict);

        // Every context is popped first. LevelSelectContext is pushed only in the callback, after
        // the home scene has loaded.
        ContextManager.Instance.PopAll(null);
        HawkSceneManager.DelayLoadToHome(0.5f, false, () => {
            ContextManager.Instance.Push(new LevelSelectContext());
        });
        
        
    }

    
    public void OnBtnHome() {
        PbAnalytics.LogAppEvent(enFirebase.pause_home, "from", LevelManager.gameType.ToString());
        ContextManager.Instance.PopAll(null);
        HawkSceneManager.DelayLoadToHome(0.5f, true, null);
    }

    public void OnBtnResumeClicked() {
        PbAnalytics.LogAppEvent(enFirebase.pause_resume, "from", LevelManager.gameType.ToString());
        UIPopSelf(UIType.PauseView);
    }

    public void OnBtnCloseClicked() {
        UIPopSelf(UIType.PauseView);
    }

    public void OnAskFriends() {
        Dictionary<string, object> dict = new Dictionary<string, object>() { { "from", LevelManager.gameType.ToString() }, { "click", "askFriend" } };
        PbAnalytics.LogAppEvent(enFirebase.Pause_click, dict);

        hasAskFriendClick = true;

        // The dot is cleared only once, and the UI event lets other views refresh it.
        if (GameData.IsNeedRedDot("KEY_PAUSE_ASK_FRIEND")) {
            GameData.SetNeedRedDot("KEY_PAUSE_ASK_FRIEND", false);
            HUIEventHelper.DispatchUIEvent(enUIEventID.UI_PAUSE_RED_DOT);
        }
        UIPopSelf(UIType.PauseView);
        
    }

    public void OnSectionSelect() {
        HUIEventHelper.DisableGameViewButtons();

        Dictionary<string, object> dict = new Dictionary<string, object>() { { "from", LevelManager.gameType.ToString() }, { "click", "section" } };
        PbAnalytics.LogAppEvent(enFirebase.Pause_click, dict);

        ContextManager.Instance.PopAll(null);
        HawkSceneManager.DelayLoadToHome(0.5f, false, () => {
            ContextManager.Instance.Push(new SectionSelectContext(-1));
        });
        // The section dot is cleared here, after the delayed load is scheduled but before it runs.
        if (GameData.IsNeedRedDot("KEY_PAUSE_SECTION")) {
            GameData.SetNeedRedDot("KEY_PAUSE_SECTION", false);
        }
    }

    /// <summary>
    /// Checks only the section dot. The ask-friend dot is not included.
    /// </summary>
    public static bool IsNeedRedDot() {
        return GameData.IsNeedRedDot("KEY_PAUSE_SECTION");
    }

   
}
