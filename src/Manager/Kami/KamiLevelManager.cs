/*
 * Level helper for compressed Kami levels; it names the Kami game scene and reloads level data
 * through BaseGameController.
 */
using Kami;

public class KamiLevelManager : BaseLevelHelper<KamiLevelZip>
{
    public KamiLevelManager(GameType gameType):base(gameType)
    {
        
    }

    public override string GetSceneName()
    {
        return "KamiGame";
    }

    public override bool RefreshLevelData()
    {
        return BaseGameController.RefreshLevelData();
    }
}
