/*
 * Debug panel labels for the server and the dev mode. SetDevMode also sets the static
 * OpenAllLevels flag, which other code can read without a DebugView instance.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 测试包的调试面板: 显示服务器与开发模式, 开发模式下开放全部关卡
/// </summary>
public class DebugView : MonoBehaviour
{
    public static bool OpenAllLevels;

    [SerializeField]
    private Text txtServer;
    [SerializeField]
    private Text txtMode;

    public void SetTestServer(bool isTest)
    {
        txtServer.text = isTest ? "test server" : "online server";
    }

    public void SetDevMode(bool devMode)
    {
        OpenAllLevels = devMode;
        txtMode.text = devMode ? "dev mode: all levels open" : string.Empty;
    }
}
