/*
 * Outside a game scene, pushes an unlock dialog context for the game that UIQueueTempData has
 * waiting; Show returns whether it pushed one.
 */
using Hawk;

/// <summary>
/// 游戏中解锁的新游戏, 回到首页后弹出新游戏解锁框
/// </summary>
public class UnlockGameLogic : BaseMonoSingleton<UnlockGameLogic>, IDiaplayDialog
{
    public bool NeedShow()
    {
        return !HawkSceneManager.IsGame() && UIQueueTempData.HasWaitShowUnlockGame();
    }

    public bool Show()
    {
        if (!NeedShow())
        {
            return false;
        }
        Singleton<ContextManager>.Instance.Push(new UnLockNewGameContext(UIQueueTempData.GetWaitUnlockGame()));
        return true;
    }
}
