namespace UnrollBall {
	/// <summary>
	/// 格子间的方向: y 向下增加, Up 为 y - 1
	/// </summary>
	public enum Direction {
		Left,
		Right,
		Up,
		Down,
	}
}
