/*
 * Grants the reward string at the saved index of a list set by Initialize, outside a game scene
 * and only when the last claim was before today. Show records the current time as the claim before
 * adding the reward and toasting its description.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 新手签到奖励: 新玩家每天第一次回到首页时领取当天的奖励
/// </summary>
public class NewPlayerRewardLogic : BaseMonoSingleton<NewPlayerRewardLogic>, IDiaplayDialog
{
    private List<string> rewards = new List<string>();

    public void Initialize(List<string> rewards)
    {
        // A null list becomes empty, so NeedShow returns false instead of throwing.
        this.rewards = rewards ?? new List<string>();
    }

    public bool NeedShow()
    {
        return !HawkSceneManager.IsGame()
            && GameData.GetNewPlayerRewardsIndex() < rewards.Count
            && GameData.GetLastGetNewPlayerRewardsTime().Date < DateTime.Today;
    }

    public bool Show()
    {
        if (!NeedShow())
        {
            return false;
        }
        string reward = rewards[GameData.GetNewPlayerRewardsIndex()];
        GameData.SetLastGetNewPlayerRewardsTime(DateTime.Now);
        GameData.DoAddRewardByStr(reward, enCoinChangeType.chest, enXpChangeType.chest);
        Toast.showToast(reward.GetRewardDesc());
        return true;
    }
}
