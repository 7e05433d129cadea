/// <summary>
/// 客户端版本信息: 是否测试包, 以及本次启动是否由旧版本升级而来
/// </summary>
public static class ClientVersion
{
    private static bool isUpgrade;
    private static string upgradeFrom;
    private static string upgradeTo;

    public static bool IsTestClient { get; set; }

    /// <summary>
    /// 本次启动是否由旧版本升级而来 (新安装不算)
    /// </summary>
    public static bool IsUpgrade
    {
        // A set flag with a null or empty source version still reads as no upgrade:
        // SetUpgrade(true, null, x) leaves IsUpgrade false.
        get { return isUpgrade && !string.IsNullOrEmpty(upgradeFrom); }
    }

    /// <summary>
    /// Each call overwrites all three fields and logs them. Before any call, IsUpgrade is false
    /// because isUpgrade starts false.
    /// </summary>
    public static void SetUpgrade(bool upgrade, string fromVersion, string toVersion)
    {
        isUpgrade = upgrade;
        upgradeFrom = fromVersion;
        upgradeTo = toVersion;
        LogUtil.Log(string.Format("upgrade {0}: {1} -> {2}", isUpgrade, upgradeFrom, upgradeTo));
    }
}
