/*
 * Keeps a list of unlocked names, with no repeats added. With a non-empty key, ReadUnlockData
 * loads the list from HPrefs and each change is written back; without a key, only the serialized
 * field holds it. Unlocks save, log and then raise OnUnLockGames; removals save but raise nothing.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 已解锁的游戏(或章节)列表; 有存储键时单独保存在 HPrefs 中, 否则随 GameData 保存
/// </summary>
public class GameUnlockData
{
    [JsonProperty("games")]
    private List<string> unlocks = new List<string>();

    [JsonIgnore]
    private readonly string key;
    [JsonIgnore]
    private readonly bool isGame;

    public event Action<enUnlockGameType, string> OnUnLockGames;

    public GameUnlockData(string key, bool isGame)
    {
        this.key = key;
        this.isGame = isGame;
    }

    public void ReadUnlockData()
    {
        if (!string.IsNullOrEmpty(key))
        {
            // A null result is replaced with an empty list, so later Contains and Add calls work.
            unlocks = HPrefs.GetValue<List<string>>(key) ?? new List<string>();
        }
    }

    private void Save()
    {
        if (!string.IsNullOrEmpty(key))
        {
            HPrefs.SetValue<List<string>>(key, unlocks);
        }
    }

    public bool IsUnlock(string name)
    {
        return unlocks.Contains(name);
    }

    public void DoUnlockGame(string name, enUnlockGameType unlockType, bool notify = true)
    {
        // An already-unlocked name returns early, so no save, log or event repeats.
        if (unlocks.Contains(name))
        {
            return;
        }
        unlocks.Add(name);
        Save();
        LogUtil.Log(string.Format("unlock {0} {1} by {2}", isGame ? "game" : "section", name, unlockType));
        // The event fires after Save, so handlers see the name already stored.
        if (notify && OnUnLockGames != null)
        {
            OnUnLockGames(unlockType, name);
        }
    }

    public void DoUnlockGames(IEnumerable<string> names, enUnlockGameType unlockType)
    {
        foreach (string name in names)
        {
            // Each name raises its own event; a name repeated in names unlocks once.
            DoUnlockGame(name, unlockType);
        }
    }

    public bool RemoveUnlockGame(string name)
    {
        bool removed = unlocks.Remove(name);
        if (removed)
        {
            Save();
        }
        return removed;
    }
}
