using UnityEngine;

public static class RectTransformExtension
{
    /// <summary>
    /// UI 组件所在节点的 RectTransform
    /// </summary>
    public static RectTransform rectTransform(this Component component)
    {
        return component.transform as RectTransform;
    }
}
