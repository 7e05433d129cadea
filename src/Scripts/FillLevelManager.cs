/// <summary>
/// FILL（一笔填满）的关卡管理：加载游戏场景，场景里的游戏读取 LevelManager 的当前关卡
/// </summary>
public class FillLevelManager : ILevelManager
{
    private string sceneName = "FillGame";

    public void playGame(int section, int level)
    {
        // Loads the FillGame scene asynchronously on each call, without first trying to refresh an
        // open scene as BaseLevelHelper does.
        HawkSceneManager.LoadSceneAsync(sceneName, true, null);
    }
}
