/*
 * Decides and schedules daily local notifications. Each subclass supplies a fixed id and a
 * condition on game state. The base class looks up its push setting by pushName in the server
 * config, so SetPushName should be called before the setting is read. RegisterNotification
 * registers only when that setting is enabled and the condition holds. It works out the next push
 * time from the configured hour, minute and second, picks the text for the current language, and
 * schedules a notification that repeats every day under the subclass id.
 */
using System;
using Hawk;
using UnityEngine;

/// <summary>
/// 本地推送条件: 推送时间和文案来自云端配置 (ServerData.notifications[推送名]),
/// 满足条件时注册一条每天重复的推送
/// </summary>
public abstract class BaseNotificationCondition
{
    /// <summary>
    /// Key into ServerData.notifications that selects this condition's time, text and switch.
    /// </summary>
    private string pushName;

    public void SetPushName(string name)
    {
        pushName = name;
    }

    /// <summary>
    /// 推送ID, 每种条件固定
    /// </summary>
    public abstract int GetId();

    /// <summary>
    /// 子类的触发条件
    /// </summary>
    public abstract bool CheckCondition();

    private PushSetting GetSetting()
    {
        ServerData serverData = MonoSingleton<ServerConfig>.GetInstance().ServerData;
        // When server data or the notification table is missing, the setting is null. The switch
        // then reads as off, and the push time falls back to a default-constructed PushTime.
        if (serverData == null || serverData.notifications == null)
        {
            return null;
        }
        return serverData.notifications.TryGet(pushName);
    }

    public bool IsSwitchOn()
    {
        PushSetting setting = GetSetting();
        return setting != null && setting.IsEnable;
    }

    /// <summary>
    /// 每天重复推送
    /// </summary>
    public virtual bool IsRepeat()
    {
        return true;
    }

    /// <summary>
    /// 今天的推送时刻
    /// </summary>
    public DateTime GetPushTime()
    {
        PushSetting setting = GetSetting();
        PushTime time = setting == null ? new PushTime() : setting.PushTime;
        // Example: a configured time of 20:30:00 gives today at 20:30.
        return DateTime.Today.AddHours(time.Hour).AddMinutes(time.Minute).AddSeconds(time.Second);
    }

    /// <summary>
    /// 下一次推送的时刻 (今天已过则为明天)
    /// </summary>
    public DateTime GetRealPushTime()
    {
        DateTime time = GetPushTime();
        // Example: with a configured 09:00 and the time now 10:15, this returns tomorrow at 09:00.
        // The comparison is strict, so at exactly 09:00 it also moves to tomorrow.
        return time > DateTime.Now ? time : time.AddDays(1);
    }

    /// <summary>
    /// 开关打开且满足条件时注册推送; repeat 为 true 时注册到第二天同一时刻
    /// </summary>
    public bool RegisterNotification(bool repeat)
    {
        if (!IsSwitchOn() || !CheckCondition())
        {
            return false;
        }
        // With repeat set, one more day is added. So at 08:00 with a 09:00 setting, the first push
        // is tomorrow at 09:00 rather than today.
        DateTime time = repeat ? GetRealPushTime().AddDays(1) : GetRealPushTime();
        // GetSetting is not null here because IsSwitchOn has just passed.
        string text = GetSetting().GetPushText(LanguagesManager.Instance.GetLanguageType());
        // The id serves as both the notification id and its string tag, with a one-day repeat
        // interval.
        HLocalNotification.SendRepeatingNotification(GetId(), time, TimeSpan.FromDays(1), Application.productName, text, Color.black, "en", GetId().ToString());
        return true;
    }
}

/// <summary>
/// 离升级只差一关的经验
/// </summary>
public class LevelUpNotification : BaseNotificationCondition
{
    public override int GetId()
    {
        return 101;
    }

    public override bool CheckCondition()
    {
        PlayerData player = GameData.GetPlayerData();
        ServerData serverData = MonoSingleton<ServerConfig>.GetInstance().ServerData;
        // Example: the next level needs 500 exp and the player has 450, so need is 50.
        int need = serverData.userLevel.GetLevelExp(player.Level + 1) - player.Exp;
        int leastExp = int.MaxValue;
        // leastExp is the smallest exp any difficulty awards. If the table is empty it stays at
        // int.MaxValue and the exp test always passes.
        foreach (int exp in serverData.gameExperience.exp.Values)
        {
            leastExp = Math.Min(leastExp, exp);
        }
        // A player at the maximum level never qualifies. Otherwise, one level clear of the
        // cheapest difficulty must be enough: need 50 against a smallest award of 60 passes.
        return player.Level < serverData.userLevel.GetMaxlevel() && need <= leastExp;
    }
}

/// <summary>
/// 上次玩的章节只差几关就通过
/// </summary>
public class SectionWillPassNotification : BaseNotificationCondition
{
    public override int GetId()
    {
        return 102;
    }

    public override bool CheckCondition()
    {
        GameType game = GameData.GetLastPlayGame();
        int sectionId = GameData.GetLastPlaySection(game);
        // An unknown game or a negative section skips the lookup and yields no notification.
        ResponseSection section = game == GameType.UNKNOW || sectionId < 0 ? null : GameConfig.GetSection(game, sectionId);
        if (section == null)
        {
            return false;
        }
        int left = section.Count - GameData.GetCompletedSectionCount(game, sectionId);
        // Example: a section of 20 levels with 18 completed leaves 2, which qualifies. A finished
        // section (0 left) does not.
        return left > 0 && left <= 3;
    }
}

/// <summary>
/// 金币不够一次提示
/// </summary>
public class NoCoinsNotification : BaseNotificationCondition
{
    public override int GetId()
    {
        return 103;
    }

    public override bool CheckCondition()
    {
        // Fires when the player's coins are below the price of one hint.
        return GameData.GetPlayerData().Coin < GameData.GetHintCoin();
    }
}

/// <summary>
/// 上次进入的关卡没有通过 (通关后记下的是还没进入的下一关)
/// </summary>
public class GiveUpGameNotification : BaseNotificationCondition
{
    public override int GetId()
    {
        return 104;
    }

    public override bool CheckCondition()
    {
        GameType game = GameData.GetLastPlayGame();
        int sectionId = GameData.GetLastPlaySection(game);
        int level = GameData.GetLastPlayLevel(game);
        // Example: 5 levels of the section completed and last level 5 means that level is not yet
        // passed. It must also have been entered before, so IsFirstEnterLevel has to return false
        // for it.
        return game != GameType.UNKNOW && sectionId >= 0 && level >= GameData.GetCompletedSectionCount(game, sectionId)
            && !GameData.GetGameEnterLevelData().IsFirstEnterLevel(game, sectionId, level);
    }
}

/// <summary>
/// 有可领取的任务奖励
/// </summary>
public class MissionHasCollectNotification : BaseNotificationCondition
{
    public override int GetId()
    {
        return 105;
    }

    public override bool CheckCondition()
    {
        return MonoSingleton<TaskManager>.GetInstance().hasNewReward();
    }
}

/// <summary>
/// 今天还没有通关
/// </summary>
public class NotActiveTodayCondition : BaseNotificationCondition
{
    public override int GetId()
    {
        return 106;
    }

    public override bool CheckCondition()
    {
        // The daily completion counter resets by date, so this is true until the first level is
        // passed each day.
        return TaskDataDailyLevelComplete.getProgress() == 0;
    }
}
