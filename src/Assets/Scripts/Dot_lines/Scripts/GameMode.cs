namespace DotLine
{
    /// <summary>
    /// 玩法, 数值即关卡数据里的 m 和编辑器下拉框的顺序: 经典, 镜像, 拼图
    /// </summary>
    public enum GameMode
    {
        Classic = 0,
        //镜像: 每条线有一条上下对称的镜像线, 跟着一起变
        Mirror = 1,
        //拼图: 两组颜色的线, 双击切换可以拖动的一组
        Puzzle = 2,
    }
}
