/// <summary>
/// 逃脱 (Unblock Me): 进入游戏场景 (玩法未上线, 场景由游戏自己加载关卡)
/// </summary>
public class UmLevelManager : ILevelManager
{
    private string gameName = "EscapeGame";

    public void playGame(int section, int level)
    {
        HawkSceneManager.LoadSceneAsync(gameName, true, null);
    }
}
