/// <summary>
/// 方块的朝向: Horizontal 沿列方向 (y) 摆放, Vertical 沿行方向 (x) 摆放
/// </summary>
public enum Orientation
{
    Horizontal,
    Vertical
}
