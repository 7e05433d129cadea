namespace UnrollBall {
	/// <summary>
	/// 方块的类型, 数值存在关卡数据里 (0 为空格); 线条图 itemSprites[值 - 1]
	/// Ray 为起点终点的半截线, 指向相邻的格子; RayUp/RayDown 即 RayTop/RayBottom
	/// </summary>
	public enum ItemType {
		PlaceHolder = 1,
		CircleLeftTop,
		CircleLeftBottom,
		CircleRightTop,
		CircleRightBottom,
		LineVertical,
		LineHorizontal,
		RayLeft,
		RayRight,
		RayTop,
		RayBottom,
		RayUp = RayTop,
		RayDown = RayBottom,
		CircleLeftTopDouble,
		CircleLeftBottomDouble,
		CircleRightTopDouble,
		CircleRightBottomDouble,
		RayUpDouble,
		RayDownDouble,
		RayLeftDouble,
		RayRightDouble,
	}
}
