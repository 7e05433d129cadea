/*
 * Holds one One Stroke level: a graph of nodes keyed by integer, a list of step values and the
 * level index, stored by Json.NET under keys "1" to "3".
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class OneStrokeLevelData
{
    [JsonProperty("1")]
    [SerializeField]
    Dictionary<int, OneStrokeNode> nodes;
    [SerializeField]
    [JsonProperty("2")]
    List<int> steps;
    /// <summary>
    /// Without SerializeField, Unity's serializer skips this private field and only Json.NET keeps
    /// it.
    /// </summary>
    [JsonProperty("3")]
    int levelIndex;
    public OneStrokeLevelData()
    {

    }
    public void setSteps(List<int> steps)
    {
        this.steps = steps;
    }
    public List<int> getSteps()
    {
        return steps;
    }
    public void setNodes(Dictionary<int, OneStrokeNode> nodes)
    {
        this.nodes = nodes;
    }
    public Dictionary<int, OneStrokeNode> getNodes()
    {
        return nodes;
    }

    public int getLevelIndex()
    {
        return levelIndex;
    }

    public void setLevelIndex(int levelIndex)
    {
        this.levelIndex = levelIndex;
    }
}
