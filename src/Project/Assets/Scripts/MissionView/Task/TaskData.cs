/*
 * Stores task progress and claim state in HPrefs. DailyTaskRecord keeps a day stamp, a counter and
 * a claimed flag for each task name, and clears them on the first access of a new day.
 * TieredTaskRecord counts how many reward tiers have been claimed, where each tier is a threshold
 * key of a reward table. Each public task class takes its target or reward table from the server
 * config and exposes progress, status and claim through one of these records. The daily update
 * methods read the status before and after adding, so TASK_NEW_REWARD is dispatched only when a
 * task turns claimable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hawk;

/// <summary>
/// 每日任务的进度与领取记录, 按天保存, 跨天后重新计数
/// </summary>
internal static class DailyTaskRecord
{
    /// <summary>
    /// The local calendar date, so daily records roll over at local midnight.
    /// </summary>
    private static string Today { get { return DateTime.Today.ToString("yyyy-MM-dd"); } }

    private static void CheckDay(string name)
    {
        // Any mismatch, including no stored day at all, resets the counter and the claimed flag
        // before the record is used.
        if (HPrefs.GetValue<string>("TASK_DAY_" + name, string.Empty) != Today)
        {
            HPrefs.SetValue<string>("TASK_DAY_" + name, Today);
            HPrefs.SetValue<int>("TASK_PROGRESS_" + name, 0);
            HPrefs.SetValue<bool>("TASK_CLAIMED_" + name, false);
        }
    }

    public static int GetProgress(string name)
    {
        CheckDay(name);
        // The day check must run first, or progress from an earlier day would be returned.
        return HPrefs.GetValue<int>("TASK_PROGRESS_" + name);
    }

    public static void Add(string name, int value)
    {
        // Progress is read through GetProgress, so the first add of a new day starts from 0.
        HPrefs.SetValue<int>("TASK_PROGRESS_" + name, GetProgress(name) + value);
    }

    public static int GetStatus(string name, int target)
    {
        CheckDay(name);
        // A claimed task reports FINISHED even though its progress stays at or above the target.
        if (HPrefs.GetValue<bool>("TASK_CLAIMED_" + name))
        {
            return enTaskStatus.FINISHED;
        }
        // Example: with a target of 3, progress 2 is NOT_COMPLETED and progress 3 is CAN_CLAIM.
        return GetProgress(name) >= target ? enTaskStatus.CAN_CLAIM : enTaskStatus.NOT_COMPLETED;
    }

    public static void Claim(string name)
    {
        CheckDay(name);
        HPrefs.SetValue<bool>("TASK_CLAIMED_" + name, true);
    }

    public static void NotifyIfClaimable(int before, int after)
    {
        // Dispatches only on the change into CAN_CLAIM, so later updates past the target stay
        // silent.
        if (before != enTaskStatus.CAN_CLAIM && after == enTaskStatus.CAN_CLAIM)
        {
            Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.TASK_NEW_REWARD);
        }
    }
}

/// <summary>
/// 阶梯任务: 达到下一档目标后可领取, 领取后进入下一档
/// </summary>
internal static class TieredTaskRecord
{
    public static int GetClaimed(string name)
    {
        return HPrefs.GetValue<int>("TASK_TIER_" + name);
    }

    public static int GetTarget(string name, Dictionary<int, int> rewards)
    {
        // Thresholds are sorted ascending and indexed by tiers claimed. Example: keys {10, 50,
        // 100} with 1 claimed give 50; 3 or more claimed clamp to 100.
        List<int> targets = rewards.Keys.OrderBy(k => k).ToList();
        return targets[Math.Min(GetClaimed(name), targets.Count - 1)];
    }

    public static int GetStatus(string name, Dictionary<int, int> rewards, int progress)
    {
        // Once every tier is claimed the task is FINISHED, and no target is looked up.
        if (GetClaimed(name) >= rewards.Count)
        {
            return enTaskStatus.FINISHED;
        }
        return progress >= GetTarget(name, rewards) ? enTaskStatus.CAN_CLAIM : enTaskStatus.NOT_COMPLETED;
    }

    public static void Claim(string name)
    {
        HPrefs.SetValue<int>("TASK_TIER_" + name, GetClaimed(name) + 1);
    }
}

public static class TaskDataDailyLevelComplete
{
    private const string NAME = "dailyLevelComplete";
    private static int Target { get { return MonoSingleton<ServerConfig>.GetInstance().ServerData.mission.dailyPuzzleCompleted.Target; } }

    public static void update()
    {
        // The status is read before the add so NotifyIfClaimable can see the change.
        int before = getStatus();
        DailyTaskRecord.Add(NAME, 1);
        DailyTaskRecord.NotifyIfClaimable(before, getStatus());
    }

    public static int getProgress()
    {
        return DailyTaskRecord.GetProgress(NAME);
    }

    public static int getStatus()
    {
        return DailyTaskRecord.GetStatus(NAME, Target);
    }

    public static void claim()
    {
        DailyTaskRecord.Claim(NAME);
    }
}

public static class TaskDataDailyHint
{
    private const string NAME = "dailyHint";
    private static int Target { get { return MonoSingleton<ServerConfig>.GetInstance().ServerData.mission.dailyHint.Target; } }

    public static void update()
    {
        int before = getStatus();
        DailyTaskRecord.Add(NAME, 1);
        DailyTaskRecord.NotifyIfClaimable(before, getStatus());
    }

    public static int getProgress()
    {
        return DailyTaskRecord.GetProgress(NAME);
    }

    public static int getStatus()
    {
        return DailyTaskRecord.GetStatus(NAME, Target);
    }

    public static void claim()
    {
        DailyTaskRecord.Claim(NAME);
    }
}

public static class TaskDataDailyVideo
{
    private const string NAME = "dailyVideo";
    private static int Target { get { return MonoSingleton<ServerConfig>.GetInstance().ServerData.mission.dailyVideo.Target; } }

    public static void update()
    {
        int before = getStatus();
        DailyTaskRecord.Add(NAME, 1);
        // The video update event is sent on every call, before the claimable check.
        Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.TASK_GAME_VIDEO_UPDATE);
        DailyTaskRecord.NotifyIfClaimable(before, getStatus());
    }

    public static int getProgress()
    {
        return DailyTaskRecord.GetProgress(NAME);
    }

    public static int getStatus()
    {
        return DailyTaskRecord.GetStatus(NAME, Target);
    }

    public static void claim()
    {
        DailyTaskRecord.Claim(NAME);
    }
}

/// <summary>
/// 每日游戏时长(分钟)
/// </summary>
public static class TaskDataDailyGameTime
{
    private const string NAME = "dailyGameTime";
    private static int Target { get { return MonoSingleton<ServerConfig>.GetInstance().ServerData.mission.dailyGameTime.Target; } }

    /// <summary>
    /// 加一秒, 满一分钟时返回 true
    /// </summary>
    internal static bool addSecond()
    {
        // Progress is stored in seconds. Example: the add that reaches 120 returns true.
        DailyTaskRecord.Add(NAME, 1);
        return DailyTaskRecord.GetProgress(NAME) % 60 == 0;
    }

    public static int getProgress()
    {
        // Reports whole minutes, rounded down: 119 seconds reads as 1.
        return DailyTaskRecord.GetProgress(NAME) / 60;
    }

    public static int getStatus()
    {
        // The target is in minutes and is converted to seconds to match stored progress: 10
        // becomes 600.
        return DailyTaskRecord.GetStatus(NAME, Target * 60);
    }

    public static void claim()
    {
        DailyTaskRecord.Claim(NAME);
    }
}

/// <summary>
/// 累计通关数阶梯任务
/// </summary>
public static class TaskDataLevelComplete
{
    private const string NAME = "levelComplete";
    private static Dictionary<int, int> Rewards { get { return MonoSingleton<ServerConfig>.GetInstance().ServerData.mission.puzzleCompleted.levelRewards; } }

    public static void update()
    {
        // No before-snapshot is kept here, so the event is dispatched on every call made while a
        // tier is claimable.
        if (getStatus() == enTaskStatus.CAN_CLAIM)
        {
            Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.TASK_NEW_REWARD);
        }
    }

    public static int getProgress()
    {
        // Progress is the all-games completed-level total, shared with the honor ranks.
        return GameData.GelAllCompletedLevels();
    }

    public static int getCurrentTarget()
    {
        return TieredTaskRecord.GetTarget(NAME, Rewards);
    }

    public static int getCurrentStar()
    {
        // The star count is the number of tiers already claimed.
        return TieredTaskRecord.GetClaimed(NAME);
    }

    public static int getStatus()
    {
        return TieredTaskRecord.GetStatus(NAME, Rewards, getProgress());
    }

    public static void claim()
    {
        TieredTaskRecord.Claim(NAME);
    }
}

/// <summary>
/// 玩家等级阶梯任务
/// </summary>
public static class TaskDataLevelUp
{
    private const string NAME = "levelUp";
    private static Dictionary<int, int> Rewards { get { return MonoSingleton<ServerConfig>.GetInstance().ServerData.mission.playerLevel.levelRewards; } }

    public static int getProgress()
    {
        return GameData.GetPlayerData().Level;
    }

    public static int getCurrentTarget()
    {
        return TieredTaskRecord.GetTarget(NAME, Rewards);
    }

    public static int getCurrentStar()
    {
        return TieredTaskRecord.GetClaimed(NAME);
    }

    public static int getStatus()
    {
        return TieredTaskRecord.GetStatus(NAME, Rewards, getProgress());
    }

    public static void claim()
    {
        TieredTaskRecord.Claim(NAME);
    }
}

/// <summary>
/// 解锁游戏任务: 每个游戏解锁后可领取一次
/// </summary>
public static class TaskDataUnlock
{
    private static string Key(GameType gameType)
    {
        // The key includes the enum name, so each game type has its own claimed flag.
        return "TASK_UNLOCK_CLAIMED_" + gameType;
    }

    public static int getStatus(GameType gameType)
    {
        if (HPrefs.GetValue<bool>(Key(gameType)))
        {
            return enTaskStatus.FINISHED;
        }
        // A claimed flag takes precedence. Otherwise an unlocked game can be claimed, and a locked
        // one is not completed.
        return GameData.GetGameUnLockData().IsUnlock(gameType.ToString()) ? enTaskStatus.CAN_CLAIM : enTaskStatus.NOT_COMPLETED;
    }

    public static void claim(GameType gameType)
    {
        HPrefs.SetValue<bool>(Key(gameType), true);
    }
}
