namespace Kami
{
    /// <summary>
    /// 玩一个关卡数据为 T 的游戏: 设置关卡, 重置, 提示, 撤销
    /// </summary>
    public interface IGame<T>
    {
        /// <summary>
        /// T fixes the level format, so each game binds its own level type.
        /// </summary>
        void SetLevelData(T level);

        void ResetGame();

        void ShowGameHint();

        void Undo();
    }
}
