using UnityEngine;

/// <summary>
/// 界面通用颜色
/// </summary>
public static class UIColorDefine
{
    /// <summary>
    /// 游戏条目的默认底色
    /// </summary>
    public static readonly Color Color1 = new Color32(0x4A, 0x90, 0xE2, 0xFF);
}
