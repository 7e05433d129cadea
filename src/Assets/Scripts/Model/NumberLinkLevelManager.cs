/*
 * Supplies the NumberLink scene name and level reload to the shared level helper base, and handles
 * the two guide levels, which are the first two levels of the first section. Guide level data is
 * read once from a Resources text asset and cached for later calls. Guide progress is stored
 * through GameData.
 */
using System.Collections.Generic;
using NumberLink;
using UnityEngine;

public class NumberLinkLevelManager : BaseLevelHelper<NumberLink.NumberLinkLevel>
{

    public NumberLinkLevelManager(GameType gameType):base(gameType)
    {
    }

    public override string GetSceneName()
    {
        return "NumberLinkGame";
    }

    public override bool RefreshLevelData()
    {
        return NumberLinkGameController.RefreshLevelData();
    }

    private static List<NumberLinkLevel> guideLevelList=null;

    public static NumberLinkLevel GetGuideLevelData()
    {
        InitGuideLevel();
        // The guide index is the current level, so it must fall within the loaded guide list.
        return guideLevelList[GetGuideLevelIndex()];
    }


    private static void InitGuideLevel()
    {
        if (guideLevelList == null)
        {
            string filePath = "NumberLink_guide_level";
            // Loaded on first use; later calls reuse the cached list.
            string guideLevelStr = Resources.Load<TextAsset>(filePath).text;
            NumberLinkLevelList levelList = JsonUtility.FromJson<NumberLinkLevelList>(guideLevelStr);
            guideLevelList = levelList.list;
        }
    }

    #region guideLevelLogic

    public static bool IsGuideLevel()
    {
        if (LevelManager.gameType == GameType.NUMBERLINK)
        {

            return LevelManager.IsFirstSection() && (LevelManager.currentLevel == 0 || LevelManager.currentLevel == 1);
        }
        return false;
    }

    public static int GetGuideLevelIndex()
    {
        return LevelManager.currentLevel;
    }

    public static bool IsForceGuideLevel()
    {
        // Only the second guide level (level 1) is forced, and only until it is marked done.
        if (LevelManager.currentLevel != 0 && IsGuideLevel())
        {
            return !GameData.IsNumberGuideLevelDone(LevelManager.currentLevel);
        }
        return false;
    }

    public static void SetForceGuideLevelDone()
    {
        // Marks either guide level done, not only the forced one.
        if (IsGuideLevel())
        {
            GameData.SetNumberGuideLevelDone(LevelManager.currentLevel);
        }
    }

    #endregion

}
