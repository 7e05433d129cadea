/*
 * Remembers the highest level id entered, per game type and per section, persisted in HPrefs as a
 * JSON string under one key. The constructor loads the dictionary or creates and saves an empty
 * one. AddEnterLevel raises the stored maximum and saves on each change; IsFirstEnterLevel and
 * HasEnterGame query it; SwapEnterLevelLog exchanges two types' records.
 */
using System.Collections.Generic;
using UnityEngine;
public class GameEnterLevelRecordData
{
    const string PREFS_KEY = "GameEnterLevelData";
    private Dictionary<GameType, List<EnterLevelRecord>> enterLevels;
    public GameEnterLevelRecordData()
    {
        enterLevels = HPrefs.GetValue<Dictionary<GameType,List<EnterLevelRecord>>>(PREFS_KEY);
        if (enterLevels==null)
        {
            enterLevels=new Dictionary<GameType, List<EnterLevelRecord>>();
            Save();
        }
    }

    void Save()
    {
        HPrefs.SetValue<string>(PREFS_KEY, JsonHelper.SerializeObject(enterLevels));
    }

  
    /// <summary>
    /// Returns true when a new section record is created or the stored level rises: with 3 stored,
    /// levelId 5 stores 5, while levelId 3 or lower returns false and writes nothing.
    /// </summary>
    public bool AddEnterLevel(GameType gameType, int sectionId, int levelId)
    {
        if (enterLevels==null)
        {
            enterLevels=new Dictionary<GameType, List<EnterLevelRecord>>();
        }
        List<EnterLevelRecord> records = enterLevels.TryGetInstance(gameType);
        if (records == null)
        {
            records = new List<EnterLevelRecord>();
            enterLevels.TryAdd(gameType,records);
        }
        EnterLevelRecord record = records.Find(s => s.sectionId == sectionId);
        if (record == null)
        {
            records.Add(new EnterLevelRecord()
            {
                sectionId = sectionId,
                levelCount = levelId
            });
            Save();
            return true;
        }
        else
        {
            if (record.levelCount < levelId)
            {
                record.levelCount = levelId;
                Save();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when the section has a record whose stored level is not above levelId: with 5 stored, 5
    /// or 6 gives true and 4 gives false.
    /// </summary>
    public bool IsFirstEnterLevel(GameType gameType, int sectionId, int levelId)
    {
        List<EnterLevelRecord> records = enterLevels.TryGetInstance(gameType);
       return records.Find(s => s.sectionId == sectionId&&!(s.levelCount > levelId)) != null;
    }

    /// <summary>
    /// Missing lists are replaced by empty ones, so after a swap both types have an entry. If
    /// neither had one, only a save happens.
    /// </summary>
    public void SwapEnterLevelLog(GameType g1,GameType g2)
    {
        var enterLevel1 = enterLevels.TryGet(g1);
        var enterLevel2 = enterLevels.TryGet(g2);
        if (enterLevel1!=null)
        {
            if (enterLevel2==null)
            {
                enterLevel2=new List<EnterLevelRecord>();
            }
            enterLevels[g1] = enterLevel2;
        }
        if (enterLevel2!=null)
        {
            if (enterLevel1==null)
            {
                enterLevel1=new List<EnterLevelRecord>();
            }
            enterLevels[g2] = enterLevel1;
            enterLevels[g1] = enterLevel2;
        }
        Save();
    }

    /// <summary>
    /// True for any stored list, even an empty one, so a type given an empty list by
    /// SwapEnterLevelLog counts as entered.
    /// </summary>
    public bool HasEnterGame(GameType gameType)
    {
        var enterLevel1 = enterLevels.TryGet(gameType,null);
        return !(null == enterLevel1);
    }

    public class EnterLevelRecord
    {
        public int sectionId;
        public int levelCount;
    }
}
