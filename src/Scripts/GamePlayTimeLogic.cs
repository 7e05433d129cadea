/*
 * Rate-us prompt. It shows once SingleGamePlayTime, which TaskManager.CountSecond raises while a
 * game scene is open, reaches RATEUS_INTERVAL_TIME and the player has not rated yet. DoRateUs sets
 * IsRateus, so NeedShow stays false afterward.
 */
using Hawk;
using UnityEngine;

/// <summary>
/// 评分引导: 单次游戏时长足够且还没评分时弹出评分框
/// </summary>
public class GamePlayTimeLogic : BaseMonoSingleton<GamePlayTimeLogic>, IDiaplayDialog
{
    public bool NeedShow()
    {
        return !GameData.IsRateus && GameData.SingleGamePlayTime >= LocalGlobalSetting.RATEUS_INTERVAL_TIME;
    }

    public bool Show()
    {
        if (!NeedShow())
        {
            return false;
        }
        Singleton<ContextManager>.Instance.Push(new RateusContext());
        return true;
    }

    public void ResetSingleGamePlayTime()
    {
        GameData.SingleGamePlayTime = 0;
    }

    public void DoRateUs()
    {
        GameData.IsRateus = true;
        Application.OpenURL(LocalGlobalSetting.RATEUS_URL);
    }
}
