/*
 * Loads Flow levels and starts play. A section's level text is read once, split into one Graph per
 * non-empty line and cached, and getLevel clamps the index and returns the cached graph after
 * reset(). playGame reloads the board in place when the play scene is active, and otherwise loads
 * that scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FlowLevelManager : ILevelManager {
    private string sceneName = "FlowGamePlay";

    private static Dictionary<int, List<Graph>> levelData = new Dictionary<int, List<Graph>>();

    public void playGame(int section, int level) {
        if (SceneManager.GetActiveScene().name == sceneName) {
            FlowGameController.Instance.reloadData();
        } else {
            HawkSceneManager.LoadSceneAsync(sceneName);
        }
    }

    public static Graph getLevel(int section, int index) {
        if (!levelData.ContainsKey(section)) {
            levelData.Add(section, FlowLevelManager.loadData(section));
        }
        // An index past the end falls back to the last level: with 20 levels, index 25 gives 19.
        if (index >= levelData[section].Count) {
            index = levelData[section].Count - 1;
        }
        return levelData[section][index].reset();
    }

    private static List<Graph> loadData(int section) {
        var contents = Hawk.GameConfig.GetSectionStr(GameType.FLOW, section);
        var split = contents.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        var list = new List<Graph>();
        foreach (var item in split) {
            list.Add(Graph.fromString(item));
        }
        return list;
    }
}
