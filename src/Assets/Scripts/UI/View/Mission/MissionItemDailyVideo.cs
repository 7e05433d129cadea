/*
 * Shows the daily video-watching mission row, whose reward is applied through
 * GameData.AddHalfOverTime. The row listens for TASK_GAME_VIDEO_UPDATE and rebuilds itself from
 * TaskDataDailyVideo on each event, so progress made while the view is open appears without
 * reopening it. Go-now goes back to the home screen, by popping this view or by reloading home.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionItemDailyVideo : MissionItemDailyBase
{
    private dailyVideo serverData;

    private void Start()
    {
        serverData = MonoSingleton<ServerConfig>.GetInstance().ServerData.mission.dailyVideo;
        init();
    }

    private void Awake()
    {
        // The listener is added in Awake and removed in OnDestroy, so it is dropped together with
        // the item.
        Hawk.Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.TASK_GAME_VIDEO_UPDATE, updateItem);
    }

    private void OnDestroy()
    {
        Hawk.Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.TASK_GAME_VIDEO_UPDATE, updateItem);
    }


    public void init()
    {
        Utils.GetOrAddComponent<MultiText>(Des.transform).SetFormatText("str_Watchvideofo",new string[]{serverData.Target.ToString()});
        iconReward.sprite = getOneSprite(serverData.Reward);
        Utils.GetOrAddComponent<MultiText>(textReward.transform).SetKey("str_hint50off");
        iconReward.SetNativeSize();
        // The 1f keeps the division in floats; for example, 1 of 3 videos gives a fill of about
        // 0.33.
        slider.fillAmount = TaskDataDailyVideo.getProgress() * 1f / serverData.Target;
        progress.text = TaskDataDailyVideo.getProgress() + "/" + serverData.Target;
        initStatusPanel();
    }

    private void initStatusPanel()
    {
        int status = TaskDataDailyVideo.getStatus();
        if (status == enTaskStatus.CAN_CLAIM)
        {
            panelAction.SetActive(true);
            panelFinish.SetActive(false);
            claim.gameObject.SetActive(true);
            goNow.gameObject.SetActive(false);
        }
        else if (status == enTaskStatus.NOT_COMPLETED)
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

    public void onClaimClicked()
    {
        base.onClaimClicked();
        TaskDataDailyVideo.claim();
        GameData.AddHalfOverTime(3600);
        // Touch interception ends only when the sprite animation completes, while the status
        // switch below runs immediately.
        doOneSpriteAnim(oneSprite.GetSprite(GetRewardBigIco(serverData.Reward)), () =>
        {
            disableInterceptTouch();
        });
        int status = TaskDataDailyVideo.getStatus();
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

    /// <summary>
    /// The event data is unused, and every event rebuilds the whole row.
    /// </summary>
    private void updateItem(HUIEvent huiEvent)
    {
        init();
    }

    public void onGoNowClicked()
    {
        // From the home scene only the mission view is popped. From anywhere else every view is
        // popped and the home scene is loaded with zero delay.
        if (HawkSceneManager.IsHome())
        {
            Hawk.Singleton<Hawk.ContextManager>.Instance.Pop(Hawk.UIType.MissionView);
        }
        else
        {
            Hawk.Singleton<Hawk.ContextManager>.Instance.PopAll();
            HawkSceneManager.DelayLoadToHome(0);
        }
    }
}
