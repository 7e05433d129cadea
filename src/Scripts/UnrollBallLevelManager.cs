/*
 * Supplies UnrollBall levels: the guide level is parsed from a JSON text asset in Resources, and
 * refreshing goes to the live game controller.
 */
using UnityEngine;

public class UnrollBallLevelManager : BaseLevelHelper<UnrollBall.UnrollBallLevel>
{
    public UnrollBallLevelManager(GameType gameType) : base(gameType) { }

    public static UnrollBall.UnrollBallLevel GetGuideLevel()
    {
        string levelName = "UnrollBall_guide_level";
        TextAsset textAsset = (TextAsset)Resources.Load(levelName);

        string jsonText = textAsset.text;
        UnrollBall.UnrollBallLevel level = JsonUtility.FromJson<UnrollBall.UnrollBallLevel>(jsonText);

        return level;
    }

    public override string GetSceneName()
    {
        return "UnrollBallGame";
    }

    /// <summary>
    /// Returns false when no UnrollBallGameController exists to reload the level.
    /// </summary>
    public override bool RefreshLevelData()
    {
        return UnrollBall.UnrollBallGameController.RefreshLevelData();
    }
}
