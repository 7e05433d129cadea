/*
 * Counts levels cleared per calendar day and saves the whole object to HPrefs under a fixed key on
 * every update.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 玩家活跃数据: 每天通关的关卡数
/// </summary>
public class PlayerActiveData
{
    private const string KEY = "PUZZLEBOX_PLAYER_ACTIVEDATA";

    [JsonProperty("levelsHistory")]
    private Dictionary<string, int> levelsHistory = new Dictionary<string, int>();

    public PlayerActiveData()
    {
    }

    /// <summary>
    /// 记录今天又通关了一关
    /// </summary>
    public void UpdateLevelsHistory()
    {
        // Keys are the local date as yyyy-MM-dd, so each local day gets its own counter, and
        // nothing here removes old days.
        string today = DateTime.Today.ToString("yyyy-MM-dd");
        levelsHistory[today] = levelsHistory.TryGet(today, 0) + 1;
        HPrefs.SetValue<PlayerActiveData>(KEY, this);
    }
}
