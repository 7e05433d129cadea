/*
 * Reads and writes a text level format in which '|' splits game type, item size and cells, ';'
 * splits cells, and ',' splits each cell's fields. LevelData holds the header values and the Level
 * list, and Level maps one cell. SerializeData writes the layout ParseData reads, so a round trip
 * keeps index, position, clone index, color and the show flag, while filledColor is never written.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Blendoku
{
    public class LevelData
    {
        private int gameType;
        private int itemSize;
        /// <summary>
        /// Starts empty, so a new LevelData serializes to "0|0|".
        /// </summary>
        private List<Level> levelList = new List<Level>();

        public LevelData()
        {

        }

        public static LevelData ParseData(string data)
        {
            LevelData levelData = new LevelData();
            // Example: "1|4|0,0,0,-1,FF0000,1;1,1,0,0,00FF00,0" gives type 1, size 4 and two
            // cells; parts after the third are ignored, and fewer than three throw.
            string[] strs = data.Split(new char[] { '|' });
            levelData.gameType = int.Parse(strs[0]);
            levelData.itemSize = int.Parse(strs[1]);
            // An empty cell section splits into one empty string, and Level.ParseData throws on
            // it.
            string[] levelDataStr = strs[2].Split(new char[] { ';' });
            foreach (string levelStr in levelDataStr)
            {
                levelData.levelList.Add(Level.ParseData(levelStr));
            }

            return levelData;
        }

        public static string SerializeData(LevelData levelData)
        {
            string data = string.Empty;
            data = levelData.gameType + "|";
            data = data + levelData.itemSize + "|";
            for (int i = 0; i < levelData.levelList.Count; i ++)
            {
                Level level = levelData.levelList[i];
                // The separator goes only between cells, so an empty list ends the string right
                // after the second '|'.
                if(i != 0)
                {
                    data = data + ";";
                }
                data = data + Level.SerializeData(level);
            }
            return data;
        }

        public int getType()
        {
            return this.gameType;
        }

        public void setType(int type)
        {
            this.gameType = type;
        }

        public int getItemSize()
        {
            return this.itemSize;
        }

        public void setItemSize(int size)
        {
            this.itemSize = size;
        }

        /// <summary>
        /// Returns the stored list itself, so a caller's changes alter this object.
        /// </summary>
        public List<Level> getLevelList()
        {
            return this.levelList;
        }

        public void setLevelList(List<Level> llist)
        {
            this.levelList = llist;
        }
    }

    public class Level{

        public int x;
        public int y;
        public int index;
        /// <summary>
        /// Defaults to -1 when not parsed.
        /// </summary>
        public int cloneIndex = -1;
        public string color = string.Empty;
        public bool defaultShow = false;
        /// <summary>
        /// Neither parsed nor serialized here.
        /// </summary>
        public string filledColor;

        public Level()
        {
            
        }

        // Format
        // 0index,1xIndex,2yIndex,3cloneIndex,4color,5isDefaultShow
        public static Level ParseData(string data)
        {
            Level level = new Level();
            string[] strs = data.Split(new char[] { ',' });
            level.index = int.Parse(strs[0]);
            level.x = int.Parse(strs[1]);
            level.y = int.Parse(strs[2]);
            level.cloneIndex = int.Parse(strs[3]);
            level.color = strs[4];
            // Only the exact text "1" sets the flag; any other text clears it, and fewer than six
            // fields throw before this point.
            if (strs[5] == "1")
            {
                level.defaultShow = true;
            }
            else
            {
                level.defaultShow = false;
            }
            return level;
        }

        public static string SerializeData(Level data)
        {
            string levelStr = string.Empty;
            levelStr = levelStr + data.index + ",";
            levelStr = levelStr + data.x + ",";
            levelStr = levelStr + data.y + ",";
            levelStr = levelStr + data.cloneIndex + ",";
            // The color is written verbatim, so a comma inside it would shift the fields when
            // parsed back.
            levelStr = levelStr + data.color + ",";
            levelStr = levelStr + defalutShowStr(data.defaultShow);
            return levelStr;
        }

        private static string defalutShowStr(bool show)
        {
            if (show) return "1";
            else return "0";
        }
    }
}
