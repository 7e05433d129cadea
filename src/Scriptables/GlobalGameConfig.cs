/*
 * Inspector-edited list of per-game-type entries, each with two icons and an on/off switch.
 * GlobalGameConfig answers validity and icon lookups by scanning this list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameTypeConfig
{
    [SerializeField]
    public GameType gameType;

    [SerializeField]
    public Sprite icon;
    [SerializeField]
    public Sprite ktIcon;

    [SerializeField]
    public bool isOn = false;

}

[CreateAssetMenu(menuName = "Tools/GlobalGameConfig")]
public class GlobalGameConfig : ScriptableObject
{

    [SerializeField]
    private List<GameTypeConfig> gameTypeConfigs;

    public bool IsValid(GameType gameType)
    {
        foreach (var _config in this.gameTypeConfigs)
        {
            // A game type is valid only if an entry for it has isOn set. With duplicate entries
            // any enabled one counts, while the icon lookups use the first matching entry.
            if (_config.gameType == gameType && _config.isOn) return true;
        }
        return false;
    }

    GameTypeConfig getGameTypeConfig(GameType gameType)
    {
        foreach (var _config in this.gameTypeConfigs)
        {
            if (_config.gameType == gameType) return _config;
        }
        // Returns null when the type has no entry, and the icon getters turn that into a null
        // Sprite.
        return null;
    }

    public Sprite GetGameIcon(GameType gameType)
    {
        GameTypeConfig _gameConfig = getGameTypeConfig(gameType);
        if (_gameConfig != null)
        {
            return _gameConfig.icon;
        }
        return null;
    }

    public Sprite GetGameKtIcon(GameType gameType)
    {
        GameTypeConfig _gameConfig = getGameTypeConfig(gameType);
        if (_gameConfig != null)
        {
            return _gameConfig.ktIcon;
        }
        return null;
    }
}
