/*
 * Runs the in-game HUD: the level title, the coin total, and the home, pause, reset, undo, hint,
 * skip, video and shop buttons. OnEnter fills the UI and subscribes to game-completion and
 * player-data events. OnEnterAnimateEnd and OnResume attach the click listeners, and OnPause,
 * OnExit and the disable-buttons event remove them. A second set of listeners is added in Start
 * and removed in OnDestroy, so undo, hint, skip and button-state events are handled for the
 * object's whole lifetime. A repeating timer refreshes the half-off countdown and the hint price,
 * and coin gains play a fly animation before the counter tweens.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Hawk;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Game界面
/// </summary>
public class GameView : AnimateView
{
    /// <summary>
    /// Shows the section name and level id as "name - id"; it is filled once in InitUI.
    /// </summary>
    [SerializeField] private Text txtLevel;

    /// <summary>
    /// Set directly on enter and resume, and tweened between the old and new values on coin-change
    /// events.
    /// </summary>
    [SerializeField] private Text txtGold;

    [SerializeField] private Button btnHome;

    [SerializeField] private Button btnPause;

    [SerializeField] private Button btnReset;

    [SerializeField] private Button btnUndo;

    [SerializeField] private Button btnHint;

    [SerializeField] private Button btnSkip;

    [SerializeField] private Button btnVideo;

    [SerializeField] private Button btnShop;

    [SerializeField] private Button btnHonor;
    [SerializeField] private GameObject btnMission;

    /// <summary>
    /// SetButtonsEnable toggles these together through the component's enabled flag, unlike hint
    /// and undo, which use interactable.
    /// </summary>
    [SerializeField] private List<Button> actionButtons = new List<Button>();

    /// <summary>
    /// Hidden on the guide level in OnEnter, and shown again by either skip path: the button
    /// handler or the UI_Game_Skip event.
    /// </summary>
    [SerializeField] private GameObject buttons;

    //BtnCoinHint组件
    [SerializeField] private Text txtHintCoint;
    /// <summary>
    /// Hidden on every InitUI and shown only when UI_Enable_GameViewUndoButton arrives.
    /// </summary>
    [SerializeField] private GameObject goUndoButton;
    /// <summary>
    /// Visible only while GameData reports the half-off period; otherwise it is hidden and the
    /// countdown text is cleared.
    /// </summary>
    [SerializeField] private GameObject contHalfTip;
    [SerializeField] private Text txtHalfCountDown;
    /// <summary>
    /// startPoint is passed as both the first and second position of the coin fly animation, and
    /// endPoint as the third.
    /// </summary>
    [SerializeField] private GameObject startPoint;
    [SerializeField] private GameObject endPoint;
    [SerializeField] private GoldInfoUI goldInfoUI;
    [SerializeField] private HonorButton honorButton;
    /// <summary>
    /// Created once, on the first InitHalfOffCountDown inside the half-off period, and afterwards
    /// only paused or resumed; OnDestroy cancels it and sets it to null.
    /// </summary>
    private Timer halfOffTimer;

    /// <summary>
    /// Supplies the last release time that decides whether hint analytics report "tip" or "normal".
    /// </summary>
    [SerializeField] private HintAnimController hintAnimController;
    /// <summary>
    /// Its visibility follows PauseView.IsNeedRedDot, checked in InitUI and on each
    /// UI_PAUSE_RED_DOT event.
    /// </summary>
    public GameObject pauseRedDot;
    protected override void OnEnterAnimateEnd(BaseContext context)
    {
        // Click listeners are first attached here, after the enter animation ends, not in OnEnter.
        InitButtonsEvent();
        // Checks run in priority order: game unlock, then section unlock, then the regular dialog.
        // Each unlock also needs currentLevel to be at least the server's trialSectionLevel; with
        // trialSectionLevel 3 and currentLevel 2, both unlock branches are skipped even when
        // flagged.
        if (GameData.GetTempGameUnlockData().IsUnlock(LevelManager.gameType.ToString())
            && LevelManager.currentLevel >= MonoSingleton<ServerConfig>.GetInstance().GetServerData().global.trialSectionLevel)
        {
            ContextManager.Instance.Push(new UnLockGameContext(true));
        }
        else if (GameData.GetTempSectionUnlockData().IsUnlock(LevelManager.currentSection + string.Empty)
            && LevelManager.currentLevel >= MonoSingleton<ServerConfig>.GetInstance().GetServerData().global.trialSectionLevel)
        {
            ContextManager.Instance.Push(new UnLockSectionContext(LevelManager.currentSection, true));
        }
        else
        {
            if (GameData.IsDelayDialogDisplay())
            {
                GameData.SetDelayDialogDisplay(false);
                // The delay flag is cleared and the method returns, so on this entry neither the
                // dialog nor the honor animation runs.
                return;
            }
            DialogLogic.Instance.DisplayDialog();
        }
        // Reached after either unlock push or the dialog, but not after the early return above.
        honorButton.showHonorChangedAnimIfNeed();
    }

    protected override void OnExitAnimateEnd(BaseContext context)
    {
        base.OnExitAnimateEnd(context);
        // Deactivates the view only after the exit animation has played, matching the
        // SetActive(true) at the start of OnEnter.
        SetActive(false);
    }

    public override void OnEnter(BaseContext context)
    {
        // The same guide-level test shows btnSkip in InitUI, so the skip button appears exactly
        // when this container is hidden.
        buttons.SetActive(!LevelManager.isGuideLevel());
        //默认显示
        SetActive(true);
        //1.数据初始化
        InitUI(context);

        //2.动画
        base.OnEnter(context);

        // These five listeners live only between OnEnter and OnExit, which removes the same set.
        HUIEventManager.Instance.AddUIEventListener(enUIEventID.UI_Game_Completed, OnGameCompleted);
        HUIEventManager.Instance.AddUIEventListener(enUIEventID.Data_PlayerCoin_Changed, OnCoinChanged);
        HUIEventManager.Instance.AddUIEventListener(enUIEventID.Data_PlayerExp_ChangeLog, OnExpChanged);
        HUIEventManager.Instance.AddUIEventListener(enUIEventID.Data_PlayerLevel_Changed, OnPlayerLevelChanged);
        HUIEventManager.Instance.AddUIEventListener(enUIEventID.UI_PAUSE_RED_DOT, OnPauseRedDotChanged);
    }

    private void InitHalfOffCountDown()
    {
        // Refreshes once right away, so the tip and the hint price are correct before the first
        // timer tick.
        halfCountDownCall();
        if (GameData.IsInHalfOffTime())
        {
            // Reusing the single timer avoids stacking a second repeating timer on each enter or
            // resume.
            if (halfOffTimer == null)
            {
                halfOffTimer = Timer.Register(1, () => { halfCountDownCall(); }, null, true);
            }
            else if (halfOffTimer.isPaused)
            {
                halfOffTimer.Resume();
            }
        }
        else if (halfOffTimer != null)
        {
            // Outside the period the timer is only paused, so a later enter or resume can resume
            // it.
            halfOffTimer.Pause();
        }
    }

    private void halfCountDownCall()
    {
        if (GameData.IsInHalfOffTime())
        {
            contHalfTip.gameObject.SetActive(true);

            // The remaining time is the end time minus local DateTime.Now; an end 90 seconds ahead
            // gives a 90-second span for GetTimeSpanStr to format.
            TimeSpan span = GameData.GetHalfOffOverTime() - DateTime.Now;
            txtHalfCountDown.text = span.GetTimeSpanStr();
        }
        else
        {
            txtHalfCountDown.text = string.Empty;
            contHalfTip.gameObject.SetActive(false);
        }

        // The hint price text is refreshed on every tick in either branch.
        txtHintCoint.text = GameData.GetHintCoin().ToString();
    }

    public override void OnPause(BaseContext context)
    {
        // While another context is on top, clicks do nothing here; OnResume attaches the listeners
        // again.
        ResetButtonsEvent();
    }

    public override void OnResume(BaseContext context)
    {
        // The total is re-read and set without a tween, since coins may have changed while this
        // view was covered.
        txtGold.text = GameData.GetPlayerData().Coin.ToString();
        InitButtonsEvent();
        // Resumes the timer that OnExit or an earlier call paused, or creates it if the half-off
        // period has begun.
        InitHalfOffCountDown();
    }

    public override void OnExit(BaseContext context)
    {
        ResetButtonsEvent();
        if (halfOffTimer != null)
        {
            // Only paused here; OnDestroy is where the timer is cancelled.
            halfOffTimer.Pause();
        }
        base.OnExit(context);
        HUIEventManager.Instance.RemoveUIEventListener(enUIEventID.UI_Game_Completed, OnGameCompleted);
        HUIEventManager.Instance.RemoveUIEventListener(enUIEventID.Data_PlayerCoin_Changed, OnCoinChanged);
        HUIEventManager.Instance.RemoveUIEventListener(enUIEventID.Data_PlayerExp_ChangeLog, OnExpChanged);
        HUIEventManager.Instance.RemoveUIEventListener(enUIEventID.Data_PlayerLevel_Changed, OnPlayerLevelChanged);
        HUIEventManager.Instance.RemoveUIEventListener(enUIEventID.UI_PAUSE_RED_DOT, OnPauseRedDotChanged);
    }

    #region Event

    private void Start()
    {
        // Unlike the OnEnter set, these stay registered from Start until OnDestroy, so they are
        // handled even while the view is paused or exited.
        HUIEventManager.Instance.AddUIEventListener(enUIEventID.UI_Enable_GameViewUndoButton, OnEnableUndoButton);
        HUIEventManager.Instance.AddUIEventListener(enUIEventID.UI_Disable_GameViewButtons, OnDisableGameViewButtons);
        HUIEventManager.Instance.AddUIEventListener(enUIEventID.UI_Set_GameHitButtonInteractable, OnSetGameHitButtonInteractable);
        HUIEventManager.Instance.AddUIEventListener(enUIEventID.UI_Set_UndoButtonInteractable, OnSetUndoButtonInteractable);
        HUIEventManager.Instance.AddUIEventListener(enUIEventID.UI_Game_Skip, onSkipEvent);
    }

    private void OnDestroy()
    {
        if (halfOffTimer != null)
        {
            halfOffTimer.Cancel();
            halfOffTimer = null;
        }
        HUIEventManager.Instance.RemoveUIEventListener(enUIEventID.UI_Enable_GameViewUndoButton, OnEnableUndoButton);
        HUIEventManager.Instance.RemoveUIEventListener(enUIEventID.UI_Disable_GameViewButtons, OnDisableGameViewButtons);
        HUIEventManager.Instance.RemoveUIEventListener(enUIEventID.UI_Set_GameHitButtonInteractable, OnSetGameHitButtonInteractable);
        HUIEventManager.Instance.RemoveUIEventListener(enUIEventID.UI_Set_UndoButtonInteractable, OnSetUndoButtonInteractable);
        HUIEventManager.Instance.RemoveUIEventListener(enUIEventID.UI_Game_Skip, onSkipEvent);
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }
    #endregion

    private void InitButtonsEvent()
    {
        // Removing first keeps each button at a single listener when this runs again on resume;
        // UnityEvent.AddListener would otherwise add the same method twice.
        ResetButtonsEvent();
        btnHome.onClick.AddListener(OnBtnHomeClicked);
        btnPause.onClick.AddListener(OnBtnPauseClicked);
        btnReset.onClick.AddListener(OnBtnResetClicked);
        btnUndo.onClick.AddListener(OnBtnUndoClicked);
        btnHint.onClick.AddListener(OnBtnHintClicked);
        btnSkip.onClick.AddListener(OnBtnSkipNewbieGuide);
        btnVideo.onClick.AddListener(OnBtnVideoClicked);
        btnShop.onClick.AddListener(OnBtnCoinClicked);
    }

    private void ResetButtonsEvent()
    {
        // Removing a method that is not attached has no effect, so this can be called in any
        // state.
        btnHome.onClick.RemoveListener(OnBtnHomeClicked);
        btnPause.onClick.RemoveListener(OnBtnPauseClicked);
        btnReset.onClick.RemoveListener(OnBtnResetClicked);
        btnUndo.onClick.RemoveListener(OnBtnUndoClicked);
        btnHint.onClick.RemoveListener(OnBtnHintClicked);
        btnSkip.onClick.RemoveListener(OnBtnSkipNewbieGuide);
        btnVideo.onClick.RemoveListener(OnBtnVideoClicked);
        btnShop.onClick.RemoveListener(OnBtnCoinClicked);
    }

    private void InitUI(BaseContext context)
    {
        // The context must be a GameContext; with any other type the cast yields null and the
        // level-title line throws.
        GameContext gameContext = context as GameContext;
        // Resets button states that events may have changed during the previous level: action
        // buttons are enabled, hint and undo become interactable, and the undo button is hidden.
        SetButtonsEnable(true);
        SetBtnHintStatu(true);
        SetBtnUndoStatu(true);
        InitHalfOffCountDown();
        goUndoButton.SetActive(false);
        btnVideo.gameObject.SetActive(AdsManager.IsEnabledAd(AdPosition.DailyReward));
        // For example, SectionName "Forest" and LevelId 3 give "Forest - 3".
        txtLevel.text = string.Format("{0} - {1}", gameContext.SectionName, gameContext.LevelId);
        txtGold.text = GameData.GetPlayerData().Coin.ToString();
        txtHintCoint.text = GameData.GetHintCoin().ToString();
        if (LevelManager.isGuideLevel())
        {
            btnSkip.gameObject.SetActive(true);
        }
        else
        {
            btnSkip.gameObject.SetActive(false);
        }

        pauseRedDot.SetActive(PauseView.IsNeedRedDot());
    }

    /// <summary>
    /// 点击Home按钮
    /// </summary>
    public void OnBtnHomeClicked()
    {
        // An ad is requested before every context is popped, and the home scene loads after a
        // 0.45-second delay.
        AdsManager.CreateAd(AdPosition.BackToLobby);
        ContextManager.Instance.PopAll(null);
        HawkSceneManager.DelayLoadToHome(0.45f, true, null);
        PbAnalytics.LogAppEvent(enFirebase.gamepaly_homepage, "from", LevelManager.gameType.ToString());
    }

    public void OnBtnPauseClicked()
    {
        // Pushes the pause screen and logs the current game type.
        ContextManager.Instance.Push(new PauseContext());
        PbAnalytics.LogAppEvent(enFirebase.gameplay_pause, "from", LevelManager.gameType.ToString());
    }

    public void OnBtnResetClicked()
    {
        // The reset itself is done by UI_Game_Reset listeners; this view only dispatches the event
        // and logs. The level is logged one higher (currentLevel 4 becomes "5"), and time is
        // seconds since startup as a string.
        HUIEventManager.Instance.DispatchUIEvent(enUIEventID.UI_Game_Reset);
        PbAnalytics.LogAppEvent(
            enFirebase.gameplay_reset,
            new Dictionary<string, object>
            {
                { "from", LevelManager.gameType.ToString() },
                { "section", LevelManager.getCurrentSection().GetEnName() },
                { "level", $"{LevelManager.currentLevel + 1}" },
                { "time", Time.realtimeSinceStartup + string.Empty }
            });
    }

    /// <summary>
    /// 分享给朋友求助
    /// </summary>
    public void OnBtnAskClicked()
    {
        // The askfriend share type is used both to look up the text and for the share call.
        ShareManager.ShareImage(ShareManager.GetShareText(enShareType.askfriend), enShareType.askfriend);
    }

    // 点击金币暗示按钮
    public void OnBtnHintClicked()
    {
        // DoCoinHint decides whether the hint is granted; when it returns false, the shop opens
        // instead.
        if (GameData.DoCoinHint())
        {
            // The hint sound is skipped for ESCAPE and ONESTROKE games.
            if (LevelManager.gameType != GameType.ESCAPE && LevelManager.gameType != GameType.ONESTROKE)
            {
                AudioManager.PlayOneShot(eAudioId.hint);
            }

            TaskDataDailyHint.update();
            HUIEventManager.Instance.DispatchUIEvent(enUIEventID.UI_Game_Hint);
            // "state" compares the whole seconds since the last release, taken from
            // HintAnimController, with hintGuideTime. With hintGuideTime 10, a release at 100.0
            // and a click at 112.4, the value rounds to 12, which is greater than 10, so "tip" is
            // logged.
            PbAnalytics.LogAppEvent(
                enFirebase.gameplay_hint,
                new Dictionary<string, object>
                {
                    { "level", string.Format("{0}", LevelManager.currentLevel + 1) },
                    { "from", LevelManager.gameType.ToString() },
                    { "section", LevelManager.getCurrentSection().GetEnName() },
                    { "state", Mathf.RoundToInt(Time.realtimeSinceStartup - hintAnimController.HintIntervalTime) > MonoSingleton<ServerConfig>.GetInstance().ServerData.global.hintGuideTime ? "tip" : "normal" },
                    { "time", Time.realtimeSinceStartup + string.Empty }
                });
        }
        else
        {
            ContextManager.Instance.Push(new ShopContext(IAPFrom.gamepage));
        }
    }

    public void OnBtnVideoClicked()
    {
    }

    public void OnBtnSkipNewbieGuide()
    {
        // The button hides itself and reveals the container before dispatching the skip;
        // onSkipEvent makes the same UI change without dispatching.
        btnSkip.gameObject.SetActive(false);
        buttons.SetActive(true);
        HUIEventManager.Instance.DispatchUIEvent(enUIEventID.UI_Skip_NewbieGuide);
    }

    public void OnBtnUndoClicked()
    {
        // Undo is done by UI_Game_Undo listeners; the log fields and level numbering match reset.
        HUIEventManager.Instance.DispatchUIEvent(enUIEventID.UI_Game_Undo);
        PbAnalytics.LogAppEvent(enFirebase.gameplay_undo, new Dictionary<string, object> { { "from", LevelManager.gameType.ToString() }, { "section", LevelManager.getCurrentSection().GetEnName() }, { "level", $"{LevelManager.currentLevel + 1}" }, { "time", Time.realtimeSinceStartup + string.Empty } });
    }

    private void OnGameCompleted(HUIEvent hUIEvent)
    {
        // This view is popped first, and the settlement context is pushed 0.4 seconds later. The
        // lambda reads the game type, two ints and a bool from the captured event when the timer
        // fires.
        ContextManager.Instance.Pop(UIType.GameView);
        Timer.Register(0.4f, () => { ContextManager.Instance.Push(new LevelSettlementContext(hUIEvent.m_eventParams.gameType, hUIEvent.m_eventParams.int_param1, hUIEvent.m_eventParams.int_param2, hUIEvent.m_eventParams.bool_param1)); });
    }

    private void SetButtonsEnable(bool enable)
    {
        foreach (var button in actionButtons)
        {
            // Sets the Button component's enabled flag, not interactable.
            button.enabled = enable;
        }
    }

    private void OnCoinChanged(HUIEvent hUIEvent)
    {
        int beforeValue = hUIEvent.m_eventParams.int_param1;
        int afterValue = hUIEvent.m_eventParams.int_param2;
        // A rise from 100 to 150 gives delta 50, which drives the coin fly animation; a drop from
        // 150 to 100 gives -50 and goes to the else branch.
        int delta = afterValue - beforeValue;
        if (delta > 0)
        {
            FlyPanelController.showFlyAnim(startPoint.transform.position, startPoint.transform.position, endPoint.transform.position, delta, delegate (FlyPanelController.CoinType coinType, float animTime)
            {
                // Only the callback for the First coin type starts the counter tween and the icon
                // pulse, both lasting animTime.
                if (coinType == FlyPanelController.CoinType.First)
                {
                    txtGold.DoIntValueTween(beforeValue, afterValue, animTime);
                    goldInfoUI.showCoinReachAnim(animTime);
                }
            });
        }
        else
        {
            // Losses and zero change skip the fly animation and tween the text with the default
            // duration.
            txtGold.DoIntValueTween(beforeValue, afterValue);
        }
    }

    private void OnExpChanged(HUIEvent hUIEvent)
    {
        // Clearing before enqueuing leaves only the latest exp change, even if several arrive
        // before the queue is read.
        UIQueueTempData.PlayerExpQueue.Clear();
        UIQueueTempData.PlayerExpQueue.Enqueue(new PlayerExpValueChangee
        {
            BeforeValue = hUIEvent.m_eventParams.long_param1,
            AfterValue = hUIEvent.m_eventParams.long_param2,
            CurrentLevel = hUIEvent.m_eventParams.int_param1,
            OldCoin = hUIEvent.m_eventParams.int_param2
        });
    }

    private void OnPlayerLevelChanged(HUIEvent huiEvent)
    {
    }

    private void OnDisableGameViewButtons(HUIEvent hUIEvent)
    {
        // Only the click listeners are removed; they return on the next InitButtonsEvent, from
        // OnResume or OnEnterAnimateEnd.
        ResetButtonsEvent();
    }

    private void OnEnableUndoButton(HUIEvent hUIEvent)
    {
        goUndoButton.SetActive(true);
    }

    private void OnSetGameHitButtonInteractable(HUIEvent hUIEvent)
    {
        // HintAnimController handles the same event, starting or stopping its shake from the same
        // bool.
        SetBtnHintStatu(hUIEvent.m_eventParams.bool_param1);
    }

    private void OnSetUndoButtonInteractable(HUIEvent hUIEvent)
    {
        SetBtnUndoStatu(hUIEvent.m_eventParams.bool_param1);
    }

    /// <summary>
    /// 设置hint按钮状态
    /// </summary>
    /// <param name="statu"></param>
    private void SetBtnHintStatu(bool statu)
    {
        btnHint.interactable = statu;
    }

    /// <summary>
    /// 设置undo按钮状态
    /// </summary>
    /// <param name="statu"></param>
    private void SetBtnUndoStatu(bool statu)
    {
        btnUndo.interactable = statu;
    }

    public void OnBtnCoinClicked()
    {
        // The analytics here log the level as an int (currentLevel 4 gives 5), not as a string as
        // the other handlers do.
        ContextManager.Instance.Push(new ShopContext(IAPFrom.gamepage));
        PbAnalytics.LogAppEvent(enFirebase.shop,
            new Dictionary<string, object>
            {
                { "from", "GamePlay" },
                { "level", LevelManager.currentLevel + 1 },
                { "section", LevelManager.getCurrentSection().GetEnName() }
            });
    }

    private void onSkipEvent(HUIEvent hUIEvent)
    {
        // The same UI change as OnBtnSkipNewbieGuide, but for skips raised elsewhere, with nothing
        // dispatched.
        btnSkip.gameObject.SetActive(false);
        buttons.SetActive(true);
    }

    private void OnPauseRedDotChanged(HUIEvent huiEvent)
    {
        // Recomputed on each event rather than read from the event's parameters.
        pauseRedDot.SetActive(PauseView.IsNeedRedDot());
    }
}
