/*
 * Keeps the GlobalGameConfig passed to Initialize and forwards game-type validity and icon lookups
 * to it. Initialize must run before any lookup, because the field stays null until then.
 */
using Hawk;
using UnityEngine;

public class GlobalGameController : Singleton<GlobalGameController>
{
    GlobalGameConfig mGlobalGameConfig;

    public void Initialize(GlobalGameConfig globalGameConfig)
    {
        mGlobalGameConfig = globalGameConfig;
    }

    public static bool IsValid(GameType gameType)
    {
        return Instance.mGlobalGameConfig.IsValid(gameType);
    }

    public Sprite GetGameIcon(GameType gameType)
    {
        return mGlobalGameConfig.GetGameIcon(gameType);
    }

    public Sprite GetGameKtIcon(GameType gameType)
    {
        return mGlobalGameConfig.GetGameKtIcon(gameType);
    }
}
