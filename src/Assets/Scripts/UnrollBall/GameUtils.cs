/*
 * Static helpers for a grid path puzzle in which x grows to the right and y grows downward, so Up
 * lowers y. Rays are end pieces opening one way, lines run straight, and circles are corners
 * opening toward the two sides in their name. DetermineItemType picks the piece a path needs from
 * its neighbours, FindNextPointByType follows a piece from the cell the path came from, and
 * IsStartPointConnected checks that a start ray meets a piece opening back toward it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace UnrollBall {
	public class GameUtils {

		public static Point FindNextPoint(Point position, Direction direction) {
			switch(direction) {
				case Direction.Left:
					return new Point(position.x - 1, position.y);
				case Direction.Right:
					return new Point(position.x + 1, position.y);
				case Direction.Up:
					return new Point(position.x, position.y - 1);
				case Direction.Down:
				default:
					return new Point(position.x, position.y + 1);
			}
		}

		/// <summary>
		/// Picks a random ray among those pointing at a cell still on the board, so a start in a
		/// corner gets one of two choices. With size 1 none qualify and indexing the empty list
		/// throws.
		/// </summary>
		public static ItemType GenerateItemTypeForStart(Point point, int size) {
			List<ItemType> result = new List<ItemType>();
			if(point.x > 0) {
				result.Add(ItemType.RayLeft);
			}
			if(point.x < size - 1) {
				result.Add(ItemType.RayRight);
			}
			if(point.y > 0) {
				result.Add(ItemType.RayTop);
			}
			if(point.y < size - 1) {
				result.Add(ItemType.RayBottom);
			}
			int index = Random.Range(0, result.Count);
			return result[index];
		}

		public static bool IsPointNext(Point point, Point other) {
			// True only for orthogonal neighbours one cell apart; diagonal and identical points
			// give false.
			if((point.x == other.x && Mathf.Abs(point.y - other.y) == 1) || point.y == other.y && Mathf.Abs(point.x - other.x) == 1) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// With both neighbours, equal x or equal y between them means a straight line; otherwise
		/// it is a corner chosen by where the next point lies. Example: prev (0,0), point (1,0),
		/// next (1,1) gives CircleLeftBottom, opening left to prev and down to next. With one
		/// neighbour it falls back to a ray toward it, and with none it throws.
		/// </summary>
		public static ItemType DetermineItemType(Point point, Point prevPoint, Point nextPoint) {
			if(prevPoint != null && nextPoint != null) {
				int diffPrevX = nextPoint.x - prevPoint.x;
				int diffPrevY = nextPoint.y - prevPoint.y;
				if(diffPrevX == 0) {
					return ItemType.LineVertical;
				}
				else if(diffPrevY == 0) {
					return ItemType.LineHorizontal;
				}

				//In this case, we can only be dealing with circles
				int diffNextX = nextPoint.x - point.x;
				int diffNextY = nextPoint.y - point.y;
				if(diffPrevX > 0) {
					if(diffPrevY > 0) {
						if(diffNextX == 0) {
							return ItemType.CircleLeftBottom;
						}
						else {
							return ItemType.CircleRightTop;
						}

					}
					else {
						if(diffNextX == 0) {
							return ItemType.CircleLeftTop;
						}
						else {
							return ItemType.CircleRightBottom;
						}
					}
				}
				else {
					if(diffPrevY > 0) {
						if(diffNextX == 0) {
							return ItemType.CircleRightBottom;
						}
						else {
							return ItemType.CircleLeftTop;
						}
					}
					else {
						if(diffNextX == 0) {
							return ItemType.CircleRightTop;
						}
						else {
							return ItemType.CircleLeftBottom;
						}
					}
				}
			}
			else if(prevPoint != null) {
				return DetermineItemType(point, prevPoint);
			}
			else if(nextPoint != null) {
				return DetermineItemType(point, nextPoint);
			}

			throw new UnityException("Bad argument!");
		}

		public static ItemType DetermineItemType(Point point, Point nextPoint) {
			// The ray points from point toward nextPoint; identical points fall through to
			// RayBottom.
			int diffX = point.x - nextPoint.x;
			int diffY = point.y - nextPoint.y;
			if(diffX > 0) {
				return ItemType.RayLeft;
			}
			else if(diffX < 0) {
				return ItemType.RayRight;
			}
			else if(diffY > 0) {
				return ItemType.RayTop;
			}
			else {
				return ItemType.RayBottom;
			}
		}

		private static ItemType[] itemTypeArray = new ItemType[] {
			ItemType.CircleLeftBottom,
			ItemType.CircleLeftTop,
			ItemType.CircleRightBottom,
			ItemType.CircleRightTop,
			ItemType.LineVertical,
			ItemType.LineHorizontal,
		};

		/// <summary>
		/// Draws only path pieces; rays and PlaceHolder are never returned.
		/// </summary>
		public static ItemType RandomItemType() {
			int index = Random.Range(0, itemTypeArray.Length);
			return itemTypeArray[index];
		}

		/// <summary>
		/// The same reference, including both null, counts as equal; otherwise start, end, items
		/// and locked must all match element by element in order.
		/// </summary>
		public static bool IsSameLevel(UnrollBallLevel level, UnrollBallLevel other) {
			if(level == other) {
				return true;
			}

			if(level == null || other == null) {
				return false;
			}

			if(!level.start.Equals(other.start) || !level.end.Equals(other.end)) {
				return false;
			}

			if(!level.items.SequenceEqual(other.items)) {
				return false;
			}

			if(!level.locked.SequenceEqual(other.locked)) {
				return false;
			}

			return true;
		}

		public static ItemType GetTypeByValue(int value) {
			// Enum.ToObject accepts values with no named member, so an out-of-range value gives an
			// unnamed ItemType rather than failing.
			return (ItemType)System.Enum.ToObject( typeof( ItemType ), value );
		}

		/// <summary>
		/// Follows a piece entered from prevPoint: lines keep the direction of travel, while
		/// corners leave sideways when entered vertically (diffX 0) and vertically otherwise.
		/// Example: CircleLeftTop entered from the cell above leaves to the left. Without prevPoint
		/// the piece is treated as a ray, and types with no rule give null.
		/// </summary>
		public static Point FindNextPointByType(Point point, Point prevPoint, ItemType type) {
			if(prevPoint == null) {
				return FindNextPointByType(point, type);
			}
			int diffX = point.x - prevPoint.x;
			int diffY = point.y - prevPoint.y;
			switch(type) {
				case ItemType.LineVertical:
					if(diffY > 0) {
                        return new Point(point.x, point.y + 1);
                    }
					else {
                        return new Point(point.x, point.y - 1);
                    }
				case ItemType.LineHorizontal:
					if(diffX > 0) {
                        return new Point(point.x + 1, point.y);
                    }
					else {
                        return new Point(point.x - 1, point.y);
                    }
				case ItemType.CircleLeftTop:
					if(diffX == 0) {
                        return new Point(point.x - 1, point.y);
					}
					else {
                        return new Point(point.x, point.y - 1);
                    }
				case ItemType.CircleLeftBottom:
					if(diffX == 0) {
                        return new Point(point.x - 1, point.y);
					}
					else {

                        return new Point(point.x, point.y + 1);

                    }
				case ItemType.CircleRightTop:
					if(diffX == 0) {
                        return new Point(point.x + 1, point.y);
					}
					else {
                        return new Point(point.x, point.y - 1);
					}
				case ItemType.CircleRightBottom:
					if(diffX == 0) {
                        return new Point(point.x + 1, point.y);
					}
					else {
                        return new Point(point.x, point.y + 1);
					}
				default:
					return null;
			}
		}

		public static Point FindNextPointByType(Point point, ItemType type) {
			switch(type) {
				case ItemType.RayTop:
                    return new Point(point.x, point.y - 1);
				case ItemType.RayBottom:
                    return new Point(point.x, point.y + 1);
				case ItemType.RayLeft:
                    return new Point(point.x - 1, point.y);
				case ItemType.RayRight:
                    return new Point(point.x + 1, point.y);
				default:
					return null;
			}
		}

		/// <summary>
		/// Only the two types decide: the piece after a ray must open back toward it. Example:
		/// RayLeft needs a piece opening right, so LineHorizontal, CircleRightTop or
		/// CircleRightBottom.
		/// </summary>
		public static bool IsStartPointConnected(Point point, ItemType type, Point nextPoint, ItemType nextType) {
			switch(type) {
				case ItemType.RayLeft:
					switch(nextType) {
						case ItemType.LineHorizontal:
						case ItemType.CircleRightTop:
						case ItemType.CircleRightBottom:
							return true;
					}
					break;
				case ItemType.RayRight:
					switch(nextType) {
						case ItemType.LineHorizontal:
						case ItemType.CircleLeftTop:
						case ItemType.CircleLeftBottom:
							return true;
					}
					break;
				case ItemType.RayTop:
					switch(nextType) {
						case ItemType.LineVertical:
						case ItemType.CircleLeftBottom:
						case ItemType.CircleRightBottom:
							return true;
					}
					break;
				case ItemType.RayBottom:
					switch(nextType) {
						case ItemType.LineVertical:
						case ItemType.CircleLeftTop:
						case ItemType.CircleRightTop:
							return true;
					}
					break;
			}
			return false;
		}
	}

}
