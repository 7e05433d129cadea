/*
 * Context for the slot popup. It loads the timed-reward list from the server config when built and
 * holds two flags.
 */
using UnityEngine;
using UnityEngine.UI;
using Hawk;
using System.Collections.Generic;
using Spine.Unity;
using DG.Tweening;

public class SlotContext : BaseContext {
    public List<TimeRewardItem> rewards;
    public bool secondTime;
    public bool watchBtnClicked;

    public SlotContext() : base(UIType.SlotView) {
        rewards = MonoSingleton<ServerConfig>.GetInstance().ServerData.timedReward.GetRewards();
    }
}
