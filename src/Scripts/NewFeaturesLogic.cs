/*
 * Shows a one-time toast after an app upgrade, outside a game scene, naming games that were never
 * shown as new and have no completed levels. NeedShow requires the upgrade flag, a stored version
 * different from Application.version and a non-empty list. Show stores the current version before
 * toasting, so later calls on the same version return false.
 */
using System.Collections.Generic;
using Hawk;
using UnityEngine;

/// <summary>
/// 新功能提示: 升级到新版本后首次回到首页时, 提示还没玩过的新游戏
/// </summary>
public class NewFeaturesLogic : BaseMonoSingleton<NewFeaturesLogic>, IDiaplayDialog
{
    private const string KEY_SHOWN_VERSION = "KEY_NEW_FEATURES_SHOWN_VERSION";

    public bool NeedShow()
    {
        return ClientVersion.IsUpgrade && !HawkSceneManager.IsGame()
            && HPrefs.GetValue<string>(KEY_SHOWN_VERSION, string.Empty) != Application.version
            && GetNewGameNames().Count > 0;
    }

    public bool Show()
    {
        if (!NeedShow())
        {
            return false;
        }
        HPrefs.SetValue<string>(KEY_SHOWN_VERSION, Application.version);
        Toast.showToast(string.Join(", ", GetNewGameNames()));
        return true;
    }

    private List<string> GetNewGameNames()
    {
        List<string> names = new List<string>();
        foreach (ResponseGameInfo game in GameConfig.GetGames())
        {
            // A game counts only if its new-game flag is unset and it has zero completed levels;
            // nothing here marks it shown.
            if (!GameData.IsNewGameShown(game.EGameType) && GameData.GetAllCompletedLevelsCount(game.EGameType) == 0)
            {
                names.Add(game.GetName());
            }
        }
        return names;
    }
}
