namespace Blendoku
{
    /// <summary>
    /// 格子类型: ANSWER 答题区的格子, SELECT 选色区的格子
    /// </summary>
    public enum ItemType
    {
        ANSWER,
        SELECT
    }
}
