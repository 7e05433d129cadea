/*
 * Draws the target shape above the board in one grey colour. The compressed line data is
 * decompressed into point pairs and each pair is added as a line. The line-added hook then lights
 * the dots at both ends of each line. IsAutoMeaure is overridden to return false.
 */
using UnityEngine;
using Kami;

namespace DotLine
{
    /// <summary>
    /// 棋盘上方的目标图形: 只显示关卡要拼出的线和线两端的点.
    /// 位置由 DotLineGameController 摆好(SetSquarePosition)后才计算大小
    /// </summary>
    public class DotLineTopGraph : DotLineBaseGraph
    {
        //图形的线和点的颜色
        public Color graphColor = Color.gray;

        /// <summary>
        /// 画出图形(压缩过的线段数组)
        /// </summary>
        public void SetGraphPoints(int[] graphs)
        {
            // Old lines and dots are cleared first, so the new shape keeps nothing from the
            // previous one.
            ClearLines();
            ResetAllDotItem();
            // Main and mirror colours are the same, so any mirror line is drawn in the same grey.
            ColorPair colorPair = new ColorPair()
            {
                mainColor = graphColor,
                mirrorColor = graphColor,
            };
            PointPair[] pointPairs = DecompressDotLinePoints(graphs);
            for (int i = 0; i < pointPairs.Length; i++)
            {
                AddDotLine(pointPairs[i].start, pointPairs[i].end, colorPair);
            }
        }

        protected override void OnDotLineAdded(Point start, Point end, DotLineItem dotLineItem)
        {
            base.OnDotLineAdded(start, end, dotLineItem);
            // Each end dot takes the colour of its own line, read back from the line item.
            ShowDotItem(start, dotLineItem.GetDotLineColor());
            ShowDotItem(end, dotLineItem.GetDotLineColor());
        }

        private void ShowDotItem(Point point, Color color)
        {
            DotItem dotItem = GetDotItem(point);
            dotItem.SetDotColor(color);
            dotItem.SetDotEnable(true);
            dotItem.SetDotActive(true);
        }

        protected override bool IsAutoMeaure()
        {
            return false;
        }
    }
}
