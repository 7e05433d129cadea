/*
 * Builds and drives the home screen. On entry it instantiates one row per game from the context's
 * game info, plus a trailing coming-soon row, and fills in each row's progress, lock state and
 * icon. It then sizes the scroll content, scrolls to the last-played game and staggers the rows'
 * enter animations. A one-second timer keeps the timed-reward countdown, gift icon and shake tween
 * current, and the timer is paused and resumed with the application. Listeners added in OnEnter
 * and InitEvent are removed in OnExit and UnInitEvent, while the unlock-refresh listener spans
 * Start to OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Hawk;
using DG.Tweening;
using Framework;
using System.Collections;
using System.Linq;

public class HomeView : AnimateView
{
    /************ UI编辑器节点预留引用 START ************/
    public VerticalLayoutGroup group;
    /// <summary>
    /// Template for every game row and for the coming-soon row; it must contain the child paths
    /// under contUnlock and contComming that initUI, SetUnlock and restGameName look up by name.
    /// </summary>
    public GameObject gamePrefab;
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private Slider sliderPlayerExp;
    [SerializeField] private Text txtLevel;
    [SerializeField] private Text txtCoin;
    [SerializeField] private Text txtTimeReward;
    [SerializeField] private GameObject txtTimeObject;
    [SerializeField] private StatuImage statuImage;
    [SerializeField] private GoldInfoUI goldInfoUI;
    [SerializeField] private GameObject giftPanel;
    /************ UI编辑器节点预留引用 END   ************/
    [SerializeField] private VerticalLayoutGroup verticalLayoutGroup;
    [SerializeField] public PlayerInfoUI playerInfoUI;
    [SerializeField] private GameObject startPoint;
    [SerializeField] private GameObject endPoint;
    /// <summary>
    /// Row layout: row i sits at firstPosition - i * (height + paddingBottom), so with these
    /// defaults row 2 is at -93 - 2 * 428 = -949.
    /// </summary>
    [SerializeField] private int firstPosition = -93;
    [SerializeField] private int height = 378;
    [SerializeField] private int paddingBottom = 50;
    public LastPlayOnHome lastPlayOnHome;

    /// <summary>
    /// Normalized vertical scroll position set by initUI; Start reapplies it, and PlayAnimation
    /// reads it to decide which rows appear without a stagger.
    /// </summary>
    public float v;
    /// <summary>
    /// Created at most once by initTimeRewardButton and reused on every later call;
    /// OnApplicationPause pauses and resumes it.
    /// </summary>
    private Timer timerReward;
    private List<ResponseGameInfo> gameInfos;
    /// <summary>
    /// Stays INIT until timerRewardCall first runs; OnResume reports it only after it has become
    /// Ready or NotReady.
    /// </summary>
    private SlotIconState slotIconState = SlotIconState.INIT;
    /// <summary>
    /// Looping shake tween on the gift panel, kept so that shakeAnim can tell whether one is
    /// already running.
    /// </summary>
    Sequence mySequence = null;
    /// <summary>
    /// Games never badged as new: any game type outside these nine shows the new badge until
    /// GameData records it as shown.
    /// </summary>
    GameType[] oldGameList = new GameType[] { GameType.BLOCKS, GameType.ESCAPE, GameType.FILL, GameType.FLOW, GameType.NUMBERLINK, GameType.ONESTROKE, GameType.PLUMBER, GameType.TANGRAM, GameType.UNROLLBALL };
    /// <summary>
    /// Static, so the home-entered analytics event is sent once for the life of the type, not once
    /// per view instance.
    /// </summary>
    private static bool isFireHome = false;

    private void fireLog()
    {
        if (isFireHome)
            return;

        isFireHome = true;
        //发送firebase事件
        string state = string.Empty;
        // The event's State is either the fixed "UpdateSuccess" marker or the patch manager's
        // reason string.
        if (PatchManager.EnPatchState == enPatchState.Success)
        {
            state = "UpdateSuccess";
        }
        else
        {
            state = PatchManager.PatchReason;
        }

        Dictionary<string, object> param = new Dictionary<string, object>()
        {
            { "State",state }
        };
        PbAnalytics.LogAppEvent(enFirebase.homepage_enter, param);
    }
    public override void OnEnter(BaseContext context)
    {
        // Activates the view first, because Unity cannot start coroutines on an inactive object,
        // and initUI starts PlayAnimation.
        SetActive(true);
        base.OnEnter(context);
        playerInfoUI.PlayEnter();

        // Assumes the pushed context is a HomeContext; any other type throws InvalidCastException
        // here.
        HomeContext homeContext = (HomeContext)context;
        gameInfos = homeContext.gameInfos;

        initUI();
        InitEvent();
        initTimeRewardButton();
        Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.Data_UnLockNewGame, OnUnLockNewGame);

        HonorManager.getUserExceed(null);

        fireLog();
    }

    public override void OnResume(BaseContext context)
    {
        // slotIconState is set by timerRewardCall, so this reports the gift icon's state as it was
        // before the covering view was popped.
        if (slotIconState != SlotIconState.INIT)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("State", slotIconState.ToString());
            PbAnalytics.LogAppEvent(enFirebase.slotmachine_icon_show, param);
        }
        playerInfoUI.Refresh();
        initTimeRewardButton();

        // Pop 后恢复弹弹窗
        BaseContext preContext = Singleton<ContextManager>.Instance.GetPopPreContext();
        // Shows queued dialogs again only when the view just popped was a pop-up camera view.
        if (preContext != null && preContext.ViewType.canvansConfig.cameraType == CameraType.Pop)
        {
            MonoSingleton<DialogLogic>.Instance.DisplayDialog();
        }
    }

    public override void OnPause(BaseContext context)
    {

    }

    public override void OnExit(BaseContext context)
    {
        // Mirrors OnEnter: removes the unlock listener and, through UnInitEvent, the coin,
        // experience and language handlers.
        Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.Data_UnLockNewGame, OnUnLockNewGame);
        playerInfoUI.PlayExit();
        ClearCaches();
        UnInitEvent();
        SetActive(false);
    }
    protected override void OnEnterAnimateEnd(BaseContext context)
    {
        //Home面板显示，检测弹弹窗
        MonoSingleton<DialogLogic>.Instance.DisplayDialog();
        // The promotion is offered only when DialogLogic has nothing left to show.
        if (MonoSingleton<DialogLogic>.Instance.IsNeedShow() is false)
            MonoSingleton<PromotionDialogLogic>.Instance.Show();

    }

    protected override void OnExitAnimateEnd(BaseContext context)
    {
        SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        scrollRect.verticalNormalizedPosition = v;
        // This listener lives from Start to OnDestroy, unlike the ones tied to OnEnter and OnExit,
        // so unlock refreshes still arrive while the view is covered.
        Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.UI_Refresh_UnLockGame, OnNewGameUnlock);

        initTimeRewardButton();
    }
    void OnDestroy()
    {
        Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.UI_Refresh_UnLockGame , OnNewGameUnlock);
    }

    #region 初始化和卸载

    protected void InitEvent()
    {
        Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.Data_PlayerCoin_Changed, OnCoinChanged);
        Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.Data_PlayerExp_Changed, OnExpChanged);
        // A language change renames the rows through restGameName.
        MonoSingleton<LanguagesManager>.Instance.OnLanguageChangedEvent += Instance_OnLanguageChangedEvent;
    }

    private void Instance_OnLanguageChangedEvent(enLanguage arg1, enLanguage arg2)
    {
        restGameName();
    }

    protected void UnInitEvent()
    {
        Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.Data_PlayerCoin_Changed, OnCoinChanged);
        Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.Data_PlayerExp_Changed, OnExpChanged);
        MonoSingleton<LanguagesManager>.Instance.OnLanguageChangedEvent -= Instance_OnLanguageChangedEvent;
    }

    #endregion
    #region 私有方法
    /// <summary>
    /// Creates one row per gameInfos entry in list order, then the placeholder row. If no game
    /// matches the last played one, lastPlayeIndex stays 0 and the list opens at the top.
    /// </summary>
    private void initUI()
    {
        int lastPlayeIndex = 0;

        for (int i = 0; i < gameInfos.Count; i++)
        {
            ResponseGameInfo gameInfo = gameInfos[i];
            GameType gameType = gameInfo.EGameType;
            bool isUnLocked = GameData.Instance.mGameUnlockData.IsUnlock(gameInfo.GameType);
            bool isTempUnlocked = GameData.Instance.mTempUnlockData.IsUnlock(gameInfo.GameType);

            // Rows start inactive; PlayAnimation activates each one as it animates it in.
            GameObject obj = Instantiate(gamePrefab);
            obj.SetActive(false);
            obj.name = gameInfo.GameType;
            obj.transform.SetParent(group.transform);
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;

            // 游戏标题和点击
            obj.transform.Find("contUnlock/txtGameName").GetComponent<Text>().text = gameInfo.GetName();
            // The lambda captures gameInfo, which is declared inside the loop, so each row passes
            // its own game to onItemClick.
            obj.GetComponent<Button>().onClick.AddListener(() => onItemClick(gameInfo));
            bool isLastPlay = (GameData.GetLastPlayGame() == gameType);
            if (isLastPlay)
            {
                lastPlayeIndex = i;
            }
            obj.transform.Find("contUnlock/imgLastPlay").gameObject.SetActive(isLastPlay);

            Transform transIacon = obj.transform.Find("contUnlock/contIcon/imgIcon").transform;

            transIacon.GetComponent<Image>().sprite = GlobalGameController.Instance.GetGameIcon(gameType);

            transIacon.GetComponent<Image>().SetNativeSize();

            obj.transform.Find("contUnlock/cont/txtBadge").GetComponent<Text>().text = string.Format("{0}/{1}", GameData.GetAllCompletedSectionCount(gameType), GameConfig.GetSectionsCount(gameInfo.EGameType));

            obj.transform.Find("contUnlock/cont/txtLevelProgress").GetComponent<Text>().text = string.Format("{0}/{1}", GameData.GetAllCompletedLevelsCount(gameType), GameConfig.GetLevelsCount(gameInfo.EGameType));

            // Shows the badge only for a game outside oldGameList whose badge GameData has not yet
            // recorded as shown.
            bool isNewGame = IsNewGame(gameType) && !GameData.IsNewGameShown(gameType);
            obj.transform.Find("contUnlock/imgNewGame").gameObject.SetActive(isNewGame);
            //update game icon
            SetUnlock(obj.transform, gameType, isUnLocked, isTempUnlocked);
            // When TryGet gives null, the row falls back to Color1 for its background and keeps
            // the prefab's shadow sprite.
            GameTypeVewData? stuInfo = LocalGlobalSetting.UIGameInfo.TryGet(gameType);
            //update bg color
            Image bgImage = obj.GetComponent<Image>();
            // SetUnlock has just set the background from the game's colour; this step runs after
            // it, so fully locked rows end up gray.
            if (isUnLocked || isTempUnlocked)
            {
                bgImage.color = stuInfo != null ? stuInfo.Value.BgColor : UIColorDefine.Color1;
            }
            else
            {
                bgImage.color = Color.gray;
            }
            //update game bg shadow

            if (stuInfo != null)
            {
                Image imgShadowBg = obj.transform.Find("contUnlock/contIcon/imgShow").GetComponent<Image>();
                imgShadowBg.sprite = GlobalGameController.Instance.GetGameKtIcon(gameType);
            }

            //update game position
            obj.transform.SetAnchoredPosition3D_Y(firstPosition - height * i - i * paddingBottom);
        }

        //Comming Soon的占位
        GameObject obje = Instantiate(gamePrefab);
        obje.SetActive(false);
        obje.name = "Coming soon";
        obje.transform.SetParent(group.transform);
        obje.transform.localScale = Vector3.one;
        obje.transform.localPosition = Vector3.zero;

        obje.transform.Find("contUnlock").gameObject.SetActive(false);
        obje.transform.Find("contComming").gameObject.SetActive(true);
        // The placeholder takes the slot after the last game, at index gameInfos.Count.
        obje.transform.SetAnchoredPosition3D_Y(firstPosition - height * gameInfos.Count - gameInfos.Count * paddingBottom);

        // Last Play
        lastPlayOnHome.InitLastPlay(gameInfos);


        // Content height covers Count + 1 rows, Count gaps, the first offset and an extra 160. For
        // 9 games: 10 * 378 + 9 * 50 + 93 + 160 = 4483.
        float vallast = (gameInfos.Count + 1) * height + gameInfos.Count * paddingBottom + Mathf.Abs(firstPosition) + 160;
        RectTransform objRect = obje.transform.parent.GetComponent<RectTransform>();
        Vector2 size = objRect.sizeDelta;
        objRect.sizeDelta = new Vector2(size.x, vallast);

        //更新滚动条位置
        initPlayer();
        // Scrolls so the last-played row sits near the top. For 9 games, index 0 gives 1 (the
        // top), index 4 gives 1 - 4/9 ≈ 0.556, and index 8 gives 1 - 8/9 ≈ 0.111.
        v = lastPlayeIndex + 1 == gameInfos.Count ? 1 - (float)(gameInfos.Count - 1) / (float)gameInfos.Count : 1 - (float)lastPlayeIndex / (float)gameInfos.Count;
        scrollRect.verticalNormalizedPosition = v;

        StartCoroutine(PlayAnimation());
    }

    private void initPlayer()
    {
        PlayerData playerData = GameData.GetPlayerData();
        // The slider's maximum is the experience needed to reach the next level; its value is the
        // player's current experience.
        sliderPlayerExp.maxValue = (float)MonoSingleton<ServerConfig>.GetInstance().ServerData.userLevel.GetLevelExp(GameData.GetPlayerData().Level + 1);
        sliderPlayerExp.value = (float)GameData.GetPlayerData().Exp;
        txtLevel.text = string.Format("LV.{0}", playerData.Level);
        txtCoin.text = string.Format("{0}", playerData.Coin);
    }

    /// <summary>
    /// Refreshes the display immediately, then registers the one-second timer only if none exists
    /// yet, so repeated calls from Start, OnEnter and OnResume share one timer.
    /// </summary>
    private void initTimeRewardButton()
    {
        timerRewardCall();
        if (timerReward == null)
            timerReward = Timer.Register(1, () => { timerRewardCall(); }, null, true, true);
    }
    
    /// <summary>
    /// Runs on each timer tick. It hides the countdown label when the string is empty, swaps the
    /// gift sprite, records the icon state and starts or stops the shake.
    /// </summary>
    private void timerRewardCall()
    {
        txtTimeReward.text = getCountDonwTimeStr();
        if(txtTimeReward.text == string.Empty)
        {
            txtTimeObject.SetActive(false);
        }
        else
        {
            txtTimeObject.SetActive(true);
        }
        var iconName = "icon-giftbox-unclick";
        if (hasTimeReward())
        {
            iconName = "timerReward";
            slotIconState = SlotIconState.Ready;
        }
        else
        {
            iconName = "icon-giftbox-unclick";
            slotIconState = SlotIconState.NotReady;
        }

        statuImage.SetSprite(iconName);
        shakeAnim();
    }

    private void shakeAnim()
    {
        if (hasTimeReward())
        {
            // timerRewardCall runs every second, so this check keeps a new sequence from being
            // built while one is still looping.
            if (mySequence == null || !mySequence.IsPlaying())
            {
                Transform gift = giftPanel.GetComponent<Transform>();
                mySequence = DOTween.Sequence();
                // With TIME = 0.04: wait 0.12s; scale to 0.8, then 1.2, then 1, ending at 0.36s. A
                // rotation to 15° is inserted from 0.32s to 0.40s. The appended rotations to -10,
                // 5 and 0 end at 0.80s, and a 1s pause makes each loop 1.8s.
                var TIME = 0.04f;
                mySequence.AppendInterval(TIME * 3);
                mySequence.Append(gift.DOScale(new Vector3(0.8f, 0.8f, 0.8f), TIME * 2));
                mySequence.Append(gift.DOScale(new Vector3(1.2f, 1.2f, 1.2f), TIME * 2));
                mySequence.Append(gift.DOScale(new Vector3(1f, 1f, 1f), TIME * 2));
                mySequence.Insert(TIME * 8, gift.DORotate(new Vector3(0f, 0f, 15f), TIME * 2));
                mySequence.Append(gift.DORotate(new Vector3(0f, 0f, -10f), TIME * 4));
                mySequence.Append(gift.DORotate(new Vector3(0f, 0f, 5f), TIME * 4));
                mySequence.Append(gift.DORotate(new Vector3(0f, 0f, 0f), TIME * 2));
                mySequence.AppendInterval(TIME * 25);
                mySequence.SetLoops(-1);
            }
        }
        else
        {
            // When the reward is not ready, the tween is killed and the panel's scale and rotation
            // are reset, so the panel does not stay frozen mid-shake.
            if (mySequence != null && mySequence.IsPlaying())
            {
                mySequence.Kill();
            }
            Transform gift = giftPanel.GetComponent<Transform>();
            gift.localScale = Vector3.one;
            gift.localEulerAngles = Vector3.zero;
        }
    }


    #endregion
    #region 事件回调

    /// <summary>
    /// Stops the reward timer from ticking while the application is in the background.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (timerReward != null)
        {
            if (pause)
            {
                timerReward.Pause();
            }
            else
            {
                timerReward.Resume();
            }
        }
    }

    /// <summary>
    /// Parses the row's type string into LevelManager. If parsing throws, the previous
    /// LevelManager.gameType remains, and the finally block logs it and the later steps use it. The
    /// lock check itself reads the row's own string.
    /// </summary>
    void onItemClick(ResponseGameInfo gameInfo)
    {
        try
        {
            LevelManager.gameType = (GameType)Enum.Parse(typeof(GameType), gameInfo.GameType);
            LevelManager.gameName = gameInfo.Name;
        }
        catch (Exception)
        {
            LogUtil.LogError("游戏类型错误");
        }
        finally
        {
            // 发送firebase事件
            PbAnalytics.LogAppEvent(enFirebase.homepage_gamelist ,"click", LevelManager.gameType.ToString());
        }

        if (!GameData.Instance.mGameUnlockData.IsUnlock(gameInfo.GameType))
        {
            //游戏未解锁
            Singleton<ContextManager>.Instance.Push(new UnLockGameContext(false));
        }
        else
        {
            GameData.SetLastPlayGame(LevelManager.gameType);
            if (GameData.IsForceNewbieGuide(LevelManager.gameType))
            {
                LevelManager.playNewbieLevel(LevelManager.gameType);
            }
            else
            {
                // The view's exit animation starts after 0.1s while the rows exit; the context
                // switch happens in the callback once PlayAnimation has started the last row.
                Timer.Register(0.1f, () => { _animator.Play("OnExit", -1, 0); });
                StartCoroutine(PlayAnimation(true, () =>
                {
                    Singleton<ContextManager>.Instance.PopAll();
                    Singleton<ContextManager>.Instance.Push(new SectionSelectContext(-1));
                }));
            }
        }
    }

    public void OnBtnSettingClicked()
    {
        Singleton<ContextManager>.Instance.Push(new SettingContext());
        PbAnalytics.LogAppEvent(enFirebase.homepage_settings);
    }

    public void OnBtnEmailClicked()
    {
        EmailUtil.ContactUs(EmailUtil.getDefalutContent());
        PbAnalytics.LogAppEvent(enFirebase.contact);
    }

    public void OnBtnFackbookClicked()
    {
        HawkLog.LogError("暂未开放");
    }

    /// <summary>
    /// Opens the slot machine only when the reward is ready, then refreshes the icon at once;
    /// either way it logs which state was clicked.
    /// </summary>
    public void OnBtnTimeRewardClicked()
    {
        if (hasTimeReward())
        {
            Singleton<ContextManager>.Instance.Push(new SlotContext());
            timerRewardCall();
            PbAnalytics.LogAppEvent(enFirebase.homepage_chest);

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("State", SlotIconState.Ready.ToString());
            PbAnalytics.LogAppEvent(enFirebase.slotmachine_icon_click, param);
        }
        else
        {
            LogUtil.Log("cool time");
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("State", SlotIconState.NotReady.ToString());
            PbAnalytics.LogAppEvent(enFirebase.slotmachine_icon_click, param);
        }
    }

    public void OnBtnPlayerExpClicked()
    {
        Singleton<ContextManager>.Instance.Push(new PlayerLevelContext());
    }

    public void OnBtnGoldClicked()
    {
        Singleton<ContextManager>.Instance.Push(new ShopContext(IAPFrom.homepage));
        PbAnalytics.LogAppEvent(enFirebase.shop, new Dictionary<string, object> {
                { "from", "Home"}
            });
    }

    /// <summary>
    /// 金币变动
    /// </summary>
    /// <param name="hUIEvent"></param>
    private void OnCoinChanged(HUIEvent hUIEvent)
    {
        int oldCoin = hUIEvent.m_eventParams.int_param1;
        int newCoin = hUIEvent.m_eventParams.int_param2;
        var diffValue = newCoin - oldCoin;
        if (diffValue > 0)
        {
            if (hUIEvent.m_eventParams.enCoinChangeType == enCoinChangeType.shop || hUIEvent.m_eventParams.enCoinChangeType == enCoinChangeType.video)
            {
                FlyPanelController.showFlyAnim(startPoint.transform.position, startPoint.transform.position, endPoint.transform.position, diffValue, (coinType, animTime) =>
                {
                    if (coinType == FlyPanelController.CoinType.First)
                    {
                        txtCoin.DoIntValueTween(oldCoin, newCoin, animTime);
                        goldInfoUI.showCoinReachAnim(animTime);
                    }
                });
            }
            else
            {
                txtCoin.text = GameData.GetPlayerData().Coin.ToString();
            }

        }
        else
        {
            txtCoin.DoIntValueTween(oldCoin, newCoin);
        }
    }

    /// <summary>
    /// Exp变动
    /// </summary>
    /// <param name="hUIEvent"></param>
    private void OnExpChanged(HUIEvent hUIEvent)
    {
        // Same computation as initPlayer, repeated here because a level-up changes the experience
        // needed for the next level.
        sliderPlayerExp.maxValue = (float)MonoSingleton<ServerConfig>.GetInstance().ServerData.userLevel.GetLevelExp(GameData.GetPlayerData().Level + 1);
        sliderPlayerExp.value = (float)GameData.GetPlayerData().Exp;
        txtLevel.text = string.Format("LV.{0}", GameData.GetPlayerData().Level);
    }

    /// <summary>
    /// 新游戏解锁
    /// </summary>
    /// <param name="hUIEvent"></param>
    private void OnNewGameUnlock(HUIEvent hUIEvent)
    {
        // The event carries the game type as a string, which matches the row names that initUI
        // set.
        RefresUnlockStatu(hUIEvent.m_eventParams.str_gameType);
    }
    #endregion

    /// <summary>
    /// Finds the row by GameObject name and marks it fully unlocked rather than temporarily
    /// unlocked. It needs a row with that name to exist in mCaches.
    /// </summary>
    private void RefresUnlockStatu(string gameName)
    {
        GameObject gameObject = mCaches.Find(s => s.name == gameName);
        SetUnlock(gameObject.transform, gameName.ToGameType() ,true, false);
    }

    /// <summary>
    /// The lock overlay shows for anything not fully unlocked, including trial games; the shadow
    /// shows only for full unlocks; the icon turns gray only when neither flag is set. Trial games
    /// use Icon-lock2 with str_Trial, and locked games use icon-lock with str_LOCKED.
    /// </summary>
    private void SetUnlock(Transform transItem, GameType gameType, bool isUnLocked, bool isTempUnlocked)
    {
        Transform unLockNode = transItem.Find("contUnlock/contLock");
        Transform objShow = transItem.Find("contUnlock/contIcon/imgShow");

        var bg = transItem.GetComponent<Image>();
        StatuImage gameIcon = transItem.Find("contUnlock/contIcon/imgIcon").GetComponent<StatuImage>();

        unLockNode.gameObject.SetActive(!isUnLocked);
        objShow.gameObject.SetActive(isUnLocked);

        var info = LocalGlobalSetting.UIGameInfo.TryGet(gameType);
        bg.color = info.BgColor;


        gameIcon.SetGray(!isUnLocked && !isTempUnlocked);

        var lockIcon = transItem.Find("contUnlock/contLock/imgLock").GetComponent<StatuImage>();
        var lockText = transItem.Find("contUnlock/contLock/imgLabelLock/Text").GetComponent<Text>();
        string lockIconPath = isTempUnlocked ? "Icon-lock2" : "icon-lock";
        string lockKey = isTempUnlocked ? "str_Trial" : "str_LOCKED";
        lockIcon.SetSprite(lockIconPath);
        lockText.gameObject.GetOrAddComponent<MultiText>().SetKey(lockKey);
    }

    private bool hasTimeReward()
    {
        // timedReward.time is in minutes; with time = 30, the reward is ready once more than 1800
        // seconds have passed since LastGotReward.
        return getTimeRewardTotalSeconds() > MonoSingleton<ServerConfig>.GetInstance().ServerData.timedReward.time * 60;
    }

    private double getTimeRewardTotalSeconds()
    {
        DateTime lastDateTime = GameData.LastGotReward;
        TimeSpan lastTimeSpan = (DateTime.Now - lastDateTime);
        var totalSeconds = lastTimeSpan.TotalSeconds;
        return totalSeconds;
    }

    private string getCountDonwTimeStr()
    {
        DateTime lastDateTime = GameData.LastGotReward;
        // Counts down to LastGotReward plus time minutes and returns empty once that moment has
        // passed, which timerRewardCall uses to hide the label.
        var futerTime = lastDateTime.AddSeconds(MonoSingleton<ServerConfig>.GetInstance().ServerData.timedReward.time * 60);
        var ojTimeSpan = futerTime - DateTime.Now;
        if (ojTimeSpan.TotalSeconds <= 0)
        {
            return string.Empty;
        }
        return ojTimeSpan.GetTimeSpanStr();
    }
    /// <summary>
    /// If the list is scrolled into its lower half, the first half of mCaches appears at once and
    /// the rest are staggered; otherwise every row is staggered from 0. Example: with 10 rows and v
    /// = 0.3, rows 0 to 4 appear immediately. Each staggered wait grows by 0.01s (0, 0.01, 0.02,
    /// ...), so from index 0 the fourth row starts about 0.06s after the first. The callback runs
    /// once the last row has started, not when its animation ends.
    /// </summary>
    private IEnumerator PlayAnimation(bool isExit = false, Action callback = null)
    {
        bool isBottomHalf = v < 0.5f;
        int startIndex = isBottomHalf && !Mathf.Approximately(v, 1) ? mCaches.Count / 2 : 0;
        int count = 0;
        if (startIndex > 0)
        {
            for (int i = 0; i < startIndex; i++)
            {
                mCaches[i].gameObject.SetActive(true);
                Animator animator = mCaches[i].GetComponent<Animator>();
                animator.Play(isExit ? "OnExit" : "OnEnter");
            }
        }
        // On exit the last-play panel leaves before the rows; on enter it appears after them.
        if (isExit)
        {
            lastPlayOnHome.PlayExitAnim();
        }
        for (int i = startIndex; i < mCaches.Count; i++)
        {
            if (i > 0)
            {
                yield return new WaitForSeconds(0.01f * count);
            }
            mCaches[i].gameObject.SetActive(true);
            Animator animator = mCaches[i].GetComponent<Animator>();
            animator.Play(isExit ? "OnExit" : "OnEnter");
            count++;
        }
        if (!isExit)
        {
            lastPlayOnHome.PlayEnterAnim();
        }

        if (callback != null)
            callback();
    }

    public void onMissionClicked()
    {
        Singleton<ContextManager>.Instance.Push(new MissionContext());
    }

    /// <summary>
    /// Scrolls to the game's row using 1 - index/Count, except that the last row maps to 0, the
    /// very bottom: with 9 games, index 3 gives about 0.667 and index 8 gives 0. A still-locked
    /// game gets the unlock prompt; otherwise its queued new-game dialog is pushed.
    /// </summary>
    public void LocalteTheUnlockGameType(GameType gameType)
    {
        ResponseGameInfo responseGameInfo = gameInfos.Find(s => s.EGameType == gameType);
        int index = gameInfos.FindIndex((s) => s.EGameType == gameType);
        LevelManager.gameType = gameType;
        LevelManager.gameName = responseGameInfo.Name;
        float vall = index + 1 == gameInfos.Count ? 0 : 1 - (float)index / (float)gameInfos.Count;
        scrollRect.verticalNormalizedPosition = vall;
        if (!GameData.Instance.mGameUnlockData.IsUnlock(responseGameInfo.GameType))
        {
            Singleton<ContextManager>.Instance.Push(new UnLockGameContext(false));
        }
        else
        {
            //还未弹出解锁弹窗，走队列调弹窗
            Singleton<ContextManager>.Instance.Push(new UnLockNewGameContext(UIQueueTempData.GetWaitUnlockGameByGameType(gameType)));
        }
    }

    /// <summary>
    /// Pairs gameInfos[i] with mCaches[i] by index, so it relies on mCaches holding the rows in
    /// gameInfos order.
    /// </summary>
    private void restGameName()
    {
        //刷新游戏名称
        for (int i = 0; i < gameInfos.Count; i++)
        {
            ResponseGameInfo gameInfo = gameInfos[i];
            GameObject obj = mCaches[i];
            if (gameInfo != null && obj != null)
            {
                obj.transform.Find("contUnlock/txtGameName").GetComponent<Text>().text = gameInfo.GetName();
            }
        }
    }


    /// <summary>
    /// Closes the locked-game prompt first, then shows the new-game unlock for the event's game
    /// type.
    /// </summary>
    private void OnUnLockNewGame(HUIEvent hUIEvent)
    {
        Singleton<ContextManager>.Instance.Pop(UIType.UnLockGameView);
        Singleton<ContextManager>.Instance.Push(new UnLockNewGameContext(hUIEvent.m_eventParams.str_gameType));
    }


    private bool IsNewGame(GameType gameType)
    {
        return !oldGameList.Contains(gameType);
    }


    /// <summary>
    /// 继续上次的游戏事件
    /// </summary>
    public void OnLastPlayContinueClick()
    {
        // Reads the section and level saved for the last played game; the game starts only in the
        // callback after the exit animation.
        GameType lastPlayGame = GameData.GetLastPlayGame();
        int sectionID = GameData.GetLastPlaySection(lastPlayGame);
        int level = GameData.GetLastPlayLevel(lastPlayGame);
        Timer.Register(0.1f, () => { _animator.Play("OnExit", -1, 0); });
        StartCoroutine(PlayAnimation(true, () =>
        {
            LevelManager.playGame(lastPlayGame, sectionID, level);
        }));
    }

    public void OnLastPlayCloseClick()
    {
        lastPlayOnHome.PlayExitAnim();
    }
}
