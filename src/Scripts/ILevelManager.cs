/// <summary>
/// 各游戏的关卡管理: 进入指定章节的关卡
/// </summary>
public interface ILevelManager
{
    void playGame(int section, int level);
}

/// <summary>
/// 关卡设计工具的关卡数据(浏览/删除/调整顺序)
/// </summary>
public interface ILevelDataHelper
{
    int GetLevelCount();

    void DeleteLevel(int index);

    void ChangeLevelOrder(int currentIndex, int newIndex);
}
