/*
 * Reads and writes tangram chapter data as JSON and keeps the player's chapter and level progress.
 * Chapter data can live in three places: files under a Tangram folder in the working directory for
 * the level generator, files under a Tangram folder in the persistent data path, and a section of
 * GameConfig, which is what LoadChapterData and getLevel read. The progress indices are stored in
 * PlayerPrefs, and increseLevel advances them using the level count of the loaded chapter. Every
 * load and save method catches all exceptions, so callers get null or false instead of an error.
 * playGame either re-initialises the loader scene's instance or loads that scene.
 */
using UnityEngine;
using DG.Tweening;
using Hawk;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO;
using System;
using UnityEngine.Purchasing;
using Algorithms.Poly2Tri;
using Algorithms;
using HedgehogTeam.EasyTouch;
using Sebastian.Geometry;

public class TangramLevelManager : ILevelManager
{

    private static string CHAPTER_DATA_FILE_NAME = "ChapterData_";
    private static string CHAPTER_DATA_FILE_SUFIX = ".json";
    /// <summary>
    /// Built once in the static initializer. File names are formed by appending the chapter index
    /// and the .json suffix to these prefixes.
    /// </summary>
    private static string CACHE_PATH_DIR = Application.persistentDataPath + "/Tangram/";
    private static string CACHE_PATH = CACHE_PATH_DIR + CHAPTER_DATA_FILE_NAME;
    private static string RES_PATH = CHAPTER_DATA_FILE_NAME;
    /// <summary>
    /// This path is relative to the process working directory rather than persistent data, and only
    /// the generator save and load pair uses it.
    /// </summary>
    private static string GENEARTOR_PATH_DIR = Directory.GetCurrentDirectory() + "/Tangram/";
    private static string GENEARTOR_PATH = GENEARTOR_PATH_DIR + CHAPTER_DATA_FILE_NAME;

    /// <summary>
    /// Reads and writes go straight to PlayerPrefs, so the value survives restarts and defaults to
    /// 0 when it has never been set.
    /// </summary>
    public static int currentChapter { //当前章节索引
        get { return PlayerPrefs.GetInt("currentChapter", 0); }
        set { PlayerPrefs.SetInt("currentChapter", value); }
    }

    public static int currentLevel
    { //当前关卡索引
        get { return PlayerPrefs.GetInt("currentLevel", 0); }
        set { PlayerPrefs.SetInt("currentLevel", value); }
    }


    //生成器保存章节数据   Tangram/ChapterData_0.json
    public static bool saveChapterDataToGenerator(TangramChapterData chapterData)
    {
        try
        {
            if (!Directory.Exists(GENEARTOR_PATH_DIR))
            {
                Directory.CreateDirectory(GENEARTOR_PATH_DIR);
            }
            // For chapter 2 this writes ChapterData_2.json in the generator folder and replaces
            // any existing file. A failure in creating the folder, serialising or writing is
            // swallowed, and the method returns false.
            StreamWriter sw = new StreamWriter(GENEARTOR_PATH + chapterData.getChapterIndex() + CHAPTER_DATA_FILE_SUFIX);
            string tmp = JsonUtility.ToJson(chapterData);
            sw.Write(tmp);
            sw.Close();
            return true;
        }
        catch (Exception e)
        {

        }
        return false;
    }

    //从生成器加载章节数据
    public static TangramChapterData LoadChapterDataFromGenerator(int chapterIndex)
    {
        TangramChapterData ret = null;
        try
        {
            // If the file is missing or the JSON does not parse, ret stays null, so callers must
            // test for null.
            StreamReader sr = new StreamReader(GENEARTOR_PATH + chapterIndex + CHAPTER_DATA_FILE_SUFIX);
            string jsonDataStr = sr.ReadToEnd();
            ret = JsonUtility.FromJson<TangramChapterData>(jsonDataStr);
            sr.Close();
        }
        catch (Exception e)
        {

        }
        return ret;
    }

    //保存章节数据
    public static bool saveChapterData(TangramChapterData chapterData)
    {
        try
        {
            if (!Directory.Exists(CACHE_PATH_DIR))
            {
                Directory.CreateDirectory(CACHE_PATH_DIR);
            }
            // The name is the folder plus the index and suffix, so chapter 2 is written as
            // Tangram/2.json under the persistent data path.
            StreamWriter sw = new StreamWriter(CACHE_PATH_DIR + chapterData.getChapterIndex() + CHAPTER_DATA_FILE_SUFIX);
            string tmp = JsonUtility.ToJson(chapterData);
            sw.Write(tmp);
            sw.Close();
            return true;
        }
        catch (Exception e)
        {

        }
        return false;
    }

    //加载章节数据
    private static TangramChapterData LoadChapterDataForGameRes(int chapterIndex)
    {
        TangramChapterData ret = null;
        try
        {
            // If no TextAsset with this name exists in Resources, textAsset is null and reading
            // .text throws. The catch turns that into a null result.
            TextAsset textAsset = Resources.Load<TextAsset>(RES_PATH + chapterIndex);
            string jsonDataStr = textAsset.text;
            ret = JsonUtility.FromJson<TangramChapterData>(jsonDataStr);
        }
        catch (Exception e)
        {

        }
        return ret;
    }

    public static TangramChapterData LoadChapterData(int chapterIndex)
    {
        TangramChapterData ret = null;
        try
        {
            // The lambda parses the section text for this chapter index with JsonUtility. Any
            // failure in lookup or parsing yields null.
            ret = GameConfig.GetSectionObject<TangramChapterData>(GameType.TANGRAM, chapterIndex, sectionStr => JsonUtility.FromJson<TangramChapterData>(sectionStr));
        }
        catch (Exception e)
        {

        }
        return ret;
    }

    //获得关卡信息
    public static LevelData getLevel(int chapter, int level)
    {
        LevelData ret = null;
        try
        {
            TangramChapterData chapterData = LoadChapterData(chapter);
            if (chapterData != null)
            {
                // An index outside the level list throws inside the try, so the caller receives
                // null rather than an exception.
                ret = chapterData.getLevels()[level];
            }
        }
        catch (Exception e)
        {

        }
        return ret;
    }

    //自增当前关卡
    public static void increseLevel()
    {
        //当前关卡
        TangramChapterData chapterdata = LoadChapterData(currentChapter);
        // Without chapter data there is no level count to compare against, so progress is left
        // unchanged.
        if (chapterdata == null || chapterdata.getLevels() == null)
        {
            return;
        }
        LevelData levelData = getLevel(currentChapter, currentLevel);
        //自增关卡
        if (currentLevel >= chapterdata.getLevels().Count - 1)
        {
            // Reached when the current level is the chapter's last or beyond. With 5 levels, level
            // 4 wraps to level 0 of the next chapter, while level 3 would just step to 4.
            currentLevel = 0;
            currentChapter++;
        }
        else
        {
            currentLevel++;
        }
    }


    /// <summary>
    /// 开始游戏
    /// </summary>
    public void playGame(int section, int level)
    {
        string tangramLevelLoaderSceneName = "TangramLevelLoader";
        // If the loader scene is already active, it is not reloaded and its existing instance is
        // re-initialised. Otherwise the scene is loaded asynchronously through HawkSceneManager.
        if (SceneManager.GetActiveScene().name == tangramLevelLoaderSceneName)
        {
            TangramLevelLoader.instance.init();
        }
        else
        {
            HawkSceneManager.LoadSceneAsync(tangramLevelLoaderSceneName, true, null);
        }
    }

}
