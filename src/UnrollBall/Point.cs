/*
 * Grid coordinate with value equality, so separately built points match in Contains, Remove and
 * Equals when x and y agree.
 */
using System;

namespace UnrollBall
{
    [Serializable]
    public class Point
    {
        public int x;
        public int y;

        public Point (int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public Point (Point point) : this(point.x, point.y)
        {
        }

        public override bool Equals (object obj)
        {
            if (obj == null || GetType () != obj.GetType ()) {
                return false;
            }
            Point point = (Point)obj;
            return x == point.x && y == point.y;
        }
        
        public override int GetHashCode ()
        {
            // XOR hash: equal points hash alike, while (1,2) and (2,1) both give 3.
            return x ^ y;
        }

        public override string ToString ()
        {
            return string.Format ("[Point:x:{0},y:{1}]", x, y);
        }

    }
}
