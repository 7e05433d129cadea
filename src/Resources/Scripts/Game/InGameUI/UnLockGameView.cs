/*
 * Drives the popup for a game the player does not own yet. It offers a coin purchase, a trial
 * through a video, or entry after a trial. On enter it sets up buttons and texts from server
 * config and from the context's IsTempUnlock flag. The click handlers then either spend coins to
 * unlock the game for good, or give it a trial unlock and route the player through nextToAction.
 * Every path reads the selected game from the global LevelManager.gameType, so that value must be
 * set before the view opens.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UnLockGameView : Hawk.AnimateView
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
        int levelEnough = MonoSingleton<ServerConfig>.GetInstance().ServerData.gameUnclock.GetUnlockGameLevel(gameType);
        int unLockCoin = MonoSingleton<ServerConfig>.GetInstance().ServerData.gameUnclock.GetUnlockGameCoin(gameType);

        // InitTempUnlockButtons sets both buttons first. The branch below then overrides btnEnter,
        // so only btnVideo keeps the state chosen there.
        InitTempUnlockButtons();

        bool isTempUnlock = (context as UnLockGameContext).IsTempUnlock;
        // A temp unlock centers the unlock panel at x = 0 and widens it to 363. Otherwise the
        // panel moves to x = -261 at width 263. Both cases keep the panel's existing y, z and
        // height.
        if (isTempUnlock)
        {
            btnEnter.SetActive(false);

            var oldLocalPosition = unlockObject.gameObject.transform.localPosition;
            unlockObject.gameObject.transform.localPosition = new Vector3(0, oldLocalPosition.y, oldLocalPosition.z);
            var Rect = unlockObject.GetComponent<RectTransform>();
            var size = Rect.sizeDelta;
            Rect.sizeDelta = new Vector2(363, size.y);
        }
        else
        {
            btnEnter.SetActive(true);

            var oldLocalPosition = unlockObject.gameObject.transform.localPosition;
            unlockObject.gameObject.transform.localPosition = new Vector3(-261, oldLocalPosition.y, oldLocalPosition.z);
            var Rect = unlockObject.GetComponent<RectTransform>();
            var size = Rect.sizeDelta;
            Rect.sizeDelta = new Vector2(263, size.y);
        }

        // A temp unlock shows the server's temporaryUnlockLevel. Otherwise the message shows the
        // level this game needs.
        txtUnlockLevel.text = isTempUnlock ? string.Format(MultiUtils.GetString("str_Youcanplayth"), MonoSingleton<ServerConfig>.GetInstance().GetServerData().global.temporaryUnlockLevel) : string.Format(MultiUtils.GetString("str_Youneedtorea"), levelEnough);

        Utils.GetOrAddComponent<MultiText>(txtBtnVideo.transform).SetKey(isTempUnlock ? "str_Continue" : "str_Trial");
        txtUnlockCoin.text = unLockCoin.ToString();
        txtGameName.text = Hawk.GameConfig.GetLocalDisplayName(LevelManager.gameType);
        statuImage.SetSprite(LocalGlobalSetting.UIGameInfo.TryGet(LevelManager.gameType).IcoName);
    }

    /// <summary>
    /// Shows the enter button when the game already has a trial unlock. If not, it shows the video
    /// button, but only when ads are enabled for the try-game slot.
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
            btnVideo.SetActive(AdsManager.IsEnabledAd(AdPosition.TryGame));
        }
    }   

    public void OnBtnUnlockGameClicked()
    {
        // Every click schedules the unlock-game ad one second later, whether or not the purchase
        // goes through.
        Timer.Register(1, () =>
        {
            AdsManager.CreateAd(AdPosition.UnlockGame);
        });
        string gameTypeStr = LevelManager.gameType.ToString();
        if (GameData.GetGameUnLockData().IsUnlock(gameTypeStr))
        {
            UIPopSelf();
            return;
        }
        int unLockCoin = MonoSingleton<ServerConfig>.GetInstance().ServerData.gameUnclock.GetUnlockGameCoin(gameTypeStr);
        // Buying needs Coin >= cost. With 500 coins and a cost of 300, the player keeps 200 and
        // the game unlocks for good. Short of coins, the shop is pushed and this popup stays open.
        if (GameData.GetPlayerData().Coin >= unLockCoin)
        {
            GameData.GetPlayerData().AddCoin(-unLockCoin, enCoinChangeType.unlock, true);
            GameData.GetGameUnLockData().DoUnlockGame(gameTypeStr, enUnlockGameType.buy, true);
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
        bool isTempUnlock = (context as UnLockGameContext).IsTempUnlock;

        return isTempUnlock && HawkSceneManager.IsGame();
    }

    bool isPreviewedUnlock()
    {
        bool isTempUnlock = (context as UnLockGameContext).IsTempUnlock;

        return isTempUnlock || GameData.GetTempGameUnlockData().IsUnlock(LevelManager.gameType.ToString());
    }

    string getFrom()
    {
        return HawkSceneManager.IsGame() ? "gameplay" : "home";
    }

    public void OnBtnCloseClicked()
    {
        // When opened as a temp unlock inside the game scene, closing leaves the game: all
        // contexts are popped and home loads after 0.45 s.
        if (isGmaeSceneAndPreviewedUnlcok())
        {
            Hawk.Singleton<Hawk.ContextManager>.Instance.PopAll();
            HawkSceneManager.DelayLoadToHome(0.45f);
        }
        else
        {
            UIPopSelf(Hawk.UIType.UnLockGameView);
        }
    }

    /// <summary>
    /// Shared by the video and enter buttons. A game without a permanent unlock gets a trial unlock
    /// first. In the game scene only this popup closes. At home, a player with completed levels
    /// gets section select 0.45 s after all contexts are popped, and a new player goes straight to
    /// the newbie level.
    /// </summary>
    void nextToAction()
    {
        AdsManager.CreateAd(AdPosition.TryGame);
        string gameTypeStr = LevelManager.gameType.ToString();
        if (!GameData.GetGameUnLockData().IsUnlock(gameTypeStr))
        {
            GameData.GetTempGameUnlockData().DoUnlockGame(gameTypeStr, enUnlockGameType.trial, true);
        }
        if (HawkSceneManager.IsGame())
        {
            UIPopSelf();
        }
        else if (GameData.GetAllCompletedLevelsCount(LevelManager.gameType) > 0)
        {
            Hawk.Singleton<Hawk.ContextManager>.Instance.PopAll();
            Timer.Register(0.45f, () =>
            {
                Hawk.Singleton<Hawk.ContextManager>.Instance.Push(new SectionSelectContext());
            });
        }
        else
        {
            LevelManager.playNewbieLevel(LevelManager.gameType);
        }
    }
}
