/*
 * Static geometry and helper routines shared by the dot-line game. Combining and splitting points
 * is delegated to Kami.GameUtils, and mode parsing falls back to Classic. The sorting-order
 * helpers put inactive items two layers and shadows one layer below an active order. The segment
 * tests use a fixed tolerance of 0.001 in world units. The split and combine pair turns grid lines
 * into sorted, normalised unit steps and back into maximal straight runs, and BounceLine animates
 * a quadratic Bézier curve whose control point eases back to the chord midpoint.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Kami;

namespace DotLine
{
    /// <summary>
    /// 点线游戏的工具: 点的压缩, 镜像, 层级, 线段的拆分与合并, 相交与重叠判断, 线条回弹动画
    /// </summary>
    public static class GameUtils
    {
        //判断点在线上, 相交, 重叠时允许的误差
        private const float TOLERANCE = 0.001f;
        //交叉点坐标保留的小数位
        private const int ROUND = 4;
        //未启用的线(点)比启用的低两层, 启用的阴影在两者之间
        private const int INACTIVE_ORDER_OFFSET = 2;
        private const int SHADOW_ORDER_OFFSET = 1;
        //线条回弹动画的时长, 曲线上的点数
        private const float BOUNCE_DURATION = 0.3f;
        private const int BOUNCE_SEGMENT_NUM = 20;

        /// <summary>
        /// 将两个数值合并成一个整数 (与 Kami 相同的合并方式)
        /// </summary>
        public static int CombinePointToInt(int x, int y)
        {
            return Kami.GameUtils.CombinePointToInt(x, y);
        }

        /// <summary>
        /// 将整形拆分成数值类型的值 (与 Kami 相同的合并方式)
        /// </summary>
        public static Point SplitIntToPoint(int value)
        {
            return Kami.GameUtils.SplitIntToPoint(value);
        }

        /// <summary>
        /// 点阵中上下对称的点
        /// </summary>
        public static Point GetMirrorPoint(Point point, int cellSize)
        {
            // Flips the row index and leaves x unchanged. With cellSize 5, y=0 maps to 4 and y=2
            // stays 2.
            return new Point(point.x, cellSize - 1 - point.y);
        }

        /// <summary>
        /// 关卡数据(或编辑器下拉框)里的玩法数值, 未知的数值按经典玩法
        /// </summary>
        public static GameMode ParseGameMode(int m)
        {
            // Enum.IsDefined checks the boxed int against the declared values 0, 1 and 2. For
            // example, m=3 or m=-1 returns Classic.
            if (Enum.IsDefined(typeof(GameMode), m))
            {
                return (GameMode)m;
            }
            return GameMode.Classic;
        }

        /// <summary>
        /// 启用的线(点)在 sortingOrder 层, 未启用的在它下面
        /// </summary>
        public static int GetSortingOrder(bool isActive, int sortingOrder)
        {
            if (isActive)
            {
                return sortingOrder;
            }
            // Example: with order 10, an active item gets 10 and an inactive one gets 8.
            // GetShadowSortingOrder(10) gives 9, so an active item's shadow sits between the two.
            return sortingOrder - INACTIVE_ORDER_OFFSET;
        }

        /// <summary>
        /// 阴影在物体的下一层
        /// </summary>
        public static int GetShadowSortingOrder(int sortingOrder)
        {
            return sortingOrder - SHADOW_ORDER_OFFSET;
        }

        public static bool Approximately(Vector3 a, Vector3 b)
        {
            return global::GameUtils.Approximately(a.x, b.x)
                && global::GameUtils.Approximately(a.y, b.y)
                && global::GameUtils.Approximately(a.z, b.z);
        }

        /// <summary>
        /// 点是否在线段上(离线的距离不超过 lineTolerance), 且离两端都超过 endExclude
        /// </summary>
        public static bool IsPointOnLineInner(Vector2 start, Vector2 end, Vector2 point, float endExclude, float lineTolerance)
        {
            Vector2 line = end - start;
            float length = line.magnitude;
            // A degenerate segment has no direction, so it never contains a point.
            if (length <= TOLERANCE)
            {
                return false;
            }
            Vector2 direction = line / length;
            Vector2 offset = point - start;
            // along is the projection of the point onto the segment, measured from start. Example:
            // start (0,0), end (2,0), point (1,0.0005) and endExclude 0.1 give along=1, which lies
            // inside (0.1, 1.9).
            float along = Vector2.Dot(offset, direction);
            if (along <= endExclude || along >= length - endExclude)
            {
                return false;
            }
            // The cross product of the unit direction and the offset is the perpendicular
            // distance. In the example it is 0.0005, which is within a lineTolerance of 0.001, so
            // the result is true.
            return Mathf.Abs(Cross(direction, offset)) <= lineTolerance;
        }

        /// <summary>
        /// 两条线段是否交叉: 交点在两条线段的内部(只在端点相接, 或一条的端点落在另一条上, 不算交叉)
        /// </summary>
        public static bool IsLineCrossed(Vector2 start, Vector2 end, Vector2 otherStart, Vector2 otherEnd, out Vector2 crossPosition)
        {
            crossPosition = Vector2.zero;
            Vector2 line = end - start;
            Vector2 other = otherEnd - otherStart;
            float length = line.magnitude;
            float otherLength = other.magnitude;
            if (length <= TOLERANCE || otherLength <= TOLERANCE)
            {
                return false;
            }
            // denominator is the 2D cross product of the two directions. The parallel test scales
            // the tolerance by both lengths, so it compares the sine of the angle between the
            // lines with 0.001.
            float denominator = Cross(line, other);
            //平行或共线
            if (Mathf.Abs(denominator) <= TOLERANCE * length * otherLength)
            {
                return false;
            }
            Vector2 offset = otherStart - start;
            // t and u are the crossing's fractions along each segment. Example: for (0,0)-(2,2)
            // and (0,2)-(2,0), line=(2,2), other=(2,-2), denominator=-8 and offset=(0,2). Then
            // t=-4/-8=0.5 and u=-4/-8=0.5, so crossPosition is (1,1).
            float t = Cross(offset, other) / denominator;
            float u = Cross(offset, line) / denominator;
            // The 0.001 end margin is converted into a fraction of each segment. Touching at an
            // end, or within 0.001 of it, therefore does not count as a cross.
            float tExclude = TOLERANCE / length;
            float uExclude = TOLERANCE / otherLength;
            if (t <= tExclude || t >= 1 - tExclude || u <= uExclude || u >= 1 - uExclude)
            {
                return false;
            }
            crossPosition = start + line * t;
            return true;
        }

        /// <summary>
        /// 交叉点的坐标去掉浮点误差
        /// </summary>
        public static void FixCrossPosition(ref Vector2 position)
        {
            // Rounds to 4 decimal places so that crossings computed from different segment pairs
            // compare equal. For example, 0.99999994 becomes 1.
            position.x = (float)Math.Round(position.x, ROUND);
            position.y = (float)Math.Round(position.y, ROUND);
        }

        /// <summary>
        /// 两条线段是否重叠(共线且有一段公共部分, 只在端点相接不算), position 为公共部分的中点
        /// </summary>
        public static bool IsLineOverLay(Vector2 start, Vector2 end, Vector2 otherStart, Vector2 otherEnd, out Vector2 position)
        {
            position = Vector2.zero;
            Vector2 line = end - start;
            float length = line.magnitude;
            // Degenerate segments are rejected before dividing by length.
            if (length <= TOLERANCE || Vector2.Distance(otherStart, otherEnd) <= TOLERANCE)
            {
                return false;
            }
            Vector2 direction = line / length;
            // Both ends of the other segment must lie within 0.001 of this segment's line,
            // otherwise the segments are not collinear.
            if (Mathf.Abs(Cross(direction, otherStart - start)) > TOLERANCE
                || Mathf.Abs(Cross(direction, otherEnd - start)) > TOLERANCE)
            {
                return false;
            }
            float otherFrom = Vector2.Dot(otherStart - start, direction);
            float otherTo = Vector2.Dot(otherEnd - start, direction);
            // Projects the other segment onto this one and clips it to [0, length]. Example:
            // (0,0)-(4,0) with (3,0)-(6,0) gives from 3 and to 4, so position is (3.5,0). With
            // (4,0)-(6,0) the overlap is 0, so contact at an end is rejected.
            float from = Mathf.Max(0, Mathf.Min(otherFrom, otherTo));
            float to = Mathf.Min(length, Mathf.Max(otherFrom, otherTo));
            if (to - from <= TOLERANCE)
            {
                return false;
            }
            position = start + direction * ((from + to) / 2);
            return true;
        }

        /// <summary>
        /// 把线拆成相邻格点之间的小段, 方向统一(起点小于终点), 去重并排序, 用于比较两组线画出的图形
        /// </summary>
        public static List<PointPair> SplitLinePoint(List<PointPair> pointPairs)
        {
            List<PointPair> result = new List<PointPair>();
            for (int i = 0; i < pointPairs.Count; i++)
            {
                Point start = pointPairs[i].start;
                Point end = pointPairs[i].end;
                int dx = end.x - start.x;
                int dy = end.y - start.y;
                // The gcd of |dx| and |dy| is the number of grid steps along the line. Example:
                // (0,0)-(4,2) has gcd 2 and step (2,1), giving the pieces (0,0)-(2,1) and
                // (2,1)-(4,2). A zero-length line has gcd 0 and is skipped.
                int count = GreatestCommonDivisor(Math.Abs(dx), Math.Abs(dy));
                if (count == 0)
                {
                    continue;
                }
                int stepX = dx / count;
                int stepY = dy / count;
                for (int j = 0; j < count; j++)
                {
                    Point from = new Point(start.x + stepX * j, start.y + stepY * j);
                    Point to = new Point(start.x + stepX * (j + 1), start.y + stepY * (j + 1));
                    // Normalising puts the smaller point first, so a piece drawn in either
                    // direction becomes one identical entry.
                    PointPair unit = NormalizePointPair(from, to);
                    if (!result.Contains(unit))
                    {
                        result.Add(unit);
                    }
                }
            }
            // Sorting by start and then by end gives a canonical order for the list.
            result.Sort(ComparePointPair);
            return result;
        }

        /// <summary>
        /// 把同一直线上首尾相接的线合成一条长线(图形的导出)
        /// </summary>
        public static List<PointPair> CombindLinePoint(List<PointPair> pointPairs)
        {
            // Works from the unit pieces, so overlapping or already-split input merges in the same
            // way.
            List<PointPair> units = SplitLinePoint(pointPairs);
            HashSet<PointPair> remain = new HashSet<PointPair>(units);
            List<PointPair> result = new List<PointPair>();
            for (int i = 0; i < units.Count; i++)
            {
                PointPair unit = units[i];
                // Pieces already absorbed into an earlier run fail to be removed here and are
                // skipped.
                if (!remain.Remove(unit))
                {
                    continue;
                }
                // A unit piece's delta is the grid step of its direction. The loops grow the run
                // backward, then forward, while a neighbouring piece in that direction remains.
                // Lookups rely on PointPair equality ignoring direction. Example: (0,0)-(1,0),
                // (1,0)-(2,0) and (2,0)-(3,0) become (0,0)-(3,0).
                int stepX = unit.end.x - unit.start.x;
                int stepY = unit.end.y - unit.start.y;
                Point start = unit.start;
                Point end = unit.end;
                while (true)
                {
                    Point before = new Point(start.x - stepX, start.y - stepY);
                    if (!remain.Remove(new PointPair(before, start)))
                    {
                        break;
                    }
                    start = before;
                }
                while (true)
                {
                    Point after = new Point(end.x + stepX, end.y + stepY);
                    if (!remain.Remove(new PointPair(end, after)))
                    {
                        break;
                    }
                    end = after;
                }
                result.Add(new PointPair(start, end));
            }
            return result;
        }

        /// <summary>
        /// 被拉弯的线(起点-当前点-终点)回弹成直线的动画, 用 curveLine 画出回弹中的曲线, 结束后隐藏它
        /// </summary>
        public static Tween BounceLine(DotLineItem curveLine, Vector3 startPosition, Vector3 endPosition, Vector3 currentPosition, AnimationCurve curve, Action onComplete)
        {
            Vector3 center = Vector3.Lerp(startPosition, endPosition, 0.5f);
            //二次贝塞尔曲线的中点是 (起点 + 2 * 控制点 + 终点) / 4, 让开始时的曲线经过当前点
            Vector3 bentControl = currentPosition * 2 - center;
            // The curve is shown at full bend right away, before the tween's first update.
            curveLine.SetLinePositions(BezierUtils.GetBeizerList(startPosition, bentControl, endPosition, BOUNCE_SEGMENT_NUM));
            curveLine.SetLineEnable(true);

            // The tween drives a value from 0 to 1 over 0.3 s. Each step moves the control point
            // from the bent position toward the chord midpoint, where the Bézier curve becomes
            // straight. Because the lerp is unclamped, an ease curve that overshoots bends the
            // line past straight.
            Tween tween = DOTween.To(() => 0f, (value) =>
            {
                Vector3 control = Vector3.LerpUnclamped(bentControl, center, value);
                curveLine.SetLinePositions(BezierUtils.GetBeizerList(startPosition, control, endPosition, BOUNCE_SEGMENT_NUM));
            }, 1f, BOUNCE_DURATION);
            // Without a curve, the tween keeps DOTween's default ease.
            if (curve != null)
            {
                tween.SetEase(curve);
            }
            tween.OnComplete(() =>
            {
                curveLine.SetLineEnable(false);
                if (onComplete != null)
                {
                    onComplete();
                }
            });
            return tween;
        }

        private static float Cross(Vector2 a, Vector2 b)
        {
            return a.x * b.y - a.y * b.x;
        }

        private static int GreatestCommonDivisor(int a, int b)
        {
            // Euclid's algorithm. gcd(a,0) is a, so a horizontal or vertical line yields its
            // length in cells and (0,0) yields 0.
            while (b != 0)
            {
                int temp = a % b;
                a = b;
                b = temp;
            }
            return a;
        }

        private static PointPair NormalizePointPair(Point start, Point end)
        {
            // Orders the two ends by Point.CompareTo. Equal points stay in the order given.
            if (start.CompareTo(end) <= 0)
            {
                return new PointPair(start, end);
            }
            return new PointPair(end, start);
        }

        private static int ComparePointPair(PointPair a, PointPair b)
        {
            int result = a.start.CompareTo(b.start);
            if (result != 0)
            {
                return result;
            }
            return a.end.CompareTo(b.end);
        }
    }
}
