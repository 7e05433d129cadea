/// <summary>
/// 数独: 进入游戏场景 (数独玩法未上线, 场景由游戏自己加载关卡)
/// </summary>
public class SudokuLevelManager : ILevelManager
{
    private string gameName = "SudokuGame";

    public void playGame(int section, int level)
    {
        HawkSceneManager.LoadSceneAsync(gameName, true, null);
    }
}
