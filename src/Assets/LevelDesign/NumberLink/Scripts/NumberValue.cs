/*
 * Stores per-direction counts for one grid cell, and a grid coordinate for level data. NumberValue
 * keeps four counts indexed by casting a Direction to int; increment and decrement stay between
 * MIN_VALUE and MAX_VALUE. Point compares by its x and y values.
 */
using System;
using UnityEngine;

namespace NumberLink
{
    [Serializable]
    public class NumberValue
    {
        public int index;

        /// <summary>
        /// One slot per direction; a Direction that casts outside 0..3 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public int[] values = new int[4];

        public const int MAX_VALUE = 2;
        public const int MIN_VALUE = 0;

        /// <summary>
        /// Writes the value without clamping, unlike IncreaseValue and DecreaseValue.
        /// </summary>
        public void SetValue(Direction direction, int value)
        {
            values[(int)direction] = value;
        }

        public int GetValue(Direction direction)
        {
            return values[(int)direction];
        }

        public void DecreaseValue(Direction direction)
        {
            int dir = (int)direction;
            values[dir]--;
            if (values[dir] < MIN_VALUE)
            {
                values[dir] = MIN_VALUE;
            }
        }

        /// <summary>
        /// Clamps at MAX_VALUE, so a slot already at 2 stays at 2 after another call.
        /// </summary>
        public void IncreaseValue(Direction direction)
        {
            int dir = (int)direction;
            values[dir]++;
            if (values[dir] > MAX_VALUE)
            {
                values[dir] = MAX_VALUE;
            }
        }

        public int TotalValue()
        {
            int total = 0;
            for (int i = 0; i < values.Length; i++)
            {
                total += values[i];
            }
            return total;
        }

    }

    [Serializable]
    public class Point
    {
        public int x;
        public int y;

        public Point(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
        public Point(Point point) : this(point.x, point.y) { }

        /// <summary>
        /// Two points are equal when both coordinates match and their runtime types are the same.
        /// </summary>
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

    }
}
