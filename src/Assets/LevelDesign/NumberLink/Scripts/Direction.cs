/*
 * Declares four directions, numbered 0 to 3 in left, right, top, bottom order.
 */
namespace NumberLink
{
    //数字连线的方向，值用作 NumberValue.values 的下标
    public enum Direction
    {
        Left = 0,
        Right = 1,
        Top = 2,
        Bottom = 3
    }
}
