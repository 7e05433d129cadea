/*
 * Wraps Unity's Debug logging so that messages print only in a test client or when logging has
 * been switched on. The switch is read once at startup from a PlayerPrefs flag or from a log.bin
 * file under persistentDataPath, and isLogOn changes it and stores the flag.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Log工具
/// </summary>
public class LogUtil
{
    public LogUtil() { }

    private static bool showLog;

    static LogUtil()
    {
        // Either source turns logging on, so the file alone enables it without touching
        // PlayerPrefs.
        showLog = PlayerPrefs.GetInt("test_log", 0) == 1 || File.Exists(Path.Combine(Application.persistentDataPath, "log.bin"));
    }

    public static bool isLogOn
    {
        get { return showLog; }
        set
        {
            // Stored so the choice survives restarts, but the log.bin file still turns logging on
            // at the next start even after setting false.
            PlayerPrefs.SetInt("test_log", value ? 1 : 0);
            showLog = value;
        }
    }

    /// <summary>
    /// 输出通用日志
    /// </summary>
    /// <param name="msg"></param>
    public static void Log(object msg)
    {
        if (ClientVersion.IsTestClient || showLog)
        {
            Debug.Log(msg);
        }
    }

    /// <summary>
    /// 输出通用日志
    /// </summary>
    /// <param name="msg"></param>
    public static void Log(object msg, UnityEngine.Object context)
    {
        if (ClientVersion.IsTestClient || showLog)
        {
            Debug.Log(msg, context);
        }
    }


    /// <summary>
    /// 输出错误日志
    /// </summary>
    /// <param name="msg"></param>
    public static void LogError(object msg)
    {
        // Errors are gated like ordinary logs, so a non-test client without the switch drops them
        // too.
        if (ClientVersion.IsTestClient || showLog)
        {
            Debug.LogError(msg);
        }
    }

    /// <summary>
    /// 输出错误日志
    /// </summary>
    /// <param name="msg"></param>
    public static void LogError(object msg, UnityEngine.Object context)
    {
        if (ClientVersion.IsTestClient || showLog)
        {
            Debug.LogError(msg, context);
        }
    }

    /// <summary>
    /// 输出警告日志
    /// </summary>
    /// <param name="msg"></param>
    public static void LogWarning(object msg)
    {
        if (ClientVersion.IsTestClient || showLog)
        {
            Debug.LogWarning(msg);
        }
    }

    /// <summary>
    /// 输出异常日志
    /// </summary>
    /// <param name="msg"></param>
    public static void LogException(System.Exception msg)
    {
        if (ClientVersion.IsTestClient || showLog)
        {
            Debug.LogException(msg);
        }
    }
}
