/*
 * Places, rotates and sizes one SpriteRenderer so that it stretches between two points as a
 * straight line, and sets its colour and sorting order.
 */
using UnityEngine;

namespace DotLine
{
    /// <summary>
    /// 用一个拉长的精灵画出的直线
    /// </summary>
    public class SpriteLine : MonoBehaviour
    {
        public SpriteRenderer spriteRenderer;

        /// <summary>
        /// 精灵放在两点中间, 转到两点的方向, 长为两点距离, 高为线宽
        /// </summary>
        public void SetupSimpleLine(Vector3 startPosition, Vector3 endPosition, float lineWidth)
        {
            Vector3 center = Vector3.Lerp(startPosition, endPosition, 0.5f);
            // z is forced to 0, so the line sits on the 2D plane whatever depth the inputs have.
            center.z = 0;
            transform.position = center;
            // Example: start (0,0) and end (1,1) give atan2(1,1), which is 45 degrees.
            float angle = Mathf.Atan2(endPosition.y - startPosition.y, endPosition.x - startPosition.x) * Mathf.Rad2Deg;
            transform.eulerAngles = new Vector3(0, 0, angle);
            // The distance is taken as Vector2, so z does not affect the length.
            spriteRenderer.size = new Vector2(Vector2.Distance(startPosition, endPosition), lineWidth);
        }

        public void SetLineSortingOrder(int sortingOrder)
        {
            spriteRenderer.sortingOrder = sortingOrder;
        }

        public void SetLineColor(Color color)
        {
            spriteRenderer.color = color;
        }
    }
}
