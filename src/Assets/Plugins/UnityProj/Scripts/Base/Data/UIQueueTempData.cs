/*
 * Static holding area for things waiting to be shown in the UI: unlocked game names kept in
 * arrival order without repeats, and a queue of experience changes. The contents are not saved and
 * are shared by all callers.
 */
using System.Collections.Generic;

/// <summary>
/// 经验变化记录(结算界面展示用)
/// </summary>
public class PlayerExpValueChangee
{
    public long BeforeValue;
    public long AfterValue;
    public int CurrentLevel;
    public int OldCoin;
}

/// <summary>
/// 等待界面展示的临时数据: 游戏中解锁的新游戏、经验变化
/// </summary>
public static class UIQueueTempData
{
    private static readonly List<string> waitUnlockGames = new List<string>();

    public static Queue<PlayerExpValueChangee> PlayerExpQueue = new Queue<PlayerExpValueChangee>();

    public static void AddUnlockGame(string game)
    {
        // Repeats are ignored, so each waiting game is shown once.
        if (!waitUnlockGames.Contains(game))
        {
            waitUnlockGames.Add(game);
        }
    }

    public static bool HasWaitShowUnlockGame()
    {
        return waitUnlockGames.Count > 0;
    }

    /// <summary>
    /// 取出下一个等待展示的新游戏
    /// </summary>
    public static string GetWaitUnlockGame()
    {
        if (waitUnlockGames.Count == 0)
        {
            return null;
        }
        string game = waitUnlockGames[0];
        // Taking index 0 returns names in the order AddUnlockGame received them.
        waitUnlockGames.RemoveAt(0);
        return game;
    }

    /// <summary>
    /// 取出指定游戏(不再等待)
    /// </summary>
    public static string GetWaitUnlockGameByGameType(GameType gameType)
    {
        // The name is returned whether or not it was waiting; it comes from the enum's ToString,
        // so it removes only an entry added with exactly that text.
        string game = gameType.ToString();
        waitUnlockGames.Remove(game);
        return game;
    }
}
