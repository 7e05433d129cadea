/*
 * Holds one chapter of One Stroke levels, its index and level list. Json.NET reads and writes them
 * under the short keys "1" and "2", while SerializeField exposes the private fields to Unity's
 * serializer.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

[System.Serializable]
public class OneStrokeChapterData
{
    [SerializeField]
    [JsonProperty("1")]
    int chapterIndex;
    [JsonProperty("2")]
    [SerializeField]
    List<OneStrokeLevelData> levels;
    public OneStrokeChapterData()
    {

    }
    public List<OneStrokeLevelData> getLevels()
    {
        return levels;
    }
    public void setLevels(List<OneStrokeLevelData> levels)
    {
        this.levels = levels;
    }
    public int getChapterIndex()
    {
        return chapterIndex;
    }
    public void setChapterIndex(int chapterIndex)
    {
        this.chapterIndex = chapterIndex;
    }
}
