/*
 * Holds the player's level, experience and coins, serialized to JSON; OnValueChanged listeners
 * hear of every change and UI events go out through HUIEventManager. AddExp turns experience into
 * levels using per-level costs from ServerConfig, stops at the cap set by SetMaxLevel, and reports
 * before and after values. AddCoin clamps coins at zero and can delay its UI event with a Timer.
 */
using System;
using Hawk;
using Newtonsoft.Json;

/// <summary>
/// 玩家数据: 等级、经验、金币; 变化时派发界面事件
/// </summary>
public class PlayerData
{
    [JsonProperty("level")]
    private int level;
    [JsonProperty("exp")]
    private int exp;
    [JsonProperty("coin")]
    private int coin;

    [JsonIgnore]
    private int maxLevel = int.MaxValue;

    /// <summary>
    /// 升级回调(原等级, 新等级)
    /// </summary>
    [JsonIgnore]
    public Action<int, int> OnLevelUp;

    public event Action<PlayerData> OnValueChanged;

    [JsonIgnore]
    public int Level { get { return level; } }
    [JsonIgnore]
    public int Exp { get { return exp; } }
    [JsonIgnore]
    public int Coin { get { return coin; } }

    public void SetDefaultValue(int level, int exp, int coin)
    {
        this.level = level;
        this.exp = exp;
        this.coin = coin;
        ValueChanged();
    }

    public void SetMaxLevel(int maxLevel)
    {
        this.maxLevel = maxLevel;
    }

    public void AddCoin(int value, enCoinChangeType changeType, bool needEvent = true, float delay = 0)
    {
        int before = coin;
        // Clamped at zero: with 30 coins, AddCoin(-50) leaves 0 and the event reports 30 -> 0, not
        // -20.
        coin = Math.Max(0, coin + value);
        int after = coin;
        ValueChanged();
        LogUtil.Log(string.Format("AddCoin {0} {1}: {2} -> {3}", value, changeType, before, after));
        if (needEvent)
        {
            stUIEventParams eventParams = new stUIEventParams { int_param1 = before, int_param2 = after, enCoinChangeType = changeType };
            if (delay > 0)
            {
                // eventParams is built before the delay, so the delayed event reports this call's
                // before and after values.
                Timer.Register(delay, () => Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.Data_PlayerCoin_Changed, eventParams));
            }
            else
            {
                Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.Data_PlayerCoin_Changed, eventParams);
            }
        }
    }

    public void AddCoinFromMission(int value, enCoinChangeType changeType, enCoinChangeMissionType missionType, bool needEvent = true, float delay = 0)
    {
        LogUtil.Log("AddCoinFromMission " + missionType);
        AddCoin(value, changeType, needEvent, delay);
    }

    /// <summary>
    /// 加经验, 满级前每满一级经验即升级
    /// </summary>
    public void AddExp(int value, enXpChangeType changeType)
    {
        int beforeExp = exp;
        int beforeLevel = level;
        int beforeCoin = coin;
        exp += value;
        ServerData serverData = MonoSingleton<ServerConfig>.GetInstance().ServerData;
        // Loops so that one large gain can cross several levels, each costing GetLevelExp(level +
        // 1) and keeping the remainder. Example: level 1, exp 0, gain 250, with costs of 100 for
        // level 2, 120 for level 3 and more than 30 for level 4, ends at level 3 with exp 30 after
        // OnLevelUp(1,2) and then OnLevelUp(2,3). At maxLevel exp keeps growing.
        while (level < maxLevel && exp >= serverData.userLevel.GetLevelExp(level + 1))
        {
            exp -= serverData.userLevel.GetLevelExp(level + 1);
            level++;
            if (OnLevelUp != null)
            {
                OnLevelUp(level - 1, level);
            }
        }
        // OnValueChanged fires once after all level-ups, not once per level.
        ValueChanged();
        LogUtil.Log(string.Format("AddExp {0} {1}: level {2} exp {3} -> level {4} exp {5}", value, changeType, beforeLevel, beforeExp, level, exp));

        HUIEventManager events = Singleton<HUIEventManager>.Instance;
        events.DispatchUIEvent(enUIEventID.Data_PlayerExp_ChangeLog, new stUIEventParams
        {
            long_param1 = beforeExp,
            long_param2 = exp,
            int_param1 = level,
            int_param2 = beforeCoin,
        });
        events.DispatchUIEvent(enUIEventID.Data_PlayerExp_Changed);
        // Sent only when at least one level was gained.
        if (level != beforeLevel)
        {
            events.DispatchUIEvent(enUIEventID.Data_PlayerLevel_Changed, new stUIEventParams { int_param1 = beforeLevel, int_param2 = level });
        }
    }

    private void ValueChanged()
    {
        if (OnValueChanged != null)
        {
            OnValueChanged(this);
        }
    }
}
