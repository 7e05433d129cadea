/// <summary>
/// 框架日志, 与 LogUtil 同一开关
/// </summary>
public static class HawkLog
{
    /// <summary>
    /// Both methods forward unchanged to LogUtil, so LogUtil's output switch governs them too.
    /// </summary>
    public static void Log(object msg, UnityEngine.Object context = null)
    {
        LogUtil.Log(msg, context);
    }

    public static void LogError(object msg, UnityEngine.Object context = null)
    {
        LogUtil.LogError(msg, context);
    }
}
