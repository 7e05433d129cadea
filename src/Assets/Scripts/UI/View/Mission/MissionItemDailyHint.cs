/*
 * Shows the daily hint-usage mission row: the target and reward come from the server mission
 * config, progress and status come from TaskDataDailyHint, and the row switches between the claim,
 * go-now and finished panels. Start must set serverData before init runs, because init reads it.
 * Claiming updates the task data, applies the reward and picks the next panel from the status read
 * after the claim.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionItemDailyHint : MissionItemDailyBase
{
    private dailyHint serverData;

    private void Start()
    {
        serverData = MonoSingleton<ServerConfig>.GetInstance().ServerData.mission.dailyHint;
        init();
    }

    public void init()
    {
        Utils.GetOrAddComponent<MultiText>(Des.transform).SetFormatText("str_Usehintfor5t", new string[] { serverData.Target.ToString() });
        iconReward.sprite = getOneSprite(serverData.Reward);
        Utils.GetOrAddComponent<MultiText>(textReward.transform).SetKey("str_hint50off");
        iconReward.SetNativeSize();
        // Multiplying by 1f makes the division floating point. With plain ints, progress 3 of
        // target 5 would give 0 instead of a 0.6 fill.
        slider.fillAmount = TaskDataDailyHint.getProgress() * 1f / serverData.Target;
        progress.text = TaskDataDailyHint.getProgress() + "/" + serverData.Target;
        initStatusPanel();
    }

    private void initStatusPanel()
    {
        int status = TaskDataDailyHint.getStatus();
        // CAN_CLAIM shows the claim button and NOT_COMPLETED shows the go-now button. Any other
        // status hides the action panel and shows the finished panel.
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
        else{
            this.panelAction.SetActive(false);
            this.panelFinish.SetActive(true);
        }
    }

    /// <summary>
    /// The reward is applied through GameData.AddHalfOverTime rather than as coins, so no gold
    /// tween runs here. Touch interception is released only in the sprite animation's completion
    /// callback, while the next panel is chosen at once.
    /// </summary>
    public void onClaimClicked()
    {
        base.onClaimClicked();
        TaskDataDailyHint.claim();
        GameData.AddHalfOverTime(3600);
        doOneSpriteAnim(oneSprite.GetSprite(GetRewardBigIco(serverData.Reward)), () =>
        {
            disableInterceptTouch();
        });

        int status = TaskDataDailyHint.getStatus();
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
    /// Handler with the HUIEvent signature; it ignores the event data and rebuilds the whole row
    /// from the current task data.
    /// </summary>
    private void updateTime(HUIEvent huiEvent)
    {
        init();
    }

    public void onGoNowClicked()
    {
        Hawk.Singleton<Hawk.ContextManager>.Instance.Pop(Hawk.UIType.MissionView);
    }
}
