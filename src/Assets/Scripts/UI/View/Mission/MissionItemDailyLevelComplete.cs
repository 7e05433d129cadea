/*
 * Shows the daily level-completion mission row, which pays coins. The target and coin amount come
 * from the server mission config, and progress comes from TaskDataDailyLevelComplete. init fills
 * the texts, icon and bar. onClaimClicked claims the task, credits the coins, flies coin icons to
 * the gold counter and then picks the next action from the status read after the claim.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionItemDailyLevelComplete : MissionItemDailyBase
{
    private dailyPuzzleCompleted serverData;

    private void Start()
    {
        serverData = MonoSingleton<ServerConfig>.GetInstance().ServerData.mission.dailyPuzzleCompleted;
        init();
    }

    private void Update()
    {

    }

    public void init()
    {
        Utils.GetOrAddComponent<MultiText>(Des.transform).SetFormatText("str_Complete{0}L", new string[] { serverData.Target.ToString() });
        targetDes.text = "" + serverData.Target;
        iconReward.sprite = getCoinSprite(serverData.Reward);
        iconReward.SetNativeSize();
        Utils.GetOrAddComponent<MultiText>(textReward.transform).SetFixedText("str_coins", string.Format("{0} {1}", serverData.Reward, MultiUtils.GetString("str_coins")));
        // The 1f forces float division; progress 2 of target 5 fills the bar to 0.4 and the label
        // reads 2/5.
        slider.fillAmount = TaskDataDailyLevelComplete.getProgress() * 1f / serverData.Target;
        progress.text = TaskDataDailyLevelComplete.getProgress() + "/" + serverData.Target;
        // CAN_CLAIM and the fallback branch only toggle the two buttons and leave panelAction and
        // panelFinish as they were. Only FINISHED swaps the panels. The status is fetched again
        // for each comparison.
        if (TaskDataDailyLevelComplete.getStatus() == enTaskStatus.CAN_CLAIM)
        {
            claim.gameObject.SetActive(true);
            goNow.gameObject.SetActive(false);
        }
        else if (TaskDataDailyLevelComplete.getStatus() == enTaskStatus.FINISHED)
        {
            panelAction.SetActive(false);
            panelFinish.SetActive(true);
        }
        else
        {
            claim.gameObject.SetActive(false);
            goNow.gameObject.SetActive(true);
        }
    }

    public void onClaimClicked()
    {
        base.onClaimClicked();
        TaskDataDailyLevelComplete.claim();
        // Progress is re-read after the claim so the bar and label show the task's post-claim
        // counts.
        slider.fillAmount = TaskDataDailyLevelComplete.getProgress() * 1f / serverData.Target;
        progress.text = TaskDataDailyLevelComplete.getProgress() + "/" + serverData.Target;

        // Coins are credited before the animation starts, so the tween below counts from Coin
        // minus the reward up to the already updated Coin. For example, with 500 coins after a 100
        // reward, the counter runs from 400 to 500.
        GameData.GetPlayerData().AddCoinFromMission(serverData.Reward, enCoinChangeType.mission, enCoinChangeMissionType.m_daily_levelpass);
        FlyPanelController.showFlyAnim(iconReward.transform.position, animSecondPos.transform.position, animEndpos.transform.position, serverData.Reward, (FlyPanelController.CoinType coinType, float animTime) =>
        {
            if (coinType == FlyPanelController.CoinType.First)
            {
                goldText.DoIntValueTween(GameData.GetPlayerData().Coin - serverData.Reward, GameData.GetPlayerData().Coin, animTime);
                goldInfoUI.showCoinReachAnim(animTime);
            }
            if (coinType == FlyPanelController.CoinType.Last)
            {
                disableInterceptTouch();
            }
        });
        int status = TaskDataDailyLevelComplete.getStatus();
        // If the task stays claimable or returns to not completed, touch interception is released
        // at once and again when the last coin lands. A finished task waits for the last coin
        // before releasing it.
        if (status == enTaskStatus.CAN_CLAIM)
        {
            disableInterceptTouch();
            showClaimAction();
        }
        else if (status == enTaskStatus.NOT_COMPLETED)
        {
            disableInterceptTouch();
            showGoToAction();
        }
        else
        {
            showFinishAnim();
        }
    }

    public void onGoNowClicked()
    {
        Hawk.Singleton<Hawk.ContextManager>.Instance.Pop(Hawk.UIType.MissionView);
    }
}
