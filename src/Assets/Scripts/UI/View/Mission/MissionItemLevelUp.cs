/*
 * Shows the player-level mission, whose targets are player levels. TaskDataLevelUp supplies the
 * current level target, progress and stars, and the coin reward for each level target is looked up
 * in the server's levelRewards by that level. Claiming pays the reward of the reached level and
 * advances to the next level target. The texts and star animation wait for the last flying coin,
 * while the bar jumps to the new target at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionItemLevelUp : MissionItemDailyBase
{
    private playerLevel serverData;

    private void Start()
    {
        serverData = MonoSingleton<ServerConfig>.GetInstance().ServerData.mission.playerLevel;
        init();
    }

    private void Update()
    {

    }

    public void init()
    {
        int star = TaskDataLevelUp.getCurrentStar();
        setStar(star);
        int playmerLevel = TaskDataLevelUp.getCurrentTarget();
        Utils.GetOrAddComponent<MultiText>(Des.transform).SetFormatText("str_playerlevelu",new string[]{playmerLevel.ToString()});
        int progress = TaskDataLevelUp.getProgress();
        // Indexed by the level target value, so levelRewards must cover every level the task can
        // return as a target.
        int reward = serverData.levelRewards[playmerLevel];
        iconReward.sprite = getCoinSprite(reward);
        iconReward.SetNativeSize();
        Utils.GetOrAddComponent<MultiText>(textReward.transform).SetFixedText("str_coins",string.Format("{0} {1}",reward,MultiUtils.GetString("str_coins")));
        // For example, progress 3 toward level 5 fills the bar to 0.6 and the label reads 3/5; the
        // 1f keeps this from rounding to 0.
        slider.fillAmount = progress * 1f / playmerLevel;
        this.progress.text = progress + "/" + playmerLevel;
        this.targetDes.text = "" + TaskDataLevelUp.getCurrentTarget();
        initStatusPanel();
    }

    private void initStatusPanel()
    {
        // The status picks the claim button, the go-now button, or the finished panel for any
        // other value.
        int status = TaskDataLevelUp.getStatus();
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
        // The old level and its reward are captured before claim changes the current target, so
        // the coins paid belong to the level just reached.
        int oldPlayerLevel = TaskDataLevelUp.getCurrentTarget();
        int oldReward = serverData.levelRewards[oldPlayerLevel];
        TaskDataLevelUp.claim();
        int playerLevel = TaskDataLevelUp.getCurrentTarget();
        int reward = serverData.levelRewards[playerLevel];
        int progress = TaskDataLevelUp.getProgress();
        slider.fillAmount = progress * 1f / playerLevel;
        this.progress.text = progress + "/" + playerLevel;
        int currentStar = TaskDataLevelUp.getCurrentStar();

        // Coins are credited first, which is why the tween below starts at Coin minus oldReward.
        GameData.GetPlayerData().AddCoinFromMission(oldReward,enCoinChangeType.mission, enCoinChangeMissionType.m_lvup);
        FlyPanelController.showFlyAnim(iconReward.transform.position, animSecondPos.transform.position, animEndpos.transform.position, oldReward, (FlyPanelController.CoinType coinType, float animTime) =>
        {
            if (coinType == FlyPanelController.CoinType.First)
            {
                goldText.DoIntValueTween(GameData.GetPlayerData().Coin - oldReward, GameData.GetPlayerData().Coin,animTime);
                goldInfoUI.showCoinReachAnim(animTime);
            }
            if (coinType == FlyPanelController.CoinType.Last)
            {
                // Updating the labels here keeps the claimed reward on screen until the last coin
                // reaches the counter.
                targetDes.text = "" + playerLevel;
                Utils.GetOrAddComponent<MultiText>(textReward.transform).SetFixedText("str_coins",string.Format("{0} {1}", reward, MultiUtils.GetString("str_coins")));
                Utils.GetOrAddComponent<MultiText>(Des.transform).SetFormatText("str_playerlevelu",new string[]{playerLevel.ToString()});
                showStarAnim(currentStar - 1);
                disableInterceptTouch();
            }
        });

        

        // The status after the claim decides whether the row offers another claim, the go-now
        // button, or the finish animation.
        int status = TaskDataLevelUp.getStatus();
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
