/*
 * Stores two integer config versions that are serialized with protobuf and kept as "game|server"
 * text, and on startup checks the cached copy against the copy bundled in resources. Initialize
 * reads both copies through ResourceLoader and parses each with bytesToConfigVersion and then
 * stringToConfigVersion. If the bundled copy is higher in either field, it deletes the cache file
 * under persistentDataPath/Data. Save writes the ToString text to the Resources .bytes file in the
 * editor and to the cache file on a device. GetConfigVersion reads the data back through
 * ResourceLoader.LoadConfig.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Config version 标识客户端本地配置文件的和网络版本是否一致,以此来判断
/// 是否需要重新下载除bin以外的文件
/// </summary>
[ProtoBuf.ProtoContract]
public class ConfigVersion
{
    [ProtoBuf.ProtoMember(1)]
    public int GameConfigVersion; //server_game_config
    [ProtoBuf.ProtoMember(2)]
    public int ServerConfigVersion; //server_config

    /// <summary>
    /// Initialize sets this before loading anything, so a later call returns early even when the
    /// first call found no cache or could not parse it.
    /// </summary>
    private static bool isInitialized = false;
    private static string FILE_NAME = "configversion";
    private static string RES_FILE_EXTENSION = ".bytes";
    private static string CACHE_FILE_EXTENSION = ".data";

    /// <summary>
    /// Save writes here only when running in the editor.
    /// </summary>
    private static String EDITOR_RES_FULLNAME = Path.Combine(Path.Combine(Application.dataPath, "Resources"), FILE_NAME + RES_FILE_EXTENSION);
    /// <summary>
    /// On a device, Save writes this file. Initialize deletes it when the bundled versions are
    /// newer.
    /// </summary>
    private static String CACHE_FULLNAME = Path.Combine(Path.Combine(Application.persistentDataPath, "Data"), FILE_NAME + CACHE_FILE_EXTENSION);

    public ConfigVersion()
    { }

    private static ConfigVersion stringToConfigVersion(string strCv)
    {
        ConfigVersion cConfigVersion = null;
        if (!String.IsNullOrEmpty(strCv))
        {
            cConfigVersion = new ConfigVersion();
            // Expects the text that ToString produces. For example, "12|7" gives GameConfigVersion
            // 12 and ServerConfigVersion 7. Fewer than two non-empty parts throws
            // IndexOutOfRangeException, and a part that is not a number throws FormatException.
            string[] ConfigVertionLines = strCv.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            cConfigVersion.GameConfigVersion = Convert.ToInt32(ConfigVertionLines[0]);
            cConfigVersion.ServerConfigVersion = Convert.ToInt32(ConfigVertionLines[1]);
        }

        return cConfigVersion;
    }

    private static ConfigVersion bytesToConfigVersion(byte[] data)
    {
        if (data == null || data.Length <= 0) return null;

        string resStr = Encoding.UTF8.GetString(data);

        return stringToConfigVersion(resStr);
    }

    //游戏启动时会先将游戏包里面的configversion读出来,然后发给server
    public static void Initialize()
    {
        // The body runs at most once per process because of the static flag.
        if (isInitialized)
        {
            return;
        }
        isInitialized = true;

        byte[] cacheData = MonoSingleton<ResourceLoader>.Instance.LoadConfigFromChache(FILE_NAME);
        byte[] resCacheData = MonoSingleton<ResourceLoader>.Instance.LoadConfigFromResource(FILE_NAME);

        // With no cached file there is nothing to invalidate, so the method stops here.
        if (cacheData == null || cacheData.Length <= 0)
        {
            //未发现缓存版本文件
            return;
        }

        ConfigVersion cacheConfigVersion = bytesToConfigVersion(cacheData);
        ConfigVersion resConfigVersion = bytesToConfigVersion(resCacheData);

        if (cacheConfigVersion == null || resConfigVersion == null)
        {
            return;
        }

        // Example: bundled 5|3 against cached 5|2 gives true because the server field is higher.
        // Equal or lower bundled values keep the cache.
        bool isUpdate = resConfigVersion.GameConfigVersion > cacheConfigVersion.GameConfigVersion ||
                        resConfigVersion.ServerConfigVersion > cacheConfigVersion.ServerConfigVersion;

        if (isUpdate)
        {
            Debug.LogError("删除本地版本文件");
            try
            {
                // A delete failure is logged and not rethrown, so startup continues.
                File.Delete(CACHE_FULLNAME);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
        }
    }

    public void Save()
    {
        // Saves the "game|server" text, which stringToConfigVersion parses back.
        string content = ToString();
        if (Application.isEditor)
        {
            File.WriteAllText(EDITOR_RES_FULLNAME, content);
        }
        else
        {
            File.WriteAllText(CACHE_FULLNAME, content);
        }
    }

    public static ConfigVersion GetConfigVersion()
    {
        // Empty or missing data returns this zero-valued instance. Only an exception during
        // loading or parsing returns null.
        ConfigVersion cConfigVersion = new ConfigVersion();
        try
        {
            byte[] datas = MonoSingleton<ResourceLoader>.Instance.LoadConfig(FILE_NAME);
            if (datas != null && datas.Length > 0)
            {
                string strConfigVersion = Encoding.UTF8.GetString(datas);
                cConfigVersion = stringToConfigVersion(strConfigVersion);
            }
        }
        catch (Exception e)
        {
            LogUtil.LogError(e);
            return null;
        }
        return cConfigVersion;
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;
        var version = obj as ConfigVersion;
        if (version == null)
            return false;
        // Two instances are equal when both version fields match, whatever their identity.
        return version.GameConfigVersion == this.GameConfigVersion && version.ServerConfigVersion == this.ServerConfigVersion;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }


    public override string ToString()
    {
        return string.Format("{0}|{1}", GameConfigVersion, ServerConfigVersion);
    }
}
