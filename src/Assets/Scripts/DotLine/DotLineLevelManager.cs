using DotLine;
using Hawk;

/// <summary>
/// 点线游戏的关卡管理. 每种玩法(经典, 镜像, 拼图)第一次打开的关卡记为该玩法的引导关,
/// 引导关过关前是必须完成的引导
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
        if (LevelManager.gameType != GameType.DOTLINE || !HasCurrentLevel())
        {
            return false;
        }
        int mode = (int)GetLevelMode();
        int levelKey = GetLevelKey();
        int guideLevel = GameData.GetDotLineGuideLevel(mode);
        if (guideLevel < 0)
        {
            //这种玩法第一次打开的关卡
            GameData.SetDotLineGuideLevel(mode, levelKey);
            return true;
        }
        return guideLevel == levelKey;
    }

    public static bool IsForceGuideLevel()
    {
        if (IsGuideLevel())
        {
            return !GameData.IsDotLineGuideLevelDone((int)GetLevelMode());
        }
        return false;
    }

    public static void SetForceGuideLevelDone()
    {
        if (IsGuideLevel())
        {
            GameData.SetDotLineGuideLevelDone((int)GetLevelMode());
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
        return section != null && LevelManager.currentLevel >= 0 && LevelManager.currentLevel < section.Count;
    }

    #endregion
}
