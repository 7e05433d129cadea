using System.Collections.Generic;
using Hawk;

/// <summary>
/// 列表布局计算
/// </summary>
public static class UIExtension
{
    /// <summary>
    /// 第 index 项的位置: 起点 + index * (项高 + 间距)
    /// </summary>
    public static float GetItemPosition(List<ResponseSection> items, int index, float start, float itemHeight, float spacing)
    {
        return start + index * (itemHeight + spacing);
    }
}
