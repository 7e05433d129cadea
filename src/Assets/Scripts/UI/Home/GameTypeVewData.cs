/*
 * Holds per-game-type display data: two icon names and a background color, all set by the one
 * constructor.
 */
using UnityEngine;

/// <summary>
/// 用于缓存一些游戏特定的图标信息
/// </summary>
public struct GameTypeVewData
{
    public string IcoName;
    public string KtIcoName;
    public Color BgColor;

    public GameTypeVewData(string icoName, Color color, string ktIcoName)
    {
        this.IcoName = icoName;
        this.BgColor = color;
        this.KtIcoName = ktIcoName;
    }
}
