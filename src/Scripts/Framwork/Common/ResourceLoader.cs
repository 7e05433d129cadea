/*
 * Loads config bytes by name. It prefers the cached file persistentDataPath/Data/name.data and
 * falls back to a Resources TextAsset, so pb_data is read from pb_data.data when that file exists.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// 配置加载: 优先读缓存 (persistentDataPath/Data/名称.data), 否则读包内资源
/// </summary>
public class ResourceLoader : MonoSingleton<ResourceLoader>
{
    private const string CACHE_EXTENSION = ".data";

    public byte[] LoadConfigFromChache(string name)
    {
        string path = Path.Combine(PathHelper.CACHE_DIR, name + CACHE_EXTENSION);
        return File.Exists(path) ? File.ReadAllBytes(path) : null;
    }

    public byte[] LoadConfigFromResource(string name)
    {
        TextAsset asset = Resources.Load<TextAsset>(name);
        return asset != null ? asset.bytes : null;
    }

    public byte[] LoadConfig(string name)
    {
        byte[] data = LoadConfigFromChache(name);
        // An empty cache file also falls back, and the result is null when neither source has the
        // name.
        if (data == null || data.Length <= 0)
        {
            data = LoadConfigFromResource(name);
        }
        return data;
    }
}
