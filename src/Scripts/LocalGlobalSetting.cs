/*
 * Holds constants shared across the game: scene and layer names, timing values, store, share and
 * social page addresses, and lookup tables. The tables map a game type, reward key or section name
 * to display data. They are static readonly, so the dictionary references cannot be swapped, but
 * their entries can still change.
 */
using System.Collections.Generic;
using Blendoku;
using UnityEngine;
public class LocalGlobalSetting
{
    #region Scenes
    /// <summary>
    /// Scenes load by name, as in playNextLevel with SCENE_HOME, so these strings must match scene
    /// names in the build.
    /// </summary>
    public const string SCENE_HOME = "Home";
    public const string SCENE_LAUNCHER = "GameLauncher";
    public const string SCENE_LOADING = "Loading";
    #endregion
    #region Layers
    public const string LAYER_FORWARD_UI = "ForwardUI";
    public const string DIALOG_UI = "DialogUI";
    #endregion
    public const double HALF_OFF_OVERTIME = 3600;
    /// <summary>
    /// 900 seconds. DiscountLogic uses it both as the minimum online time today and as the minimum
    /// gap since the last showing.
    /// </summary>
    public const int DISCOUNT_INTERVAL_TIME = 15 * 60;//秒
    /// <summary>
    /// Also 900 seconds, held apart from the discount interval.
    /// </summary>
    public const int RATEUS_INTERVAL_TIME = 15 * 60;//秒
    /// <summary>
    /// These properties return the same fixed string on every read.
    /// </summary>
    public static string RATEUS_URL
    {
        get
        {
            return "https://play.google.com/store/apps/details?id=com.example.puzzlebox.puzzles";
        }
    }
    public static string SHARE_URL
    {
        get
        {
            return "http://www.puzzle-studio.example/to/puzzlebox";
        }
    }
    public static string FACEBOOK_URL
    {
        get
        {
            return "https://www.facebook.com/puzzlebox.example";
        }
    }
    /// <summary>
    /// Holds one entry per game type, each with a name string, a colour parsed from a hex string
    /// and a second name string. A type missing here would make indexer lookups throw
    /// KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<GameType, GameTypeVewData> UIGameInfo = new Dictionary<GameType, GameTypeVewData>()
    {
        {GameType.FLOW,new GameTypeVewData("connect",ColorUtil.HexToColor("55c052ff"),"katong-connect")},
        {GameType.TANGRAM,new GameTypeVewData("tangram",ColorUtil.HexToColor("e6477fff"),"katong-tangram")},
        {GameType.PLUMBER,new GameTypeVewData("plumber",ColorUtil.HexToColor("ec8349ff"),"katong-plumber")},
        {GameType.ESCAPE,new GameTypeVewData("escape",ColorUtil.HexToColor("1eb4d4ff"),"katong-escape")},
        {GameType.UNROLLBALL,new GameTypeVewData("rolling-ball",ColorUtil.HexToColor("dd58ccff"),"katong-rolling-ball")},
        {GameType.BLOCKS,new GameTypeVewData("blocks",ColorUtil.HexToColor("f2b512ff"),"katong-blocks")},
        {GameType.ONESTROKE,new GameTypeVewData("onestroke",ColorUtil.HexToColor("a24ed2ff"),"katong-onestroke")},
        {GameType.FILL,new GameTypeVewData("fill",ColorUtil.HexToColor("f165a0ff"),"katong-fill")},
        {GameType.NUMBERLINK,new GameTypeVewData("number-link",ColorUtil.HexToColor("646fdfff"),"katong-number-link")},
        {GameType.BLENDOKU,new GameTypeVewData("huedoku",ColorUtil.HexToColor("99c835ff"),"katong-huedoku")},
        {GameType.DOTLINE,new GameTypeVewData("waveline",ColorUtil.HexToColor("27b491ff"),"katong-waveline")},
        {GameType.SUDOKU,new GameTypeVewData("sudoku",ColorUtil.HexToColor("725dcbff"),"katong-sudoku")},
        {GameType.KAMI,new GameTypeVewData("kami",ColorUtil.HexToColor("4194dbff"),"katong-kami")}
    };

    /// <summary>
    /// Maps reward keys to icon names. coin3 appears only here, not in UIRewardsBigIco, so a
    /// big-icon lookup for it fails.
    /// </summary>
    public static readonly Dictionary<string, string> UIRewardsIco = new Dictionary<string, string>(){
        {"coin0","gift-coins-1"},
        {"coin1","gift-coins-2"},
        {"coin2","gift-coins-3"},
        {"coin3","commodity3"},
        {"halfOff","gift-free50"},
        {"oneMore","gift-palyagain-coins"},
        {"xp","gift-xp"}
    };
    public static readonly Dictionary<string, string> UIRewardsBigIco = new Dictionary<string, string>(){
        {"coin0","gift-big-coins-1"},
        {"coin1","gift-big-coins-2"},
        {"coin2","gift-big-coins-3"},
        {"halfOff","gift-big-free50"},
        {"oneMore","gift-big-palyagain-coins"},
        {"xp","gift-big-xp"}
    };
    /// <summary>
    /// Keys combine a tier word with an index from 0 to 2, giving five tiers times three, or 15
    /// entries. Lookups must match case and spacing exactly.
    /// </summary>
    public static readonly Dictionary<string, Color> sectionItemColor = new Dictionary<string, Color>(){
        {"NOVICE 0",ColorUtil.HexToColor("10c974ff")},
        {"NOVICE 1",ColorUtil.HexToColor("9ad122ff")},
        {"NOVICE 2",ColorUtil.HexToColor("2cd9aeff")},

        {"REGULAR 0",ColorUtil.HexToColor("287edfff")},
        {"REGULAR 1",ColorUtil.HexToColor("05aacdff")},
        {"REGULAR 2",ColorUtil.HexToColor("3fdbeeff")},

        {"ADVANCED 0",ColorUtil.HexToColor("f7ba00ff")},
        {"ADVANCED 1",ColorUtil.HexToColor("f38112ff")},
        {"ADVANCED 2",ColorUtil.HexToColor("fa6f68ff")},

        {"EXPERT 0",ColorUtil.HexToColor("ac2de8ff")},
        {"EXPERT 1",ColorUtil.HexToColor("c42298ff")},
        {"EXPERT 2",ColorUtil.HexToColor("f36ec9ff")},

        {"MASTER 0",ColorUtil.HexToColor("d63154ff")},
        {"MASTER 1",ColorUtil.HexToColor("c35f33ff")},
        {"MASTER 2",ColorUtil.HexToColor("9b4242ff")}
    };
}
