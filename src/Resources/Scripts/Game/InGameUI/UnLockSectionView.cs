/*
 * Drives the popup for a locked section of the current game, offering a coin purchase or a trial
 * through a video. The context stores the section ID in a static field, and the view reads it on
 * enter to fetch the section from the game config. The price and name come from that section.
 * Buying spends coins and unlocks the section for good. The trial path marks a temporary unlock
 * and swaps section select for level select. The game itself comes from the global
 * LevelManager.gameType.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UnLockSectionContext : Hawk.BaseContext
{
    /// <summary>
    /// Static, so all contexts share one value: the most recently built context sets the section ID
    /// the view loads.
    /// </summary>
    public static int SectinID;
    public bool IsTempUnlock;
    public UnLockSectionContext(int sectionId, bool isTempUnlock = false) : base(Hawk.UIType.UnLockSectionView)
    {
        SectinID = sectionId;
        IsTempUnlock = isTempUnlock;
    }
}

public class UnLockSectionView : Hawk.AnimateView
{
    [SerializeField]
    Text txtUnlockLevel;
    [SerializeField]
    Text txtBtnVideo;
    [SerializeField]
    Text txtUnlockCoin;
    [SerializeField]
    Text txtGameName;
    [SerializeField]
    StatuImage statuImage;
    [SerializeField]
    GameObject btnEnter;
    [SerializeField]
    GameObject btnVideo;

    [SerializeField]
    GameObject unlockObject;

    Hawk.ResponseSection CurSection;

    public override void OnEnter(Hawk.BaseContext context)
    {
        SetActive(true);
        InitUI();

        base.OnEnter(context);
    }
    protected override void OnExitAnimateEnd(Hawk.BaseContext context)
    {
        SetActive(false);
    }
    protected void InitUI()
    {
        string gameType = LevelManager.gameType.ToString();
        // CurSection is cached here and later read by the purchase and trial handlers, so they
        // rely on InitUI having run.
        CurSection = Hawk.GameConfig.GetSection(LevelManager.gameType, UnLockSectionContext.SectinID);

        int levelEnough = MonoSingleton<ServerConfig>.GetInstance().ServerData.gameUnclock.GetUnlockGameLevel(gameType);
        int unLockCoin = CurSection.UnlockCoins;

        InitTempUnlockButtons();

        bool isTempUnlock = (context as UnLockSectionContext).IsTempUnlock;
        // A temp unlock hides both buttons and centers the unlock panel at x = 0, width 363.
        // Otherwise the panel sits at x = -261, width 263, and btnEnter keeps the state
        // InitTempUnlockButtons gave it.
        if (isTempUnlock)
        {
            btnEnter.SetActive(false);
            btnVideo.SetActive(false);
            var oldLocalPosition = unlockObject.gameObject.transform.localPosition;
            unlockObject.gameObject.transform.localPosition = new Vector3(0, oldLocalPosition.y, oldLocalPosition.z);
            var Rect = unlockObject.GetComponent<RectTransform>();
            var size = Rect.sizeDelta;
            Rect.sizeDelta = new Vector2(363, size.y);
        }
        else
        {
            btnVideo.SetActive(AdsManager.IsEnabledAd(AdPosition.TrySection));
            var oldLocalPosition = unlockObject.gameObject.transform.localPosition;
            unlockObject.gameObject.transform.localPosition = new Vector3(-261, oldLocalPosition.y, oldLocalPosition.z);
            var Rect = unlockObject.GetComponent<RectTransform>();
            var size = Rect.sizeDelta;
            Rect.sizeDelta = new Vector2(263, size.y);
        }

        txtUnlockLevel.text = isTempUnlock ? string.Format(MultiUtils.GetString("str_Youcanplayth1"), MonoSingleton<ServerConfig>.GetInstance().GetServerData().global.temporaryUnlockLevel) : string.Format(MultiUtils.GetString("str_Completethep"), CurSection.UnlockCoins);

        Utils.GetOrAddComponent<MultiText>(txtBtnVideo.transform).SetKey(isTempUnlock ? "str_Continue" : "str_Trial");
        txtUnlockCoin.text = unLockCoin.ToString();
        txtGameName.text = CurSection.Name;
    }

    /// <summary>
    /// Picks buttons from the game's trial-unlock state, not the section's. The video button also
    /// needs the try-section ad slot to be enabled.
    /// </summary>
    void InitTempUnlockButtons()
    {
        GameType gameType = LevelManager.gameType;
        if (GameData.GetTempGameUnlockData().IsUnlock(gameType.ToString()))
        {
            btnEnter.SetActive(true);
            btnVideo.SetActive(false);
        }
        else
        {
            btnEnter.SetActive(false);
            btnVideo.SetActive(AdsManager.IsEnabledAd(AdPosition.TrySection));
        }
    }

    public void OnBtnUnlockSectionClicked()
    {
        Timer.Register(1, () =>
        {
            AdsManager.CreateAd(AdPosition.UnlockSection);
        });
        string gameTypeStr = LevelManager.gameType.ToString();
        // A section that is already unlocked just closes the popup, but the delayed ad above is
        // still scheduled.
        if (!MonoSingleton<GameLockData>.Instance.IsLock(LevelManager.gameType, CurSection.Id))
        {
            UIPopSelf();
            return;
        }
        // With 500 coins and a section price of 300, the player is left with 200. The section
        // unlocks, its temporary entry is removed, and a Data_UnLockSection event goes out before
        // the popup closes.
        if (GameData.GetPlayerData().Coin >= CurSection.UnlockCoins)
        {
            GameData.GetPlayerData().AddCoin(-CurSection.UnlockCoins, enCoinChangeType.unlock_section, true);
            MonoSingleton<GameLockData>.Instance.UnlockSection(LevelManager.gameType, CurSection.Id);
            // Appending string.Empty turns the int ID into the string key that the temporary
            // section data uses.
            GameData.GetTempSectionUnlockData().RemoveUnlockGame(CurSection.Id + string.Empty);
            Hawk.Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.Data_UnLockSection);
            UIPopSelf();
        }
        else
        {
            Hawk.Singleton<Hawk.ContextManager>.Instance.Push(new ShopContext(IAPFrom.other));
        }
    }

    public void OnBtnWatchVideoClicked()
    {
        nextToAction();

        TaskDataDailyVideo.update();
    }

    public void OnBtnEnterClicked()
    {
        nextToAction();
    }

    bool isGmaeSceneAndPreviewedUnlcok()
    {
        bool isTempUnlock = (context as UnLockSectionContext).IsTempUnlock;

        return isTempUnlock && HawkSceneManager.IsGame();
    }

    bool isPreviewedUnlock()
    {
        bool isTempUnlock = (context as UnLockSectionContext).IsTempUnlock;

        return isTempUnlock || GameData.GetTempGameUnlockData().IsUnlock(LevelManager.gameType.ToString());
    }

    string getFrom()
    {
        return HawkSceneManager.IsGame() ? "gameplay" : "home";
    }

    public void OnBtnCloseClicked()
    {
        // In the game scene, a temp-unlock popup closes to home: all contexts are popped and home
        // loads after 0.45 s.
        if (isGmaeSceneAndPreviewedUnlcok())
        {
            Hawk.Singleton<Hawk.ContextManager>.Instance.PopAll();
            HawkSceneManager.DelayLoadToHome(0.45f);
        }
        else
        {
            UIPopSelf(Hawk.UIType.UnLockSectionView);
        }
    }

    /// <summary>
    /// A section that needs unlocking gets a temporary unlock, typed as buy, first. currentSection
    /// is set before the level select context is pushed. The section select view is popped before
    /// that push, and this popup closes last.
    /// </summary>
    void nextToAction()
    {
        AdsManager.CreateAd(AdPosition.TrySection);
        if (CurSection.NeedUnlock)
        {
            GameData.GetTempSectionUnlockData().DoUnlockGame(CurSection.Id + string.Empty, enUnlockGameType.buy);
        }
        LevelManager.currentSection = CurSection.Id;
        Hawk.Singleton<Hawk.ContextManager>.Instance.Pop(Hawk.UIType.SectionSelectView);
        Hawk.Singleton<Hawk.ContextManager>.Instance.Push(new LevelSelectContext());
        UIPopSelf();
    }
}
