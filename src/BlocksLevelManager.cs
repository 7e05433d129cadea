/*
 * Stores and loads Blocks chapter data as JSON. Chapters can be written to and read back from a
 * Blocks folder under the working directory, one file per chapter index, while gameplay reads
 * chapters through the game config section lookup and picks a level out of them. Each loader
 * swallows exceptions and returns null, and the saver returns false on failure. playGame either
 * reinitialises the already active loader scene or loads it asynchronously.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class BlocksLevelManager : ILevelManager
{
    private static string CHAPTER_DATA_FILE_NAME = "BlocksChapterData_";

    private static string CHAPTER_DATA_FILE_SUFIX = ".json";

    private static string CACHE_PATH_DIR = Application.persistentDataPath + "/Blocks/";

    private static string CACHE_PATH = CACHE_PATH_DIR + CHAPTER_DATA_FILE_NAME;

    private static string RES_PATH = CHAPTER_DATA_FILE_NAME;

    private static string GENEARTOR_PATH_DIR = Directory.GetCurrentDirectory() + "/Blocks/";

    /// <summary>
    /// Full file names append the chapter index and the suffix, so chapter 3 maps to the working
    /// directory's Blocks/BlocksChapterData_3.json.
    /// </summary>
    private static string GENEARTOR_PATH = GENEARTOR_PATH_DIR + CHAPTER_DATA_FILE_NAME;

    /// <summary>
    /// 将chapterdata保存到generator
    /// </summary>
    /// <param name="chapterData"></param>
    /// <returns></returns>
    public static bool saveChapterDataToGenerator(BlocksChapterData chapterData)
    {
        try
        {
            // The folder is created first so the writer can open a file inside it; an existing
            // file for the same chapter is overwritten.
            if (!Directory.Exists(GENEARTOR_PATH_DIR))
            {
                Directory.CreateDirectory(GENEARTOR_PATH_DIR);
            }
            StreamWriter writer = new StreamWriter(GENEARTOR_PATH + chapterData.getChapterIndex() + CHAPTER_DATA_FILE_SUFIX);
            string str = JsonUtility.ToJson(chapterData);
            writer.Write(str);
            writer.Close();
            return true;
        }
        catch (System.Exception)
        {

        }

        return false;
    }

    public static BlocksChapterData LoadChapterDataFromGenerator(int chapterIndex)
    {
        BlocksChapterData retChapterData = null;
        try
        {
            // A missing file or unparsable JSON ends in the empty catch, so the caller only sees
            // null.
            StreamReader reader = new StreamReader(GENEARTOR_PATH + chapterIndex + CHAPTER_DATA_FILE_SUFIX);
            string str = reader.ReadToEnd();
            retChapterData = JsonUtility.FromJson<BlocksChapterData>(str);
            reader.Close();
        }
        catch (System.Exception)
        { }
        return retChapterData;
    }

    public static BlocksChapterData LoadChapterData(int chapterIndex)
    {
        BlocksChapterData retChapterData = null;

        try
        {
            // The callback turns the raw section text into a BlocksChapterData; an exception from
            // the lookup or the parse leaves the result null.
            retChapterData = Hawk.GameConfig.GetSectionObject<BlocksChapterData>(GameType.BLOCKS, chapterIndex, delegate (string sectionStr){
                return JsonUtility.FromJson<BlocksChapterData>(sectionStr);
            });
        }
        catch (System.Exception)
        { }

        return retChapterData;
    }
    public static BlocksLevelData getLevel(int chapter, int level)
    {
        BlocksLevelData levelData = null;
        try
        {
            BlocksChapterData chapterData = LoadChapterData(chapter);
            if (chapterData != null)
            {
                // An out-of-range level index throws here and is caught, so it also yields null.
                levelData = chapterData.getLevels()[level];
            }
        }
        catch (System.Exception)
        {         
        }
        return levelData;
    }

    public void playGame(int section, int level)
    {
        string sc = "BlocksLevelLoader";
        // When the loader scene is already open, only its instance is reinitialised rather than
        // reloading the scene.
        if (SceneManager.GetActiveScene().name == sc)
        {
            BlocksLevelLoader.instance.init();
        }
        else
        {
            HawkSceneManager.LoadSceneAsync(sc, true, null);
        }
    }
}
