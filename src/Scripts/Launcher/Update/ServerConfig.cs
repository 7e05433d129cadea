/*
 * Loads ServerData from the pb_data config, trying the cache first and then the bundled resource,
 * and hands the result, which may be null, to a callback.
 */
using System;

/// <summary>
/// 云端配置: 读取更新时缓存的配置 (PatchManager 写入), 没有缓存时读包内默认配置
/// </summary>
public class ServerConfig : MonoSingleton<ServerConfig>
{
    public const string PB_DATA_NAME = "pb_data";

    public ServerData ServerData { get; private set; }

    public ServerData GetServerData()
    {
        return ServerData;
    }

    public void Initialize(bool isTest, Action<ServerData> onInitialized, bool useLog = false)
    {
        ServerData = null;
        // A missing or unreadable file leaves ServerData null; the error is logged and the
        // callback still runs.
        try
        {
            byte[] data = MonoSingleton<ResourceLoader>.Instance.LoadConfig(PB_DATA_NAME);
            if (data != null && data.Length > 0)
            {
                ServerData = ProtobufHelper.DeserializeObject<ServerData>(data);
            }
        }
        catch (Exception e)
        {
            LogUtil.LogError("ServerConfig load failure:" + e);
        }
        if (useLog)
        {
            // isTest is used only in this log line, and the version shows -1 when nothing loaded.
            LogUtil.Log(string.Format("[ServerConfig] isTest:{0} version:{1}", isTest, ServerData == null ? -1 : ServerData.version));
        }
        onInitialized(ServerData);
    }
}
