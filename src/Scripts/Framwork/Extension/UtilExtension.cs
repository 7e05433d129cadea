/*
 * Extension helpers for parsing enums, getting or adding components, and setting a RectTransform's
 * Y position or height. Utils offers the component helper as plain static methods.
 */
using System;
using UnityEngine;

/// <summary>
/// 通用扩展方法
/// </summary>
public static class UtilExtension
{
    public static T ToEnum<T>(this string value)
    {
        // Enum.Parse is case-sensitive and throws on an unknown name: "FLOW".ToEnum<GameType>()
        // gives GameType.FLOW, while "flow" throws.
        return (T)Enum.Parse(typeof(T), value);
    }

    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        if (component == null)
        {
            component = go.AddComponent<T>();
        }
        return component;
    }

    public static T GetOrAddComponent<T>(this Component component) where T : Component
    {
        return component.gameObject.GetOrAddComponent<T>();
    }

    public static void SetAnchoredPosition3D_Y(this Transform transform, float y)
    {
        // The cast throws InvalidCastException unless the transform is a RectTransform; x and z
        // keep their values.
        RectTransform rect = (RectTransform)transform;
        Vector3 position = rect.anchoredPosition3D;
        position.y = y;
        rect.anchoredPosition3D = position;
    }

    public static void SetHeight(this Transform transform, float height)
    {
        RectTransform rect = (RectTransform)transform;
        // Only the height changes; the width keeps the current sizeDelta.x.
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
    }
}

/// <summary>
/// 组件工具
/// </summary>
public static class Utils
{
    public static T GetOrAddComponent<T>(Transform transform) where T : Component
    {
        return transform.gameObject.GetOrAddComponent<T>();
    }

    public static T GetOrAddComponent<T>(GameObject go) where T : Component
    {
        return go.GetOrAddComponent<T>();
    }
}
