/*
 * Holds the data of one undo entry. IsDoubleClick tells the two kinds of step apart by checking
 * that both fields are null, so a step built with null arguments also counts as a double-click.
 */
using System.Collections.Generic;
using Kami;

namespace DotLine
{
    /// <summary>
    /// 用户的一步操作: 把线 pointPair 拉到点 point 上(拆成两条线);
    /// 无参构造的一步是双击切换线条(拼图模式).
    /// subStepList 是这一步顺带拆开的其他线, 撤销时一起还原
    /// </summary>
    public class DotLineStep
    {
        public Point point;
        public PointPair pointPair;
        /// <summary>
        /// This stays null unless a caller assigns it, because neither constructor creates the
        /// list.
        /// </summary>
        public List<DotLineStep> subStepList;

        public DotLineStep()
        {
        }

        public DotLineStep(Point point, PointPair pointPair)
        {
            this.point = point;
            this.pointPair = pointPair;
        }

        public bool IsDoubleClick()
        {
            return point == null && pointPair == null;
        }
    }
}
