/*
 * Decides whether the current dot-line level is a guide level for its play mode, and records that
 * level once it is passed. The mode comes from the current level's m field through ParseGameMode,
 * and a level's key combines the section index with the current level index. Until a mode's guide
 * is marked done, every level of that mode counts as a guide. SetForceGuideLevelDone then stores
 * the current key and marks the mode done, and after that only the level with the stored key is a
 * guide. HasCurrentLevel guards each check, so level data is read only for a valid dot-line level.
 */
using DotLine;
using Hawk;

/// <summary>
/// 点线游戏的关卡管理. 每种玩法(经典, 镜像, 拼图)有自己的引导关: 这种玩法还没有过关的引导时, 它的关卡都是引导关;
/// 第一次过关的那一关记为这种玩法的引导关, 之后只有它是引导关
/// </summary>
public class DotLineLevelManager : BaseLevelHelper<DotLineLevel>
{
    public DotLineLevelManager(GameType gameType) : base(gameType)
    {
    }

    public override string GetSceneName()
    {
        return "DotLineGame";
    }

    public override bool RefreshLevelData()
    {
        return BaseGameController.RefreshLevelData();
    }

    #region guideLevelLogic

    /// <summary>
    /// 当前关卡的玩法
    /// </summary>
    public static GameMode GetLevelMode()
    {
        DotLineLevel level = GetLevelData();
        return DotLine.GameUtils.ParseGameMode(level.m);
    }

    public static bool IsGuideLevel()
    {
        // This check comes first so that GetLevelData is reached only when the game type is
        // dot-line and the level index lies inside the current section.
        if (LevelManager.gameType != GameType.DOTLINE || !HasCurrentLevel())
        {
            return false;
        }
        int mode = (int)GetLevelMode();
        if (!GameData.IsDotLineGuideLevelDone(mode))
        {
            return true;
        }
        return GameData.GetDotLineGuideLevel(mode) == GetLevelKey();
    }

    /// <summary>
    /// 当前关卡是还没有完成的引导
    /// </summary>
    public static bool IsForceGuideLevel()
    {
        // This is true only while the mode's guide is not yet done. Once it is done, IsGuideLevel
        // can still be true for the recorded level, but this returns false.
        return IsGuideLevel() && !GameData.IsDotLineGuideLevelDone((int)GetLevelMode());
    }

    /// <summary>
    /// 引导过关: 记下这种玩法的引导关
    /// </summary>
    public static void SetForceGuideLevelDone()
    {
        if (IsForceGuideLevel())
        {
            int mode = (int)GetLevelMode();
            // This runs only on the first pass of a mode. Afterwards IsForceGuideLevel is false,
            // so the recorded key is never overwritten.
            GameData.SetDotLineGuideLevel(mode, GetLevelKey());
            GameData.SetDotLineGuideLevelDone(mode);
        }
    }

    /// <summary>
    /// 关卡在游戏中的位置: 章节序号和关卡序号合成一个整数
    /// </summary>
    private static int GetLevelKey()
    {
        return DotLine.GameUtils.CombinePointToInt(LevelManager.IndexOfSection(), LevelManager.currentLevel);
    }

    /// <summary>
    /// 当前章节属于点线游戏且有当前关卡时, 才能读关卡数据
    /// </summary>
    private static bool HasCurrentLevel()
    {
        ResponseSection section = LevelManager.getCurrentSection();
        // Valid indices are 0 to Count-1. A null section or a negative index means there is no
        // current level.
        return section != null && LevelManager.currentLevel >= 0 && LevelManager.currentLevel < section.Count;
    }

    #endregion
}
