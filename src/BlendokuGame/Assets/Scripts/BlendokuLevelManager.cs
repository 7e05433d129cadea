/*
 * Starts a chosen level: if the game scene is already active, the controller loads the level in
 * place; otherwise the game scene is loaded asynchronously.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

using Blendoku;

public class BlendokuLevelManager  : ILevelManager
{

    private string gameName = "BlendokuGame";

    public BlendokuLevelManager()
    {

    }

    public void playGame(int section , int level)
    {
        if (SceneManager.GetActiveScene().name == gameName)
        {
            BlendokuController.Instance.LoadLevel(section, level, true);
        }
        else
        {
            HawkSceneManager.LoadSceneAsync(gameName, true, null);
        }

    }
}
