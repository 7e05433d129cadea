/*
 * Level manager base for games whose section files hold a JSON level list. playGame first asks the
 * open game scene to reload the level through RefreshLevelData, and loads the scene asynchronously
 * only when that returns false.
 */
using Hawk;
using UnityEngine;

/// <summary>
/// 章节文件为 JSON 关卡列表 ({"list":[...]}) 的游戏的关卡管理:
/// 游戏场景已打开时刷新关卡, 否则加载游戏场景
/// </summary>
public abstract class BaseLevelHelper<T> : ILevelManager
{
    protected GameType gameType;

    public BaseLevelHelper(GameType gameType)
    {
        this.gameType = gameType;
    }

    public abstract string GetSceneName();

    /// <summary>
    /// 游戏场景中的控制器重新加载当前关卡, 没有控制器时返回 false
    /// </summary>
    public abstract bool RefreshLevelData();

    public void playGame(int section, int level)
    {
        if (!RefreshLevelData())
        {
            HawkSceneManager.LoadSceneAsync(GetSceneName(), true, null);
        }
    }

    /// <summary>
    /// 当前章节的当前关卡
    /// </summary>
    public static T GetLevelData()
    {
        // Uses LevelManager's current game, section and level rather than this instance's
        // gameType, and parses the section text with JsonUtility.
        BaseLevelList<T> levels = GameConfig.GetSectionObject<BaseLevelList<T>>(LevelManager.gameType, LevelManager.currentSection,
            s => JsonUtility.FromJson<BaseLevelList<T>>(s));
        return levels.list[LevelManager.currentLevel];
    }
}
