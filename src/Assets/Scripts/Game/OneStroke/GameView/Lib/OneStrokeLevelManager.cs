/*
 * Loads chapter and level data for the one-stroke game and starts play. Game data comes from
 * GameConfig sections as JSON through LoadChapterData, and getLevel searches a chapter for a
 * single level. A separate pair of methods reads and writes chapter JSON files in a OneStroke
 * folder under the working directory. Every loader catches exceptions and returns null or false,
 * so callers must check the results.
 */
using System;
using System.Collections.Generic;
using Hawk;
using UnityEngine;

public class OneStrokeLevelManager: ILevelManager {

    static string CHAPTER_DATA_FILE_NAME = "OneStrokeChapterData_";
    static string CHAPTER_DATA_FILE_SUFIX= ".json";

    static string CACHE_PATH_DIR = Application.persistentDataPath + "/OneStroke/";
    static string CACHE_PATH = CACHE_PATH_DIR + CHAPTER_DATA_FILE_NAME;

    static string RES_PATH = CHAPTER_DATA_FILE_NAME;

    /// <summary>
    /// Paths are built once, when the class is first used. File names append the chapter index and
    /// .json, so chapter 3 becomes OneStrokeChapterData_3.json.
    /// </summary>
    static string GENEARTOR_PATH_DIR = System.IO.Directory.GetCurrentDirectory() + "/OneStroke/";
    static string GENEARTOR_PATH= GENEARTOR_PATH_DIR + CHAPTER_DATA_FILE_NAME;


    public static bool saveChapterDataToGenerator(OneStrokeChapterData chapterData) {
        try {
            if (!System.IO.Directory.Exists(GENEARTOR_PATH_DIR)) {
                System.IO.Directory.CreateDirectory(GENEARTOR_PATH_DIR);
            }

            // Overwrites any earlier file for the same chapter.
            var outStream = new System.IO.StreamWriter(GENEARTOR_PATH + chapterData.getChapterIndex() + CHAPTER_DATA_FILE_SUFIX);
            var conetnt = JsonHelper.SerializeObject(chapterData);
            outStream.Write(conetnt);
            outStream.Close();
            return true;
        } catch(Exception e) {
        }
        return false;
    }

    // ILevelManager
    public void playGame(int section, int level) {

        // If the loader scene is already active, the board is rebuilt in place. Otherwise, loading
        // the scene lets the loader's Start call init.
        string str = "OneStrokeLevelLoader";
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == str) {
            OneStrokeLevelLoader.instance.init();
        } else {
            HawkSceneManager.LoadSceneAsync(str);
        }

    }

    public static OneStrokeChapterData LoadChapterDataFromGenerator(int chapterIndex) {

        OneStrokeChapterData data = null;
        try {
            var inStream = new System.IO.StreamReader(GENEARTOR_PATH + chapterIndex + CHAPTER_DATA_FILE_SUFIX);

            var conetnt = inStream.ReadToEnd();

            data = JsonHelper.DeserializeObject<OneStrokeChapterData>(conetnt);

            inStream.Close();
        } catch (Exception e) {
            
        }

        return data;
    }

    public static OneStrokeChapterData LoadChapterData(int chapterIndex) {

        OneStrokeChapterData data = null;

        try {
            data = GameConfig.GetSectionObject<OneStrokeChapterData>(GameType.ONESTROKE, chapterIndex, sectionStr => {
                return JsonHelper.DeserializeObject<OneStrokeChapterData>(sectionStr);
            } );
        } catch (Exception e) {
            
        }

        return data;
    }

    /// <summary>
    /// Returns the first level whose getLevelIndex equals level. Returns null when the chapter
    /// fails to load or has no such level.
    /// </summary>
    public static OneStrokeLevelData getLevel(int chapter, int level) {

        OneStrokeLevelData result = null;
        try {
            OneStrokeChapterData chapterData = LoadChapterData(chapter);
            if (chapterData != null) {
                List<OneStrokeLevelData> list = chapterData.getLevels();
                for (int i = 0; i < list.Count; i++) {
                    if (list[i].getLevelIndex() == level) {
                        result = list[i];
                        break;
                    }
                }
            }
        } catch (Exception e) {
        }

        return result;
    }
}
