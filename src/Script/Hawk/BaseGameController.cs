/*
 * Base class for game scene controllers. The live controller is kept in a static field and wired
 * to the hint, reset, skip-guide and undo UI events on Awake, then unwired on OnDestroy. Static
 * RefreshLevelData uses that field to reach the controller from outside the scene.
 */
using UnityEngine;

/// <summary>
/// 游戏场景控制器基类: 监听游戏界面的提示/重置/跳过引导/撤销按钮, 并可从外部刷新当前关卡
/// </summary>
public abstract class BaseGameController : MonoBehaviour
{
    private static BaseGameController instance;

    protected virtual void Awake()
    {
        instance = this;
        HUIEventHelper.AddHintListener(LevelHint);
        HUIEventHelper.AddResetListener(ResetLevel);
        HUIEventHelper.AddSkipGuideListener(SkipGuide);
        HUIEventHelper.AddUndoListener(Undo);
    }

    protected virtual void OnDestroy()
    {
        HUIEventHelper.RemoveHintListener(LevelHint);
        HUIEventHelper.RemoveResetListener(ResetLevel);
        HUIEventHelper.RemoveSkipGuideListener(SkipGuide);
        HUIEventHelper.RemoveUndoListener(Undo);
        // Clears the static field only if no newer controller has already replaced it in its own
        // Awake.
        if (instance == this)
        {
            instance = null;
        }
    }

    protected abstract void InitLevel();

    protected abstract void LevelHint(HUIEvent ev);

    protected abstract void ResetLevel(HUIEvent ev);

    protected abstract void SkipGuide(HUIEvent ev);

    protected abstract void Undo(HUIEvent ev);

    /// <summary>
    /// 游戏场景已打开时重新加载当前关卡
    /// </summary>
    public static bool RefreshLevelData()
    {
        if (instance != null)
        {
            instance.InitLevel();
            return true;
        }
        // False tells the caller that no controller exists, so it can load the game scene instead.
        return false;
    }
}
