/*
 * Ranks the player into honor tiers by the total number of levels completed across all games. It
 * also estimates the share of players they have passed. The last honor and the last passed share
 * are stored in HPrefs so they can be compared with fresh values. getUserExceed computes its
 * estimate at once, stores it for getPassedPlayers, and then invokes the callback.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 荣誉(称号): 按所有游戏已完成的关卡数划分档位, 并估算超过的玩家比例
/// </summary>
public static class HonorManager
{
    private static readonly List<int> honorLevels = new List<int> { 1, 3, 5, 8, 12, 16, 20, 25, 30, 40, 50, 60 };
    private static int passedPlayers;

    /// <summary>
    /// 每个荣誉档位所需完成的关卡数
    /// </summary>
    public static List<int> getHonorLevels()
    {
        return honorLevels;
    }

    /// <summary>
    /// 当前荣誉档位(达到的最高档, 未达到第一档时为 0)
    /// </summary>
    public static int getCurrentHonor()
    {
        int completedLevels = GameData.GelAllCompletedLevels();
        int honor = 0;
        for (int i = 0; i < honorLevels.Count; i++)
        {
            if (completedLevels >= honorLevels[i])
            {
                // Keeps the highest index reached. Example: 10 completed levels meets 1, 3, 5 and
                // 8, so the honor is 3. Both 0 levels and 1 level give honor 0.
                honor = i;
            }
        }
        return honor;
    }

    public static int getLastHonor()
    {
        // Falls back to the current honor when nothing has been saved.
        return HPrefs.GetValue<int>("KEY_LAST_HONOR", getCurrentHonor());
    }

    public static void setLastHonor(int honor)
    {
        HPrefs.SetValue<int>("KEY_LAST_HONOR", honor);
    }

    /// <summary>
    /// 计算超过的玩家比例: 按荣誉档位在所有档位中的位置
    /// </summary>
    public static void getUserExceed(Action<bool> onFinished)
    {
        int completedLevels = GameData.GelAllCompletedLevels();
        // Example: with honor 3 of 12 tiers, 10 + 89*4/12 gives 10 + 29 = 39 under integer
        // division. The top tier gives 99, and zero completed levels gives 0.
        passedPlayers = completedLevels <= 0 ? 0 : Math.Min(99, 10 + 89 * (getCurrentHonor() + 1) / honorLevels.Count);
        if (onFinished != null)
        {
            onFinished(true);
        }
    }

    public static int getPassedPlayers()
    {
        return passedPlayers;
    }

    public static int getLastPassedPlayers()
    {
        return HPrefs.GetValue<int>("KEY_LAST_PASSED_PLAYERS", 0);
    }

    public static void setLastPassedPlayers(int value)
    {
        HPrefs.SetValue<int>("KEY_LAST_PASSED_PLAYERS", value);
    }
}
