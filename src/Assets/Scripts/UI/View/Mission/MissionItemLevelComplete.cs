/*
 * Shows the tiered level-completion mission. TaskDataLevelComplete supplies the current target,
 * progress and star count, and each target's coin reward is found in the server's levelRewards by
 * the target value. Claiming pays the reward of the target just reached and moves the task to its
 * next target. The bar updates at once, but targetDes, the reward text and the description keep
 * the old target until the last flying coin lands. Only then do they switch, and the star
 * animation plays.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionItemLevelComplete : MissionItemDailyBase
{
    private puzzleCompleted serverData;

    private void Start()
    {
        serverData = MonoSingleton<ServerConfig>.GetInstance().ServerData.mission.puzzleCompleted;
        init();
    }

    private void Update()
    {

    }

    public void init()
    {
        int star = TaskDataLevelComplete.getCurrentStar();
        setStar(star);
        int target = TaskDataLevelComplete.getCurrentTarget();
        Utils.GetOrAddComponent<MultiText>(Des.transform).SetFormatText("str_Complete{0}L", new string[] { target.ToString() });
        int progress = TaskDataLevelComplete.getProgress();
        // The reward is indexed by the target value itself, so levelRewards needs an entry for
        // every target the task can return.
        int reward = serverData.levelRewards[target];
        iconReward.sprite = getCoinSprite(reward);
        iconReward.SetNativeSize();
        Utils.GetOrAddComponent<MultiText>(textReward.transform).SetFixedText("str_coins", string.Format("{0} {1}", reward, MultiUtils.GetString("str_coins")));
        // With progress 7 and target 10, the bar fills to 0.7 and the label reads 7/10.
        slider.fillAmount = progress * 1f / target;
        this.progress.text = progress + "/" + target;
        this.targetDes.text = "" + TaskDataLevelComplete.getCurrentTarget();
        initStatusPanel();
    }

    private void initStatusPanel()
    {
        int status = TaskDataLevelComplete.getStatus();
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
        // The target and reward are read before claim, because claim moves the task to its next
        // target. For example, claiming target 10 pays levelRewards[10], while the new target and
        // its reward are prepared for the labels.
        int oldTarget = TaskDataLevelComplete.getCurrentTarget();
        int oldReward = serverData.levelRewards[oldTarget];
        TaskDataLevelComplete.claim();
        int target = TaskDataLevelComplete.getCurrentTarget();
        int reward = serverData.levelRewards[target];
        int progress = TaskDataLevelComplete.getProgress();
        // The bar and counter switch to the new target right away, so a progress of 0 against the
        // new target shows an empty bar during the coin flight.
        slider.fillAmount = progress * 1f / target;
        this.progress.text = progress + "/" + target;
        int currentStar = TaskDataLevelComplete.getCurrentStar();

        GameData.GetPlayerData().AddCoinFromMission(oldReward, enCoinChangeType.mission, enCoinChangeMissionType.m_levelsum);
        FlyPanelController.showFlyAnim(iconReward.transform.position, animSecondPos.transform.position, animEndpos.transform.position, oldReward, (FlyPanelController.CoinType coinType, float animTime) =>
        {
            if (coinType == FlyPanelController.CoinType.First)
            {
                // The coins were already credited above, so the count runs from the pre-reward
                // total up to Coin over the flight time.
                goldText.DoIntValueTween(GameData.GetPlayerData().Coin - oldReward, GameData.GetPlayerData().Coin, animTime);
                goldInfoUI.showCoinReachAnim(animTime);
            }
            if (coinType == FlyPanelController.CoinType.Last)
            {
                // The labels change only after the coins arrive, so the claimed reward stays
                // visible during the flight. showStarAnim receives the new star count minus one.
                targetDes.text = "" + target;
                Utils.GetOrAddComponent<MultiText>(textReward.transform).SetFixedText("str_coins", string.Format("{0} {1}", reward, MultiUtils.GetString("str_coins")));
                Utils.GetOrAddComponent<MultiText>(Des.transform).SetFormatText("str_Complete{0}L",new string[] {target.ToString()});
                showStarAnim(currentStar - 1);
                disableInterceptTouch();
            }
        });

        int status = TaskDataLevelComplete.getStatus();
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
        Hawk.Singleton<Hawk.ContextManager>.Instance.Pop(Hawk.UIType.MissionView);
    }
}
