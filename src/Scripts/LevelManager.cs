/*
 * Static hub for the current puzzle session: gameType, currentSection and currentLevel select what
 * is played, and most methods read them instead of taking arguments. playGame sets that state and
 * saves it as the last played position. It then logs analytics, starts the level through the
 * per-type manager from getManager, and pushes the game screen. levelComplete records progress,
 * saves where to resume and raises the completion UI event. playNextLevel moves on to the next
 * level or section, or to the home scene after the game's final level. Managers and section lists
 * are built once per game type and cached.
 */
using Hawk;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager
{
    /// <summary>
    /// Filled lazily by getManager with one manager per game type, and entries are never removed.
    /// </summary>
    private static Dictionary<GameType, ILevelManager> managerCache = new Dictionary<GameType, ILevelManager>();
    /// <summary>
    /// Filled lazily by getSectionList; each type's list is read from GameConfig once and then
    /// reused.
    /// </summary>
    private static Dictionary<GameType, List<ResponseSection>> sectionCache = new Dictionary<GameType, List<ResponseSection>>();

    public static GameType gameType = GameType.UNKNOW;
    public static int currentSection = 0;
    public static int currentLevel = 0;
    /// <summary>
    /// Realtime seconds since startup, set in playGame; levelComplete subtracts it to get the play
    /// time.
    /// </summary>
    public static float gameStartTime = 0;
    public static string gameName;
    public static int currentlevelCompleteCount = 0;    //本次登陆游戏完成的关卡数目

    public static ILevelManager getManager()
    {
        ILevelManager manager;

        // Keyed by the current gameType, so changing gameType switches the manager on the next
        // call.
        if (!managerCache.TryGetValue(LevelManager.gameType, out manager))
        {
            manager = CreateLevelManager(LevelManager.gameType);
            managerCache.Add(LevelManager.gameType, manager);
        }

        return manager;
    }

    private static ILevelManager CreateLevelManager(GameType gameType)
    {
        if (gameType == GameType.FLOW)
        {
            return new FlowLevelManager();
        }
        else if (gameType == GameType.TANGRAM)
        {
            return new TangramLevelManager();
        }
        else if (gameType == GameType.ESCAPE)
        {
            return new UmLevelManager();
        }
        else if (gameType == GameType.PLUMBER)
        {
            return new PlumberLevelManager();
        }
        else if (gameType == GameType.UNROLLBALL)
        {
            return new UnrollBallLevelManager(gameType);
        }
        else if (gameType == GameType.BLOCKS)
        {
            return new BlocksLevelManager();
        }
        else if (gameType == GameType.FILL)
        {
            return new FillLevelManager();
        }
        else if (gameType == GameType.SUDOKU)
        {
            return new SudokuLevelManager();
        }
        else if (gameType == GameType.ONESTROKE)
        {
            return new OneStrokeLevelManager();
        }
        else if (gameType == GameType.NUMBERLINK)
        {
            return new NumberLinkLevelManager(gameType);
        }
        else if (gameType == GameType.DOTLINE)
        {
            return new DotLineLevelManager(gameType);
        }
        else if (gameType == GameType.KAMI)
        {
            return new KamiLevelManager(gameType);
        }
        else if (gameType == GameType.BLENDOKU)
        {
            return new BlendokuLevelManager();
        }
        else
        {
            // Unlisted types, including UNKNOW, throw here, and getManager adds to its cache only
            // after creation succeeds.
            throw new System.Exception("该游戏不存在!");
        }

    }
    /// <summary>
    /// Writes only a level at or beyond the stored completed count, so replays of earlier levels
    /// return false. Example: with progress 5, completing level 3 returns false, and completing
    /// level 5 returns GameData's result.
    /// </summary>
    private static bool setProgress(int sectionID, int levelIndex)
    {
        if (levelIndex >= getProgress(sectionID))
        {
            return GameData.SetLevelCompleted(gameType, sectionID, levelIndex);
        }
        return false;
    }

    public static int getProgress(int sectionID)
    {
        return GameData.GetCompletedSectionCount(gameType, sectionID);
    }

    public static ResponseSection getCurrentSection()
    {
        var sections = getSectionList();
        // Find returns null when no section has currentSection's id; callers that read Count or
        // Name from it would then throw.
        return sections.Find(s => s.Id == currentSection);
    }

    public static List<ResponseSection> getSectionList()
    {
        if (!sectionCache.ContainsKey(gameType))
        {
            sectionCache.Add(gameType, GameConfig.GetSections(gameType));
        }
        return sectionCache[gameType];
    }

    public static bool isNewLevel()
    {
        // True when currentLevel equals the stored completed count, for example index 4 with 4
        // completed.
        return currentLevel == getProgress(currentSection);
    }

    public static bool isLastLevelInSection()
    {
        // Example: in a section with Count 10, index 9 is the last level.
        return currentLevel >= getCurrentSection().Count - 1;
    }

    public static bool isEndLevelInGame()
    {
        return GameConfig.IsLastSection(gameType, currentSection) && isLastLevelInSection();
    }

    public static bool isGuideLevel()
    {
        // Also true when the NumberLink or DotLine manager reports a guide level, whatever
        // gameType is.
        return GameConfig.GetGameInfo(gameType).IsGuideLevel(getCurrentSection(), currentLevel)
            || NumberLinkLevelManager.IsGuideLevel() || DotLineLevelManager.IsGuideLevel();
    }

    public static bool IsFirstSection()
    {
        return GameConfig.GetGameInfo(gameType).IsFirstSection(getCurrentSection());
    }
    public static int IndexOfSection()
    {
        return GameConfig.GetGameInfo(gameType).IndexOfSection(getCurrentSection());
    }

    public static void levelComplete()
    {

        bool id_newLevel = false;
        bool id_privew = false;
        var use_time = Time.realtimeSinceStartup - gameStartTime;
        // Failures in saving progress, tasks or ads are only reported. The finally block still
        // saves the resume position, fires the completion event and logs analytics.
        try
        {
            LogUtil.Log("levelComplete useTime:" + use_time);
            id_newLevel = setProgress(currentSection, currentLevel);
            id_privew = GameData.GetTempGameUnlockData().IsUnlock(gameType.ToString());
            // Task counters advance only when setProgress recorded a new level.
            if (id_newLevel)
            {
                TaskDataLevelComplete.update();
                TaskDataDailyLevelComplete.update();
            }
            AdsManager.CreateAd(AdPosition.BannerSettlement, null);

        }catch (System.Exception e)
         {
            ReportError.Report("LevelManager.levelComplete:"+e);
        }
        finally
        {

            currentlevelCompleteCount++;
            // At a section's end the resume level is reset; otherwise the next index is saved, for
            // example 4 after finishing 3.
            if (isLastLevelInSection())
            {
                GameData.ResetLastPlayLevel(gameType);
            }
            else
            {
                GameData.SetLastPlayLevel(gameType, currentLevel + 1);
            }

            Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.UI_Game_Completed, new stUIEventParams()
            {
                gameType = gameType,
                bool_param1 = id_newLevel,
                int_param1 = currentSection,
                int_param2 = currentLevel,
            });

            if (GameData.IsForceNewbieGuide(gameType))
            {
                PbAnalytics.LogAppEvent(enFirebase.gamelplay_GuideComplete, "from", gameType.ToString());
            }
            PbAnalytics.LogAppEvent(enFirebase.gameplay_LevelComplete, new Dictionary<string, object>()
                {
                    { "level",  string.Format("{0}",currentLevel + 1)},
                    { "section", getCurrentSection().GetEnName()},
                    { "from", gameType.ToString()},
                    { "newlevel", id_newLevel.ToString()},
                    { "state", id_privew ? "privew" : "unlocked "},
                    { "time", use_time.ToString()},
                });
        }


    }

    public static void playNextLevel(System.Action callback = null)
    {
        // The section-end test comes first. After the last level of the final section the home
        // scene loads, and neither playGame nor the callback runs.
        if (isLastLevelInSection())
        {
            if (isEndLevelInGame())
            {
                SceneManager.LoadScene(LocalGlobalSetting.SCENE_HOME);
                return;
            }
            else
            {
                currentLevel = 0;
                currentSection = GameConfig.GetNextSectionId(LevelManager.gameType, LevelManager.currentSection);
            }
        }
        else
        {
            currentLevel++;
        }
        GameData.SetLastPlayGame(gameType);
        playGame(gameType, currentSection, currentLevel);
        // The callback runs after playGame has pushed the game screen.
        if (callback != null) callback();
    }

    public static void playGame(GameType _gameType, int _sectionId, int _levelIndex)
    {
        // The fields are set before the saves and analytics, because getCurrentSection reads them.
        gameStartTime = Time.realtimeSinceStartup;

        gameType = _gameType;
        currentSection = _sectionId;
        currentLevel = _levelIndex;

        GameData.SetLastPlayGame(gameType);
        GameData.SetLastRealPlayGame(gameType);
        GameData.SetLastPlaySection(gameType, currentSection);
        GameData.SetLastPlayLevel(gameType, currentLevel);

        // Levels are recorded 1-based here and in the analytics below, so index 0 is stored as 1.
        bool isNewLevel = GameData.Instance.mGameEnterLevelData.AddEnterLevel(_gameType, _sectionId, _levelIndex + 1);

        //level
        PbAnalytics.LogAppEvent(enFirebase.gameplay_EnterLevel, new Dictionary<string, object>()
      {
        { "level",  string.Format("{0}",currentLevel + 1)},
        { "section", getCurrentSection().GetEnName()},
        { "newlevel", isNewLevel.ToString()},
        { "from", gameType.ToString()},
        { "state",GameData.GetTempGameUnlockData().IsUnlock(_gameType.ToString()) ? "preview" : "unlocked" 	}
    });

        // The type's manager loads the level before the UI stack is cleared and the game screen is
        // pushed.
        getManager().playGame(currentSection, currentLevel);

        Singleton<ContextManager>.Instance.PopAll(new List<UIType>(){UIType.SceneLoadingView});
        Singleton<ContextManager>.Instance.Push(new GameContext(getCurrentSection().Name, currentLevel + 1));
    }

    public static void playNewbieLevel(GameType gameType)
    {
        playGame(gameType, GameConfig.GetFirstSection(gameType).Id, 0);
        // The newbie level is level 0 of the first section; the shown flag is saved after the
        // level starts.
        GameData.SetNewGameShown(gameType);
    }
}
