/// <summary>
/// 游戏类型, 名称与服务器下发的游戏类型字符串一致
/// </summary>
public enum GameType
{
    /// <summary>
    /// UNKNOW has value 0, so an unset GameType field reads as UNKNOW.
    /// </summary>
    UNKNOW,
    FLOW,
    TANGRAM,
    PLUMBER,
    ESCAPE,
    UNROLLBALL,
    BLOCKS,
    ONESTROKE,
    FILL,
    NUMBERLINK,
    BLENDOKU,
    DOTLINE,
    SUDOKU,
    KAMI,
}
