/*
 * Stores values in PlayerPrefs as strings: a string is stored as it is, and any other value as
 * JSON through JsonHelper, which GetValue<T> parses back.
 */
using System;
using UnityEngine;

/// <summary>
/// 类型化的本地存储: 字符串原样保存, 其它类型以JSON保存在PlayerPrefs中
/// </summary>
public static class HPrefs
{
    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static T GetValue<T>(string key, T def = default(T))
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return def;
        }
        string raw = PlayerPrefs.GetString(key, null);
        if (typeof(T) == typeof(string))
        {
            return (T)(object)raw;
        }
        // An empty stored string returns def for non-string types, while a string type gets it
        // back as it is. For example, SetValue("k", 5) stores "5", and GetValue<int>("k") gives 5.
        if (string.IsNullOrEmpty(raw))
        {
            return def;
        }
        return JsonHelper.DeserializeObject<T>(raw);
    }

    public static void SetValue<T>(string key, T value)
    {
        string raw = value is string ? (string)(object)value : JsonHelper.SerializeObject(value);
        PlayerPrefs.SetString(key, raw);
    }
}
