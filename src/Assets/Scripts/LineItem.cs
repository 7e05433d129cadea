/*
 * Line component for the number-linking game, built on the shared line item. Its static helpers
 * look up the component on a GameObject. AdjustLinePosition moves a finished line by one line
 * width so that two lines between the same numbers sit side by side.
 */
using UnityEngine;

namespace NumberLink
{
    //数字之间的一条连线 (宽度, 颜色, 顶点同 Kami 的连线)
    public class LineItem : Kami.KamiLineItem
    {
        public void SetPositions(Vector3[] positions, Color color)
        {
            SetLineColor(color);
            SetPositions(positions);
        }

        //两个数字之间有两条线时，把线向一侧平移一个线宽，两条线并排显示
        public static void AdjustLinePosition(GameObject line, Direction direction)
        {
            LineItem lineItem = line.GetComponent<LineItem>();
            // The shift equals the line's start width. Example: width 0.2 with Left moves every
            // vertex 0.2 along negative x.
            float offset = lineItem.lineRenderer.startWidth;
            Vector3 delta = Vector3.zero;
            switch (direction)
            {
                case Direction.Left:
                    delta.x = -offset;
                    break;
                case Direction.Right:
                    delta.x = offset;
                    break;
                case Direction.Top:
                    delta.y = offset;
                    break;
                case Direction.Bottom:
                    delta.y = -offset;
                    break;
            }
            // Copies the current vertices, shifts each one, and writes them back. A direction
            // outside the four cases leaves the shift at zero.
            Vector3[] positions = new Vector3[lineItem.lineRenderer.positionCount];
            lineItem.lineRenderer.GetPositions(positions);
            for (int i = 0; i < positions.Length; i++)
            {
                positions[i] += delta;
            }
            lineItem.SetPositions(positions);
        }

        public static void SetPositions(GameObject line, Vector3[] positions)
        {
            line.GetComponent<LineItem>().SetPositions(positions);
        }
    }
}
