/*
 * Fills in the level-complete screen and handles its three buttons. OnEnter titles the screen with
 * the section name and a 1-based level number. It grants experience only for a newly completed
 * level. It takes one queued experience change to work out the coins gained, and keeps that coin
 * figure and a level-up flag for the buttons to use later. Next either plays the following level
 * or, after the last level, goes home; home clears every open context before loading the home
 * scene.
 */
using Hawk;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 关卡结算界面: 关卡名、获得的经验和金币, 下一关、回首页、分享
/// </summary>
public class LevelSettlementView : AnimateView
{
    [SerializeField]
    private Text txtLevel;
    [SerializeField]
    private Text txtExp;
    [SerializeField]
    private Text txtCoin;
    [SerializeField]
    private GameObject goLevelUp;

    private LevelSettlementContext settlement;
    private bool levelUp;

    public override void OnEnter(BaseContext context)
    {
        SetActive(true);
        base.OnEnter(context);
        settlement = (LevelSettlementContext)context;

        ResponseSection section = GameConfig.GetSection(settlement.GameType, settlement.SectionId);
        // LevelId is 0-based, so LevelId 0 in a section named "Forest" shows "Forest - 1".
        txtLevel.text = string.Format("{0} - {1}", section.Name, settlement.LevelId + 1);

        // 经验只在首次通关时获得; 升级奖励的金币记在经验变化里
        int exp = settlement.CompletedNewLevel ? MonoSingleton<ServerConfig>.GetInstance().ServerData.gameExperience.GetExp(section.difficulty) : 0;
        // Dequeue consumes the change, so each change feeds one settlement only. With an empty
        // queue, change stays null and the coins shown are "+0".
        PlayerExpValueChangee change = UIQueueTempData.PlayerExpQueue.Count > 0 ? UIQueueTempData.PlayerExpQueue.Dequeue() : null;
        // Example: the change recorded OldCoin 100 and the player now has 150, so the screen shows
        // "+50".
        int coin = change == null ? 0 : GameData.GetPlayerData().Coin - change.OldCoin;
        // The badge needs both a queued change and a positive coin difference; a change that
        // brought no coins leaves it hidden.
        levelUp = change != null && coin > 0;
        settlement.addedCoin = coin;

        txtExp.text = string.Format("+{0} xp", exp);
        txtCoin.text = string.Format("+{0}", coin);
        goLevelUp.SetActive(levelUp);
    }

    protected override void OnExitAnimateEnd(BaseContext context)
    {
        SetActive(false);
    }

    public void OnBtnNextClicked()
    {
        // 最后一关之后没有下一关: 回首页
        if (LevelManager.isEndLevelInGame())
        {
            OnBtnHomeClicked();
            return;
        }
        Singleton<ContextManager>.Instance.Pop(UIType.LevelSettleMentView);
        LevelManager.playNextLevel();
    }

    public void OnBtnHomeClicked()
    {
        Singleton<ContextManager>.Instance.PopAll();
        HawkSceneManager.DelayLoadToHome(0);
    }

    public void OnBtnShareClicked()
    {
        // Shares with the flag computed in OnEnter, so this relies on OnEnter having run for the
        // current settlement.
        ShareManager.ShareLevelSettleMent(levelUp);
    }
}
