/*
 * Defines the serialized NumberLink level (a grid size and an array of hint values) and keeps a
 * list of such levels in a JSON file under the persistent data path. The helper loads the list in
 * Start and creates an empty file and its directory when none exists. Every change made through
 * AppendLevelData or DeleteLevel rewrites the whole file.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NumberLink
{
    [Serializable]
    public class NumberLinkLevel
    {
        public int size;
        public NumberValue[] hints;
    }

    /// <summary>
    /// Wraps the list because JsonUtility reads and writes only objects at the top level, not bare
    /// lists.
    /// </summary>
    public class NumberLinkLevelList
    {
        public List<NumberLinkLevel> list;
    }

    public class NumberLinkLevelHelper : MonoBehaviour
    {
        private NumberLinkLevelList levelList;
        private string levelFileName;

        // Use this for initialization
        void Start()
        {
            string path = System.IO.Directory.GetCurrentDirectory();
            path = Application.persistentDataPath;
            levelFileName = System.IO.Path.Combine(path, "NumberLink_levels/NumberLink_section_.json");

            string data = null;
            if (System.IO.File.Exists(levelFileName))
            {
                data = System.IO.File.ReadAllText(levelFileName);
            }
            else
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(levelFileName));
                System.IO.File.Create(levelFileName).Close();
            }
            LogUtil.Log("levelFileName:" + levelFileName);

            // An empty or newly created file gives an empty list, so the count and lookup methods
            // work before any level is saved.
            if (!String.IsNullOrEmpty(data))
            {
                levelList = JsonUtility.FromJson<NumberLinkLevelList>(data);
            }
            else
            {
                levelList = new NumberLinkLevelList();
                levelList.list = new List<NumberLinkLevel>();
            }

        }

        public void AppendLevelData(NumberLinkLevel level)
        {
            levelList.list.Add(level);
            SaveLevelData();
        }

        public void SaveLevelData()
        {
            string jsonData = JsonUtility.ToJson(levelList);
            System.IO.File.WriteAllText(levelFileName, jsonData);
        }

        public void DeleteLevel(int index)
        {
            levelList.list.RemoveAt(index);
            SaveLevelData();
        }

        public int GetLevelCount()
        {
            return levelList.list.Count;
        }

        /// <summary>
        /// Returns the live list; callers that reorder it must call SaveLevelData to write the
        /// change to disk.
        /// </summary>
        public List<NumberLinkLevel> GetLevelList()
        {
            return levelList.list;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for an index outside the list.
        /// </summary>
        public NumberLinkLevel GetLevelData(int index)
        {
            return levelList.list[index];
        }
    }
}
