/*
 * Keeps, per game type, the list of section ids that are still locked, and saves it to preferences
 * under one key. updateLockState loads the saved list and adds an entry only for game types that
 * are missing from it. IsLock and UnlockSection then read and edit that list in memory, and every
 * change is written back through SetLockData. updateLockState must run before either of them,
 * because until then the list field is null.
 */
using Hawk;
using HawkHelper;
using System;
using System.Collections.Generic;

public class GameLockData : BaseMonoSingleton<GameLockData>
{
    /// <summary>
    /// Null until updateLockState runs; IsLock and UnlockSection iterate it directly.
    /// </summary>
    List<GameLock> _gameLockList;

    public void updateLockState()
    {
        bool isEnter = false;

        _gameLockList = GetLockData();

        List<ResponseGameInfo> gameInfos = GameConfig.GetGames();
        foreach (var gameInfo in gameInfos)
        {
            // Evaluated per game: once a game has been entered, its new entry gets no locked
            // sections.
            isEnter = GameData.Instance.mGameEnterLevelData.HasEnterGame(gameInfo.EGameType);

            GameLock gameLock = new GameLock();
            gameLock._gameType = gameInfo.GameType;

            // add section
            foreach (var section in gameInfo.Sections)
            {
                if (section.NeedUnlock && !isEnter && !gameLock.lockSections.Contains(section.Id))
                {
                    gameLock.lockSections.Add(section.Id);
                }
            }

            // add game
            if (_gameLockList.Find((s) => { return s._gameType.Equals(gameInfo.GameType); }) == null)
            {
                // Added only for game types missing from the saved list, so entries loaded
                // earlier, and any sections already unlocked in them, stay as they were.
                _gameLockList.Add(gameLock);
            }
        }

        // cache lock data
        SetLockData();
    }

    // 缓存
    public void SetLockData()
    {
        HPrefs.SetValue("KEY_GAME_LOCK_DATA", _gameLockList);
    }

    // 获取完整条件判断下的锁住的关卡
    public List<GameLock> GetLockData()
    {
        // Returns an empty list when nothing is saved, so callers never get null.
        var gameLockList = HPrefs.GetValue<List<GameLock>>("KEY_GAME_LOCK_DATA");
        if (gameLockList == null)
        {
            gameLockList = new List<GameLock>();
        }
        return gameLockList;
    }

    public bool IsLock(GameType gameType, int sectionId, bool unlockByLogic = false)
    {
        bool isLock = false;
        GameLock temp = null;
        foreach (var gameLock in _gameLockList)
        {
            if (gameLock.GameType == gameType)
            {
                // List.Find returns the matching id, or 0 when it is absent, so only a positive
                // sectionId found in the entry counts as locked.
                isLock |= gameLock.lockSections.Find((x) => { return x == sectionId; }) > 0;
                temp = gameLock;
                break;
            }
        }

        // 是否通过逻辑区解锁
        if (isLock && unlockByLogic)
        {
            // 根据逻辑是否解锁
            bool check = true;

            // Walks the sections of LevelManager.gameType in config order and stops at the first
            // one whose progress is below its count; only that section can be unlocked here.
            // Example: A is at 10/10 and B at 3/20; asking for B unlocks it and returns false,
            // while asking for C returns true.
            List<ResponseSection> sections = GameConfig.GetSections(LevelManager.gameType);
            foreach (var section in sections)
            {
                if (LevelManager.getProgress(section.Id) < section.Count)
                {
                    if (section.Id == sectionId)
                    {
                        check = false;
                        // 解锁
                        UnlockSection(gameType, sectionId);

                        // 解锁后移除缓存
                        GameData.GetTempSectionUnlockData().RemoveUnlockGame(sectionId + string.Empty);

                        // firebase
                        PbAnalytics.LogAppEvent(enFirebase.unlock_section, new Dictionary<string, object>() { { "from", LevelManager.gameType.ToString() }, { "section", section.GetEnName() }, { "method", "sectionclear" } });
                    }
                    break;
                }
            }

            isLock = check;
        }

        return isLock;
    }

    // 解锁
    public void UnlockSection(GameType gameType, int sectionId)
    {
        // 音效
        AudioManager.PlayOneShot(eAudioId.unlock_section);

        foreach (var gameLock in _gameLockList)
        {
            if (gameLock.GameType == gameType)
            {
                // Only the first entry matching the game type is edited.
                gameLock.lockSections.Remove(sectionId);
                break;
            }
        }

        SetLockData();
    }
}

public class GameLock
{
    public string _gameType;
    /// <summary>
    /// 记录被锁住的关卡的
    /// 存储SectionID
    /// </summary>
    public List<int> lockSections;

    public GameLock()
    {
        lockSections = new List<int>();
    }

    public GameType GameType
    {
        get
        {
            // Parsed from the stored name on each access; Enum.Parse throws if the string names no
            // GameType member.
            return (GameType)Enum.Parse(typeof(GameType), _gameType);
        }
    }
}
