/*
 * Data model of the server configuration, readable from protobuf (the cached pb_data file) and
 * from JSON (the data field of ServerConfigResponse), with matching member numbers and names.
 * ServerData groups the settings for economy, player levels, game unlocks, experience, ads,
 * rewards, pushes, shop and missions. Several lookups pass a fallback of 0 or an empty string, or
 * return 0 or -1, for entries that are missing.
 */
using Newtonsoft.Json;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 云端配置接口 settings_v3 的返回
/// </summary>
[Serializable]
public class ServerConfigResponse
{
    [JsonProperty("code")]
    public int code;
    [JsonProperty("data")]
    public ServerData data;
}

/// <summary>
/// 云端配置: 经济、等级、解锁、广告、奖励、推送、商店与任务的参数
/// </summary>
[ProtoContract]
[Serializable]
public class ServerData
{
    /// <summary>
    /// Member numbers 1 to 13 fix the protobuf layout; renumbering or reusing one misreads cached
    /// data written with the old numbers.
    /// </summary>
    [ProtoMember(1)] [JsonProperty("version")] public int version;
    [ProtoMember(2)] [JsonProperty("global")] public GlobalSetting global;
    [ProtoMember(3)] [JsonProperty("userLevel")] public UserLevelSetting userLevel;
    /// <summary>
    /// The JSON key here is gameUnclock. Renaming the C# field changes nothing, but the key string
    /// must match the payload's spelling.
    /// </summary>
    [ProtoMember(4)] [JsonProperty("gameUnclock")] public GameUnlockSetting gameUnclock;
    [ProtoMember(5)] [JsonProperty("gameExperience")] public GameExperienceSetting gameExperience;
    [ProtoMember(6)] [JsonProperty("adsettings")] public AdSetting adsettings;
    [ProtoMember(7)] [JsonProperty("newPlayerReward")] public NewPlayerRewardSetting newPlayerReward;
    [ProtoMember(8)] [JsonProperty("timedReward")] public TimedRewardSetting timedReward;
    [ProtoMember(9)] [JsonProperty("pushActiveUser")] public PushSetting pushActiveUser;
    [ProtoMember(10)] [JsonProperty("pushDailyReward")] public PushSetting pushDailyReward;
    [ProtoMember(11)] [JsonProperty("shopSettings")] public shopSettings shopSettings;
    [ProtoMember(12)] [JsonProperty("mission")] public MissionSetting mission;
    /// <summary>各本地推送条件的时间与文案, 按推送名</summary>
    [ProtoMember(13)] [JsonProperty("notifications")] public Dictionary<string, PushSetting> notifications = new Dictionary<string, PushSetting>();
}

[ProtoContract]
[Serializable]
public class GlobalSetting
{
    [ProtoMember(1)] [JsonProperty("initialCoin")] public int initialCoin;
    [ProtoMember(2)] [JsonProperty("hintCost")] public int hintCost;
    /// <summary>多少秒不操作后提示按钮晃动</summary>
    [ProtoMember(3)] [JsonProperty("hintGuideTime")] public int hintGuideTime;
    /// <summary>临时解锁的游戏可玩的关卡数</summary>
    [ProtoMember(4)] [JsonProperty("temporaryUnlockLevel")] public int temporaryUnlockLevel;
    /// <summary>临时解锁的游戏/章节从第几关起需要正式解锁</summary>
    [ProtoMember(5)] [JsonProperty("trialSectionLevel")] public int trialSectionLevel;
}

/// <summary>
/// 玩家等级: levelExp[n] 为从 n-1 级升到 n 级所需经验, levelUpCoin[n] 为升到 n 级的金币奖励
/// </summary>
[ProtoContract]
[Serializable]
public class UserLevelSetting
{
    [ProtoMember(1)] [JsonProperty("levelExp")] public List<int> levelExp = new List<int>();
    [ProtoMember(2)] [JsonProperty("levelUpCoin")] public List<int> levelUpCoin = new List<int>();

    public int GetMaxlevel()
    {
        // With 11 entries the max level is 10, since index 0 stands for level 0; an empty list
        // gives -1.
        return levelExp.Count - 1;
    }

    public int GetLevelExp(int level)
    {
        // Clamps the level into the list: with 11 entries, level 15 reads levelExp[10] and -2
        // reads levelExp[0]. An empty list still reads index 0 and throws.
        return levelExp[Math.Max(0, Math.Min(level, levelExp.Count - 1))];
    }

    public int GetLevelUpCoin(int level)
    {
        // Levels outside the list, including negative ones, earn 0 coins.
        return level >= 0 && level < levelUpCoin.Count ? levelUpCoin[level] : 0;
    }
}

/// <summary>
/// 游戏解锁: 按玩家等级自动解锁, 或花金币解锁
/// </summary>
[ProtoContract]
[Serializable]
public class GameUnlockSetting
{
    [ProtoMember(1)] [JsonProperty("unlockLevel")] public Dictionary<string, int> unlockLevel = new Dictionary<string, int>();
    [ProtoMember(2)] [JsonProperty("unlockCoin")] public Dictionary<string, int> unlockCoin = new Dictionary<string, int>();

    public int GetUnlockGameLevel(string gameType)
    {
        // Games with no entry get the 0 passed to TryGet as the fallback.
        return unlockLevel.TryGet(gameType, 0);
    }

    public int GetUnlockGameCoin(string gameType)
    {
        return unlockCoin.TryGet(gameType, 0);
    }

    public IEnumerable<string> GetLessEqualLevelGames(int level)
    {
        // Copied with ToList, so later dictionary changes do not alter the result. For example,
        // {FLOW:1, KAMI:5} at level 3 gives [FLOW].
        return unlockLevel.Where(s => s.Value <= level).Select(s => s.Key).ToList();
    }
}

/// <summary>
/// 通关经验: 按章节难度
/// </summary>
[ProtoContract]
[Serializable]
public class GameExperienceSetting
{
    [ProtoMember(1)] [JsonProperty("exp")] public Dictionary<string, int> exp = new Dictionary<string, int>();

    public int GetExp(string difficulty)
    {
        // Keys are matched in upper case, so "easy" looks up "EASY"; a null or empty difficulty
        // yields 0 without any lookup.
        return string.IsNullOrEmpty(difficulty) ? 0 : exp.TryGet(difficulty.ToUpper(), 0);
    }
}

[ProtoContract]
[Serializable]
public class AdSetting
{
    /// <summary>每天可看的激励视频次数</summary>
    [ProtoMember(1)] [JsonProperty("videoTimes")] public int videoTimes;
    /// <summary>看完一次视频的金币奖励</summary>
    [ProtoMember(2)] [JsonProperty("videoReward")] public int videoReward;
    [ProtoMember(3)] [JsonProperty("innerAds")] public bool innerAds;

    public bool IsInnerAdsSwitchOn()
    {
        return innerAds;
    }
}

/// <summary>
/// 新手签到奖励, 每天一项, 如 "coin50"
/// </summary>
[ProtoContract]
[Serializable]
public class NewPlayerRewardSetting
{
    [ProtoMember(1)] [JsonProperty("rewards")] public List<string> rewards = new List<string>();

    public List<string> GetRewards()
    {
        return rewards;
    }

    /// <summary>
    /// 该金币数是否为最后一项金币奖励(显示大金币图标)
    /// </summary>
    public bool IsLastCoinIndex(int coin)
    {
        // Only the last entry starting with "coin" counts. For [coin50, halfOff1, coin100], only
        // 100 returns true, provided SplitReward reads that entry's value as 100. A list with no
        // coin entry returns false.
        string last = rewards.LastOrDefault(s => s.StartsWith("coin"));
        string type;
        int value;
        return last != null && last.SplitReward(out type, out value) && value == coin;
    }
}

[ProtoContract]
[Serializable]
public class TimeRewardItem
{
    /// <summary>
    /// The JSON key is reward, while the field is rewardStr; GetCoinIndex passes the value to
    /// SplitReward.
    /// </summary>
    [ProtoMember(1)] [JsonProperty("reward")] public string rewardStr;
    /// <summary>抽中的权重</summary>
    [ProtoMember(2)] [JsonProperty("weight")] public int weight;
}

/// <summary>
/// 定时奖励(老虎机): 间隔 time 分钟抽一次
/// </summary>
[ProtoContract]
[Serializable]
public class TimedRewardSetting
{
    [ProtoMember(1)] [JsonProperty("time")] public int time;
    [ProtoMember(2)] [JsonProperty("rewards")] public List<TimeRewardItem> rewards = new List<TimeRewardItem>();

    public List<TimeRewardItem> GetRewards()
    {
        return rewards;
    }

    /// <summary>
    /// 按权重抽取一项奖励
    /// </summary>
    public TimeRewardItem GetLuckReward(out int index)
    {
        // Negative weights count as 0. For example, weights 5, 3 and 2 give a total of 10, and a
        // roll of 6 leaves 1 after the first item and -2 after the second, picking index 1.
        int total = rewards.Sum(s => Math.Max(0, s.weight));
        // The int overload of Random.Range excludes the upper bound, so the roll lies in
        // 0..total-1 and an item with weight w is picked with chance w/total.
        int roll = UnityEngine.Random.Range(0, total);
        for (index = 0; index < rewards.Count; index++)
        {
            roll -= Math.Max(0, rewards[index].weight);
            if (roll < 0)
            {
                return rewards[index];
            }
        }
        // Reached only when no weight is positive: the roll is 0 and never drops below 0, so the
        // last item is returned. An empty list throws here.
        index = rewards.Count - 1;
        return rewards[index];
    }

    /// <summary>
    /// 该金币数在所有金币奖励中由小到大的序号, 不是金币奖励时为 -1
    /// </summary>
    public int GetCoinIndex(int coin)
    {
        List<int> coins = new List<int>();
        foreach (TimeRewardItem item in rewards)
        {
            string type;
            int value;
            // Entries where SplitReward fails, or whose type is not coin, are skipped.
            if (item.rewardStr.SplitReward(out type, out value) && type == "coin")
            {
                coins.Add(value);
            }
        }
        coins.Sort();
        // Sorted ascending: coins 100, 20 and 50 give [20, 50, 100], so 50 yields 1, a duplicate
        // value yields its first position, and 30 yields -1.
        return coins.IndexOf(coin);
    }
}

[ProtoContract]
[Serializable]
public class PushTime
{
    [ProtoMember(1)] [JsonProperty("hour")] public int Hour;
    [ProtoMember(2)] [JsonProperty("minute")] public int Minute;
    [ProtoMember(3)] [JsonProperty("second")] public int Second;
}

/// <summary>
/// 本地推送: 每天的推送时间和各语言的文案
/// </summary>
[ProtoContract]
[Serializable]
public class PushSetting
{
    [ProtoMember(1)] [JsonProperty("enable")] public bool IsEnable;
    [ProtoMember(2)] [JsonProperty("time")] public PushTime PushTime = new PushTime();
    [ProtoMember(3)] [JsonProperty("texts")] public Dictionary<string, string> texts = new Dictionary<string, string>();

    public string GetPushText(enLanguage language)
    {
        // The English fallback is computed before the lookup. A language with no text of its own,
        // such as system when texts has no "system" key, gets the en text, and an empty string if
        // that is also missing.
        return texts.TryGet(language.ToString(), texts.TryGet(enLanguage.en.ToString(), string.Empty));
    }
}

/// <summary>
/// 商店促销时间
/// </summary>
[ProtoContract]
[Serializable]
public class shopSettings
{
    [ProtoMember(1)] [JsonProperty("saleBegin")] public string saleBegin;
    [ProtoMember(2)] [JsonProperty("saleOver")] public string saleOver;
}

/// <summary>
/// 任务配置
/// </summary>
[ProtoContract]
[Serializable]
public class MissionSetting
{
    [ProtoMember(1)] [JsonProperty("dailyPuzzleCompleted")] public dailyPuzzleCompleted dailyPuzzleCompleted;
    [ProtoMember(2)] [JsonProperty("dailyHint")] public dailyHint dailyHint;
    [ProtoMember(3)] [JsonProperty("dailyVideo")] public dailyVideo dailyVideo;
    [ProtoMember(4)] [JsonProperty("dailyGameTime")] public dailyGameTime dailyGameTime;
    [ProtoMember(5)] [JsonProperty("puzzleCompleted")] public puzzleCompleted puzzleCompleted;
    [ProtoMember(6)] [JsonProperty("playerLevel")] public playerLevel playerLevel;
    [ProtoMember(7)] [JsonProperty("unlock")] public unlock unlock;
}

/// <summary>每日通关 Target 关, 奖励 Reward 金币</summary>
[ProtoContract]
[Serializable]
public class dailyPuzzleCompleted
{
    [ProtoMember(1)] [JsonProperty("target")] public int Target;
    [ProtoMember(2)] [JsonProperty("reward")] public int Reward;
}

/// <summary>每日使用 Target 次提示, 奖励如 "halfOff1"</summary>
[ProtoContract]
[Serializable]
public class dailyHint
{
    [ProtoMember(1)] [JsonProperty("target")] public int Target;
    [ProtoMember(2)] [JsonProperty("reward")] public string Reward;
}

/// <summary>每日看 Target 次视频, 奖励如 "halfOff1"</summary>
[ProtoContract]
[Serializable]
public class dailyVideo
{
    [ProtoMember(1)] [JsonProperty("target")] public int Target;
    [ProtoMember(2)] [JsonProperty("reward")] public string Reward;
}

/// <summary>每日游戏 Target 分钟, 奖励 Reward 金币</summary>
[ProtoContract]
[Serializable]
public class dailyGameTime
{
    [ProtoMember(1)] [JsonProperty("target")] public int Target;
    [ProtoMember(2)] [JsonProperty("reward")] public int Reward;
}

/// <summary>累计通关数 -> 金币奖励</summary>
[ProtoContract]
[Serializable]
public class puzzleCompleted
{
    /// <summary>
    /// Integer keys: each JSON object key must be a numeric string for Newtonsoft to read it into
    /// this dictionary.
    /// </summary>
    [ProtoMember(1)] [JsonProperty("levelRewards")] public Dictionary<int, int> levelRewards = new Dictionary<int, int>();
}

/// <summary>玩家等级 -> 金币奖励</summary>
[ProtoContract]
[Serializable]
public class playerLevel
{
    [ProtoMember(1)] [JsonProperty("levelRewards")] public Dictionary<int, int> levelRewards = new Dictionary<int, int>();
}

/// <summary>解锁游戏 -> 金币奖励</summary>
[ProtoContract]
[Serializable]
public class unlock
{
    /// <summary>
    /// TaskManager.getFirstRewardIndex walks these keys to number the unlock tasks after its six
    /// fixed tasks, so the dictionary's enumeration order sets their indices.
    /// </summary>
    [ProtoMember(1)] [JsonProperty("unlockGameCoin")] public Dictionary<string, int> unlockGameCoin = new Dictionary<string, int>();
}
