/*
 * Opens the home view and loads its list of game info from GameConfig.GetGames during
 * construction.
 */
using System.Collections.Generic;
using Hawk;


public class HomeContext : BaseContext
{
    public List<ResponseGameInfo> gameInfos;
    public HomeContext() : base(UIType.HomeView)
    {
        InitGameInfo();
    }

    /// <summary>
    /// 首页界面不应该调插件，区分哪些游戏类型应该从哪取得配置数据
    /// </summary>
    private void InitGameInfo()
    {
        gameInfos = GameConfig.GetGames();
    }
}
