using System;
using UnityEngine;
namespace DotLine
{
    /// <summary>
    /// 点阵中的一个点(x 列, y 行), 按值比较
    /// </summary>
    [Serializable]
    public class Point : IComparable<Point>
    {
        public int x;
        public int y;

        public Point(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
        public Point(Point point) : this(point.x, point.y) { }

        public override bool Equals(object obj)
        {

            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            Point point = (Point)obj;
            return x == point.x && y == point.y;
        }

        public override int GetHashCode()
        {
            return x ^ y;
        }

        public override string ToString()
        {
            return string.Format("[Point:x:{0},y:{1}]", x, y);
        }

        public int CompareTo(Point other)
        {
            if (x == other.x)
            {
                return y - other.y;
            }
            else
            {
                return x - other.x;
            }
        }

        public static implicit operator Vector2(Point point) { return new Vector2(point.x, point.y); }
    }
}
