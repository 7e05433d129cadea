/*
 * Holds completed-level progress for every game, grouped as game, then section, then level ids,
 * and serialized to JSON under short property names. GetSection finds a game and a section by id
 * and, when asked to, creates the missing entries. Recording a completion therefore builds the
 * path on demand, while lookups and counts never add entries. Counts come straight from list
 * lengths.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 章节内已通关的关卡
/// </summary>
public class GameSectionData
{
    [JsonProperty("id")]
    public int Id;
    [JsonProperty("levels")]
    public List<int> completedLevels = new List<int>();

    public int GetCompletedLevelCount()
    {
        return completedLevels.Count;
    }
}

/// <summary>
/// 一个游戏各章节的进度
/// </summary>
public class GameSectionsData
{
    [JsonProperty("type")]
    public GameType eGameType;
    [JsonProperty("sections")]
    public List<GameSectionData> gameSections = new List<GameSectionData>();
}

/// <summary>
/// 所有游戏的关卡进度
/// </summary>
public class GameLevelData
{
    [JsonProperty("progress")]
    public List<GameSectionsData> mLevelProgress = new List<GameSectionsData>();

    public GameLevelData()
    {
    }

    private GameSectionData GetSection(GameType gameType, int sectionId, bool create)
    {
        // Linear search; with create false, a missing game or a missing section returns null and
        // nothing is added.
        GameSectionsData game = mLevelProgress.Find(s => s.eGameType == gameType);
        if (game == null)
        {
            if (!create)
            {
                return null;
            }
            game = new GameSectionsData { eGameType = gameType };
            mLevelProgress.Add(game);
        }
        GameSectionData section = game.gameSections.Find(s => s.Id == sectionId);
        if (section == null && create)
        {
            section = new GameSectionData { Id = sectionId };
            game.gameSections.Add(section);
        }
        return section;
    }

    /// <summary>
    /// 记录通关, 首次通关返回 true
    /// </summary>
    public bool SetLevelCompleted(GameType gameType, int sectionId, int levelId)
    {
        GameSectionData section = GetSection(gameType, sectionId, true);
        // A repeated completion returns false and leaves the list unchanged, so the true result
        // marks only the first clear.
        if (section.completedLevels.Contains(levelId))
        {
            return false;
        }
        section.completedLevels.Add(levelId);
        return true;
    }

    public int GetSectionCompletedCount(GameType gameType, int sectionId)
    {
        GameSectionData section = GetSection(gameType, sectionId, false);
        // An unknown game or section counts as zero rather than creating an entry.
        return section == null ? 0 : section.GetCompletedLevelCount();
    }

    /// <summary>
    /// Sums every section of every game.
    /// </summary>
    public int GelAllCompletedLevels()
    {
        int count = 0;
        foreach (GameSectionsData game in mLevelProgress)
        {
            foreach (GameSectionData section in game.gameSections)
            {
                count += section.GetCompletedLevelCount();
            }
        }
        return count;
    }

    /// <summary>
    /// 交换两个游戏的进度
    /// </summary>
    public void SwapProgress(GameType g1, GameType g2)
    {
        // Renames in place in one pass, so entries of g1 become g2 and entries of g2 become g1;
        // the else stops a just-renamed entry from flipping back. When g1 equals g2, nothing
        // changes.
        foreach (GameSectionsData game in mLevelProgress)
        {
            if (game.eGameType == g1)
            {
                game.eGameType = g2;
            }
            else if (game.eGameType == g2)
            {
                game.eGameType = g1;
            }
        }
    }
}
