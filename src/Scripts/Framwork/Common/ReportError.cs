/*
 * Logs reported errors with a [ReportError] prefix. It uses Debug.LogError after Initialize(true),
 * and LogUtil otherwise, including before Initialize has run.
 */
using Hawk;
using UnityEngine;

/// <summary>
/// 错误上报: 调试模式下直接输出, 否则按日志开关输出
/// </summary>
public class ReportError : Singleton<ReportError>
{
    private bool debug;

    private ReportError()
    {
    }

    public void Initialize(bool debug)
    {
        this.debug = debug;
    }

    public static void Report(string error)
    {
        if (Instance.debug)
        {
            Debug.LogError("[ReportError]" + error);
        }
        else
        {
            LogUtil.LogError("[ReportError]" + error);
        }
    }
}
