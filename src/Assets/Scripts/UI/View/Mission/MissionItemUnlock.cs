/*
 * Shows one game-unlock mission row. MissionView creates one row per key in the server's
 * unlockGameCoin table and assigns gameName and the shared animation targets before Start runs.
 * The coin reward is looked up by gameName.ToString(), and status and claiming go through
 * TaskDataUnlock keyed by the game. Go-now returns to the home view and asks HomeView to locate
 * that game.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionItemUnlock : MissionItemDailyBase
{
    private unlock serverData;
    public Image gameIcon;
    public Text title;
    /// <summary>
    /// The possible game icons, matched by sprite name in GetSprite.
    /// </summary>
    public Sprite[] gameIcons;

    /// <summary>
    /// Assigned by MissionView after instantiation. It must be set before Start, because init uses
    /// it for the icon, texts, reward key and status.
    /// </summary>
    public GameType gameName;

    private void Start()
    {
        serverData = MonoSingleton<ServerConfig>.GetInstance().ServerData.mission.unlock;
        init();
    }

    private void Update()
    {

    }

    public void init()
    {
        // The icon name comes from LocalGlobalSetting.UIGameInfo for this game; if no sprite in
        // gameIcons has that name, the icon gets null.
        gameIcon.sprite = GetSprite(LocalGlobalSetting.UIGameInfo.TryGet(gameName).IcoName);
        Des.text = MultiUtils.GetString("str_Unlock") + " " + Hawk.GameConfig.GetLocalDisplayName(gameName);
        title.text = MultiUtils.GetString("str_Unlock") + " " + Hawk.GameConfig.GetLocalDisplayName(gameName);
        // The dictionary is keyed by the game name as a string, the same keys MissionView iterates
        // to create the rows.
        int reward = serverData.unlockGameCoin[gameName.ToString()];
        iconReward.sprite = getCoinSprite(reward);
        iconReward.SetNativeSize();
        Utils.GetOrAddComponent<MultiText>(textReward.transform).SetFixedText("str_coins",string.Format("{0} {1}",reward,MultiUtils.GetString("str_coins")));
        initStatusPanel();
    }

    private void initStatusPanel()
    {
        int status = TaskDataUnlock.getStatus(gameName);
        if (status == enTaskStatus.CAN_CLAIM)
        {
            this.panelAction.SetActive(true);
            this.panelFinish.SetActive(false);
            this.claim.gameObject.SetActive(true);
            this.goNow.gameObject.SetActive(false);
        }
        else if (status == enTaskStatus.NOT_COMPLETED)
        {
            this.panelAction.SetActive(true);
            this.panelFinish.SetActive(false);
            this.claim.gameObject.SetActive(false);
            this.goNow.gameObject.SetActive(true);
        }
        else
        {
            this.panelAction.SetActive(false);
            this.panelFinish.SetActive(true);
        }
    }

    public void onClaimClicked()
    {
        base.onClaimClicked();
        // An unlock task has only a status, so there is no bar or progress text to refresh after
        // the claim.
        TaskDataUnlock.claim(gameName);
        int reward = serverData.unlockGameCoin[gameName.ToString()];

        // The coins are credited before the flight, so the gold tween runs from Coin minus reward
        // up to Coin.
        GameData.GetPlayerData().AddCoinFromMission(reward, enCoinChangeType.mission, enCoinChangeMissionType.m_unlock);
        FlyPanelController.showFlyAnim(iconReward.transform.position, animSecondPos.transform.position, animEndpos.transform.position, reward, (FlyPanelController.CoinType coinType, float animTime) =>
        {
            if (coinType == FlyPanelController.CoinType.First)
            {
                goldText.DoIntValueTween(GameData.GetPlayerData().Coin - reward, GameData.GetPlayerData().Coin, animTime);
                goldInfoUI.showCoinReachAnim(animTime);
            }
            if (coinType == FlyPanelController.CoinType.Last)
            {
                disableInterceptTouch();
            }
        });

        int status = TaskDataUnlock.getStatus(gameName);
        if (status == enTaskStatus.CAN_CLAIM)
        {
            showClaimAction();
        }
        else if (status == enTaskStatus.NOT_COMPLETED)
        {
            showGoToAction();
        }
        else
        {
            showFinishAnim();
        }
    }

    public void onGoNowClicked()
    {
        // From the home scene the mission view is popped and HomeView locates the game at once.
        // Otherwise all views are popped, home is loaded, and the locate call runs in the load
        // callback, after which the HomeView is looked up.
        if (HawkSceneManager.IsHome())
        {
            Hawk.Singleton<Hawk.ContextManager>.Instance.Pop(Hawk.UIType.MissionView, false);
            var homeView = Hawk.Singleton<Hawk.UIManager>.Instance.GetSingleUI(Hawk.UIType.HomeView).GetComponent<HomeView>();
            homeView.LocalteTheUnlockGameType(gameName);
        }
        else
        {
            Hawk.Singleton<Hawk.ContextManager>.Instance.PopAll();
            HawkSceneManager.DelayLoadToHome(0f, true, () =>
            {
                var homeView = Hawk.Singleton<Hawk.UIManager>.Instance.GetSingleUI(Hawk.UIType.HomeView).GetComponent<HomeView>();
                homeView.LocalteTheUnlockGameType(gameName);
            });
        }
    }

    /// <summary>
    /// Linear search by sprite name; returns the first match, or null when gameIcons has none.
    /// </summary>
    public Sprite GetSprite(string spriteName)
    {
        foreach (Sprite sprite in gameIcons)
        {
            if (sprite.name == spriteName)
            {
                return sprite;
            }
        }
        return null;
    }
}
