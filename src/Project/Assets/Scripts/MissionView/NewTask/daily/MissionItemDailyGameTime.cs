/*
 * Row for the daily play-time mission. On Start it reads the target and reward from the server
 * config, then shows the description, the coin reward and a progress bar driven by
 * TaskDataDailyGameTime. It refreshes on every TASK_GAME_TIME_UPDATE event. Status 1 shows the
 * claim button, 0 shows go-now, and any other value shows the finished panel. Claiming marks the
 * task claimed, credits the coins, flies coin icons to the gold counter, and re-reads the status
 * to choose the next panel.
 */
using Hawk;
using UnityEngine;
using UnityEngine.UI;
using static FlyPanelController;


public class MissionItemDailyGameTime : MissionItemDailyBase 
{
    /// <summary>
    /// Cached in Start; init and the claim handler read Target and Reward from it.
    /// </summary>
    dailyGameTime serverData;

    // Use this for initialization
    void Awake()
    {
        Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.TASK_GAME_TIME_UPDATE, updateTime);
    }

    void OnDestroy()
    {
        Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.TASK_GAME_TIME_UPDATE, updateTime);
    }

    void Start()
    {
        serverData = MonoSingleton<ServerConfig>.GetInstance().ServerData.mission.dailyGameTime;
        init();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void init()
    {
        Des.GetOrAddComponent<MultiText>().SetFormatText("str_playgamefor1", serverData.Target);

        iconReward.sprite = getCoinSprite(serverData.Reward);
        textReward.GetOrAddComponent<MultiText>().SetFixedText("str_coins", string.Format("{0} {1}", serverData.Reward, MultiUtils.GetString("str_coins")));
        iconReward.SetNativeSize();

        // The float casts avoid integer division. For example, progress 15 of target 30 fills 0.5,
        // where integer division would give 0.
        slider.fillAmount = (float)TaskDataDailyGameTime.getProgress() / (float)serverData.Target;
        progress.text = TaskDataDailyGameTime.getProgress() + "/" + serverData.Target;

        initStatusPanel();

    }

    /// <summary>
    /// Status codes: 1 means claimable, 0 means still in progress, and anything else means already
    /// claimed.
    /// </summary>
    void initStatusPanel()
    {
        int status = TaskDataDailyGameTime.getStatus();
        if (status == 1)
        {
            panelAction.SetActive(true);
            panelFinish.SetActive(false);
            claim.gameObject.SetActive(true);
            goNow.gameObject.SetActive(false);
        }
        else if (status == 0)
        {
            panelAction.SetActive(true);
            panelFinish.SetActive(false);
            claim.gameObject.SetActive(false);
            goNow.gameObject.SetActive(true);
        }
        else
        {
            panelAction.SetActive(false);
            panelFinish.SetActive(true);
        }
    }

    /// <summary>
    /// The base method is not virtual, so this one hides it; the base call raises the touch blocker
    /// before any reward work.
    /// </summary>
    public void onClaimClicked()
    {
        base.onClaimClicked();
        TaskDataDailyGameTime.claim();
        GameData.GetPlayerData().AddCoinFromMission(serverData.Reward, enCoinChangeType.mission, enCoinChangeMissionType.m_daily_timesum, false, 0f);

        FlyPanelController.showFlyAnim(iconReward.transform.position,
            animSecondPos.transform.position,
            animEndpos.transform.position,
            serverData.Reward, new FlyPanelCoinCallback((CoinType coinType, float animTime) =>
             {
                 if (coinType == CoinType.First)
                 {
                     // The coins were already added above, so the counter counts up from Coin -
                     // Reward. For example, with 1200 coins after a 200 reward it runs from 1000
                     // to 1200.
                     goldText.DoIntValueTween(GameData.GetPlayerData().Coin - serverData.Reward, GameData.GetPlayerData().Coin, animTime);
                     goldInfoUI.showCoinReachAnim(animTime);
                 }
                 if (coinType == CoinType.Last)
                 {
                     // The touch blocker lifts when the last flying coin lands.
                     disableInterceptTouch();
                 }
             })
        );

        // The status is re-read after claiming. A finished task plays showFinishAnim, which also
        // lifts the blocker when it ends.
        int status = TaskDataDailyGameTime.getStatus();
        if (status == 1)
        {
            showClaimAction();
        }
        else if (status == 0)
        {
            showGoToAction();
        }
        else
        {
            showFinishAnim();
        }
    }

    void updateTime(HUIEvent huiEvent)
    {
        init();
    }

    public void onGoNowClicked()
    {
        // Going to play closes the mission view through the context stack.
        Singleton<ContextManager>.Instance.Pop(UIType.MissionView, true);
    }
}
