/*
 * Inspector asset, created from the Tools menu, that holds launch settings: the GlobalGameConfig
 * of enabled game types, log and test-server switches, the channel, and the HTTP timeout and
 * download limits.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Tools/GameLauncherConfig")]
public class GameLauncherConfig : ScriptableObject
{
    [SerializeField]
    [Header("客户端游戏开关，很重要，必须检查")]
    public GlobalGameConfig globalGameConfig;

    [Header("Manager 日志开关")]
    [SerializeField]
    public bool useLog = true;

    public bool devMode = true;

    [Header("True 测试服")]
    [SerializeField]
    public bool isTest = true;

    [SerializeField]
    [Header("渠道版本 Ac/Official")]
    public enGameChannel gameChannel = enGameChannel.Official;

    /// <summary>
    /// Range limits only the Inspector slider. Values assigned in code are not clamped.
    /// </summary>
    [SerializeField]
    [Header("Http TimeOut")]
    [Range(1, 20)]
    public int httpTimeOut = 3;

    [SerializeField]
    [Range(3, 20)]
    [Header("同时下载数量")]
    public int maxDownloads = 3;

    [SerializeField]
    [Range(3, 15)]
    [Header("下载错误重试次数")]
    public int maxErrorDownloads = 3;
}
