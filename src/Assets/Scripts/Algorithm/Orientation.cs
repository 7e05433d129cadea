//滑块的方向：水平的滑块只能左右移动，垂直的滑块只能上下移动
public enum Orientation
{
    /// <summary>
    /// Block steps its cells by Vector2Imp.Right for this value and by Vector2Imp.Down otherwise.
    /// </summary>
    Horizontal,
    Vertical
}
