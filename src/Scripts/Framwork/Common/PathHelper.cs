/*
 * Builds the paths of cached config and level files under persistentDataPath/Data and of bundled
 * ones under dataPath/Resources. It also maps a download URL to a local file name in either place.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// 配置与关卡文件的路径: 缓存在 persistentDataPath/Data, 包内资源在 Resources
/// </summary>
public static class PathHelper
{
    public static readonly string CACHE_DIR = Path.Combine(Application.persistentDataPath, "Data");
    public static readonly string RES_DIR = Path.Combine(Application.dataPath, "Resources");

    /// <summary>
    /// Static fields initialize in text order, so these must stay below CACHE_DIR and RES_DIR;
    /// above them, those would still be null when combined.
    /// </summary>
    public static readonly string VERSION_FILEPATH = Path.Combine(CACHE_DIR, "version.data");
    public static readonly string APP_IS_TEST_FILEPATH = Path.Combine(CACHE_DIR, "apptest.data");
    /// <summary>
    /// With PB_DATA_NAME set to pb_data, this is pb_data.data, the same file
    /// ResourceLoader.LoadConfig reads first.
    /// </summary>
    public static readonly string PB_CACHE_DATA_FILEPATH = Path.Combine(CACHE_DIR, ServerConfig.PB_DATA_NAME + ".data");
    public static readonly string PB_CACHE_GAME_DATA_FILEPATH = Path.Combine(CACHE_DIR, "pb_game.data");
    public static readonly string PB_RES_DATA_FILEPATH_WITHEXTENSION = Path.Combine(RES_DIR, ServerConfig.PB_DATA_NAME + ".bytes");
    public static readonly string PB_RES_GAME_FILENAME_WITHEXTENSION = Path.Combine(RES_DIR, "pb_game.bytes");

    public static string GetFileNameFromUrl(string url)
    {
        Uri uri;
        // An absolute URL keeps only its path, so a URL ending in /levels/s1.json?v=2 gives
        // s1.json; any other string is treated as a path.
        string path = Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.AbsolutePath : url;
        return Path.GetFileName(path);
    }

    /// <summary>
    /// 包内资源名 (Resources.Load 的路径)
    /// </summary>
    public static string GetFileNameWithoutExtensionFromUrl(string url)
    {
        return Path.GetFileNameWithoutExtension(GetFileNameFromUrl(url));
    }

    public static string GetCacheFullNameFromUrl(string url)
    {
        return Path.Combine(CACHE_DIR, GetFileNameFromUrl(url));
    }

    public static string GetResFullNameFromUrl(string url)
    {
        return Path.Combine(RES_DIR, GetFileNameFromUrl(url));
    }
}
