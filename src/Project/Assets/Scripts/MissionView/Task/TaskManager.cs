/*
 * Tracks calendar-day changes and per-second play time, and finds the first claimable task for the
 * mission screen. startDailyTimer and starGameTimeCounter each cancel their own earlier Timer
 * before registering a new one, so calling either again does not leave an older one registered
 * beside it. Both callbacks report through HUIEventManager: TASK_NEW_REWARD when the day changes
 * or the daily play-time task turns claimable, and TASK_GAME_TIME_UPDATE when
 * TaskDataDailyGameTime.addSecond returns true. getFirstRewardIndex checks six fixed tasks and
 * then one unlock task per game in the server mission config, and hasNewReward only tests its
 * result for being non-negative.
 */
using System;
using Hawk;

/// <summary>
/// 任务状态
/// </summary>
public static class enTaskStatus
{
    public const int NOT_COMPLETED = 0;
    public const int CAN_CLAIM = 1;
    public const int FINISHED = 2;
}

/// <summary>
/// 任务管理: 跨天检测、游戏时长统计、可领取奖励查询
/// </summary>
public class TaskManager : MonoSingleton<TaskManager>
{
    private Timer dailyTimer;
    private Timer gameTimeTimer;
    private DateTime today;

    /// <summary>
    /// 每秒检测是否跨天, 跨天后每日任务重新开始
    /// </summary>
    public void startDailyTimer()
    {
        today = DateTime.Today;
        if (dailyTimer != null)
        {
            dailyTimer.Cancel();
        }
        dailyTimer = Timer.Register(1f, () =>
        {
            if (DateTime.Today != today)
            {
                // Updated before dispatching, so the event fires once per day change and not again
                // on later ticks of the same day.
                today = DateTime.Today;
                Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.TASK_NEW_REWARD);
            }
        }, null, true, true);
    }

    /// <summary>
    /// 每秒累计在线时长与游戏时长
    /// </summary>
    public void starGameTimeCounter()
    {
        if (gameTimeTimer != null)
        {
            gameTimeTimer.Cancel();
        }
        gameTimeTimer = Timer.Register(1f, CountSecond, null, true, true);
    }

    private void CountSecond()
    {
        // Resets the online-time counter when the stored moment belongs to another day, as on the
        // first tick after midnight.
        if (GameData.TodayOnlineMoment.Date != DateTime.Today)
        {
            GameData.TodayOnlineMoment = DateTime.Now;
            GameData.TodayOnlineTime = 0;
        }
        GameData.TodayOnlineTime++;
        // Online time counts in every scene, but the play-time counters and the daily play-time
        // task only advance while a game scene is open.
        if (!HawkSceneManager.IsGame())
        {
            return;
        }
        GameData.GamePlayTime++;
        GameData.SingleGamePlayTime++;
        // The status is read before the second is added, so TASK_NEW_REWARD fires only on the tick
        // where the task first becomes claimable.
        int before = TaskDataDailyGameTime.getStatus();
        if (TaskDataDailyGameTime.addSecond())
        {
            Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.TASK_GAME_TIME_UPDATE);
            if (before != enTaskStatus.CAN_CLAIM && TaskDataDailyGameTime.getStatus() == enTaskStatus.CAN_CLAIM)
            {
                Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.TASK_NEW_REWARD);
            }
        }
    }

    /// <summary>
    /// 任务界面中第一个可领取的任务的序号, 没有时为 -1
    /// (顺序: 每日视频、每日提示、每日通关、每日时长、累计通关、玩家等级、各游戏解锁)
    /// </summary>
    public int getFirstRewardIndex()
    {
        // When the mission-reward ad position is disabled, the video task counts as FINISHED, so
        // it can never be the first claimable entry.
        int[] statuses =
        {
            AdsManager.IsEnabledAd(AdPosition.MissonReward) ? TaskDataDailyVideo.getStatus() : enTaskStatus.FINISHED,
            TaskDataDailyHint.getStatus(),
            TaskDataDailyLevelComplete.getStatus(),
            TaskDataDailyGameTime.getStatus(),
            TaskDataLevelComplete.getStatus(),
            TaskDataLevelUp.getStatus(),
        };
        int index = Array.IndexOf(statuses, enTaskStatus.CAN_CLAIM);
        if (index >= 0)
        {
            return index;
        }
        // Unlock tasks are numbered after the six fixed ones, in the dictionary's enumeration
        // order. For example, if only the third game can be claimed, the result is 6 + 2 = 8.
        int i = statuses.Length;
        foreach (string game in MonoSingleton<ServerConfig>.GetInstance().ServerData.mission.unlock.unlockGameCoin.Keys)
        {
            if (TaskDataUnlock.getStatus(game.ToGameType()) == enTaskStatus.CAN_CLAIM)
            {
                return i;
            }
            i++;
        }
        return -1;
    }

    public bool hasNewReward()
    {
        return getFirstRewardIndex() >= 0;
    }
}
