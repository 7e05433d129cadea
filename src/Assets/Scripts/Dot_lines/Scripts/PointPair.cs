/*
 * Stores an undirected segment between two Points, so it works as a list or HashSet key whichever
 * way the line was drawn.
 */
using Kami;

namespace DotLine
{
    /// <summary>
    /// 两个点之间的一条线, 线没有方向: (a, b) 与 (b, a) 相等
    /// </summary>
    public class PointPair
    {
        public Point start;
        public Point end;

        public PointPair(Point start, Point end)
        {
            this.start = start;
            this.end = end;
        }

        public override bool Equals(object obj)
        {
            PointPair other = obj as PointPair;
            if (other == null)
            {
                return false;
            }
            // The static object.Equals handles null points and otherwise defers to Point's own
            // equality.
            return (Equals(start, other.start) && Equals(end, other.end))
                || (Equals(start, other.end) && Equals(end, other.start));
        }

        public override int GetHashCode()
        {
            int startHash = start == null ? 0 : start.GetHashCode();
            int endHash = end == null ? 0 : end.GetHashCode();
            // XOR is symmetric, so (a,b) and (b,a) hash alike, which matches Equals. A pair of
            // equal points hashes to 0.
            return startHash ^ endHash;
        }

        public override string ToString()
        {
            return string.Format("[PointPair:{0}-{1}]", start, end);
        }
    }
}
