namespace Plumber
{
    /// <summary>
    /// 水管颜色: 1,2 为水源的基础色, 多种基础色的水流汇合后按位混合 (3 = 1|2), 混合色只用于终点
    /// </summary>
    public enum EColor
    {
        White = 0,
        Red = 1,
        Blue = 2,
        Purple = Red | Blue,
    }

    /// <summary>
    /// 方向, 数值与管道朝向一致: 上0 右1 下2 左3 (顺时针)
    /// </summary>
    public enum EDirection
    {
        North = 0,
        East = 1,
        South = 2,
        West = 3,
    }

    /// <summary>
    /// 管道类型: 普通, 起点(水源), 终点
    /// </summary>
    public enum EPipeType
    {
        Normal,
        First,
        Last,
    }

    /// <summary>
    /// 关卡编辑器的状态: 编辑 -> 检查通过(Mixed) -> 可打乱/保存(Save)
    /// </summary>
    public enum EEditorState
    {
        None,
        Edit,
        Mixed,
        Save,
    }
}
