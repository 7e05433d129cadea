/*
 * Starts a Plumber level. If the Plumber scene is active it loads the level directly; otherwise it
 * loads that scene asynchronously, without passing section or level.
 */
using UnityEngine.SceneManagement;

/// <summary>
/// 水管游戏的关卡管理: 游戏场景已打开时直接加载关卡, 否则加载游戏场景 (场景中的 LevelGenerator 启动时加载当前关卡)
/// </summary>
public class PlumberLevelManager : ILevelManager
{
    private string sceneName = "PlumberGame";

    public void playGame(int section, int level)
    {
        if (SceneManager.GetActiveScene().name == sceneName)
        {
            MonoSingleton<Plumber.LevelGenerator>.Instance.LoadLevel(section, level);
        }
        else
        {
            HawkSceneManager.LoadSceneAsync(sceneName, true, null);
        }
    }
}
