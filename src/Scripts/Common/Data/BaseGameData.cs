/*
 * Stores a generic level list as JSON in a file under Application.persistentDataPath, named by the
 * subclass. Start loads that file or creates an empty one, and each append, delete or swap
 * rewrites the whole file. levelList is null until Start runs, so callers must wait for it.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseLevelDataHelper<L>: MonoBehaviour, ILevelDataHelper{
    public abstract string GetLevelDataName();

    private BaseLevelList<L> levelList;
    private string levelFileName;

    void Start()
    {
        var dir = Directory.GetCurrentDirectory();
        dir =Application.persistentDataPath;
        levelFileName = Path.Combine(dir, GetLevelDataName());
        string str = null;
        if (File.Exists(levelFileName))
        {
            str = File.ReadAllText(levelFileName);
        }
        else
        {
            Directory.CreateDirectory(Path.GetDirectoryName(levelFileName));
            File.Create(levelFileName).Close();
        }
        LogUtil.Log("levelFileName:"+ levelFileName);
        // A file that was just created reads as empty, so a fresh empty list is made instead of
        // parsing.
        if (!string.IsNullOrEmpty(str))
        {
            levelList = JsonUtility.FromJson<BaseLevelList<L>>(str);
        }else{
            
            levelList = new BaseLevelList<L>(){list = new List<L>()};
        }
    }

    public void AppendLevelData(L level)
    {
        levelList.list.Add(level);
        SaveLevelData();
    }

    public void SaveLevelData()
    {
        string json = JsonUtility.ToJson(levelList);
        File.WriteAllText(levelFileName, json);
    }

    public void DeleteLevel(int index){
        // RemoveAt shifts later levels down by one index.
        levelList.list.RemoveAt(index);
        SaveLevelData();
    }

    public int GetLevelCount(){
        return levelList.list.Count;
    }

    public List<L> GetLevelList(){
        return levelList.list;
    }

    public L GetLevelData(int index){
        return levelList.list[index];
    }

    /// <summary>
    /// The two entries trade places rather than one being moved. For example, A,B,C,D with (0,2)
    /// becomes C,B,A,D.
    /// </summary>
    public void ChangeLevelOrder(int currentIndex, int newIndex){
        var loadedList = levelList.list;
        var preLevelData = loadedList[currentIndex];
        loadedList[currentIndex] = loadedList[newIndex];
        loadedList[newIndex] = preLevelData;
        SaveLevelData();
    }


}

public class BaseLevelList<T>
{
    public List<T> list;
}
