/*
 * Draws one board line with a main LineRenderer and an offset shadow renderer. It also keeps the
 * line's grid endpoints, world positions, color pair and active state. The active flag picks the
 * main or mirror color and, through GameUtils.GetSortingOrder, the sorting order. The shadow shows
 * only when the line is both active and enabled, using the line's positions moved by shadowOffset.
 * Color and shadow are recomputed in SetLineActive, so a new colorPair takes effect only after it
 * runs.
 */
using UnityEngine;
using Kami;

namespace DotLine
{
    public class DotLineItem : MonoBehaviour
    {
        public LineRenderer lineRenderer;
        public int sortingOrder;
        public LineRenderer shadowRenderer;
        public Color shadowColor;
        public Vector2 shadowOffset;

        /// <summary>
        /// Set only by SetupSimpleLine; SetLinePositions does not update these fields.
        /// </summary>
        [HideInInspector]
        public Vector3 startPosition;
        [HideInInspector]
        public Vector3 endPosition;
        [HideInInspector]
        public Point startPoint;
        [HideInInspector]
        public Point endPoint;

        [HideInInspector]
        public bool isLineActive;

        [HideInInspector]
        public ColorPair colorPair;

        public void SetLineColor(Color color)
        {
            lineRenderer.startColor = color;
            lineRenderer.endColor = color;
        }

        /// <summary>
        /// Stores the pair, then SetLineActive applies its color, sorting order and shadow.
        /// </summary>
        public void SetupLineColor(ColorPair colorPair, bool isActive)
        {
            this.colorPair = colorPair;
            SetLineActive(isActive);
        }

        private void SetColorPair(ColorPair colorPair)
        {
            this.colorPair = colorPair;
        }

        /// <summary>
        /// z is flattened to 0. The renderer gets its positions before SetLineActive, so the shadow
        /// refresh copies the new ends.
        /// </summary>
        public void SetupSimpleLine(Vector3 startPosition, Vector3 endPosition, ColorPair colorPair, bool isActive)
        {
            this.startPosition = startPosition;
            this.endPosition = endPosition;
            this.colorPair = colorPair;
            Vector3[] points = new Vector3[] { startPosition, endPosition };
            for (int i = 0; i < points.Length; ++i)
            {
                points[i].z = 0;
            }
            lineRenderer.SetPositions(points);
            SetLineActive(isActive);
            SetShadowPositions(points);
        }

        public void SetLineActive(bool isActive)
        {
            this.isLineActive = isActive;
            lineRenderer.sortingOrder = GameUtils.GetSortingOrder(isLineActive, sortingOrder);
            SetLineColor(GetDotLineColor());
            RefreshShadowEnable();
        }

        public void SetLineEnable(bool enabled)
        {
            lineRenderer.enabled = enabled;
            RefreshShadowEnable();
        }


        /// <summary>
        /// positions is changed in place: z is zeroed here and, when the shadow is on,
        /// SetShadowPositions adds shadowOffset to the same array, so callers should not reuse it.
        /// </summary>
        public void SetLinePositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length; ++i)
            {
                positions[i].z = 0;
            }
            lineRenderer.positionCount = positions.Length;
            lineRenderer.SetPositions(positions);
            lineRenderer.sortingOrder = GameUtils.GetSortingOrder(isLineActive, sortingOrder);
            SetShadowPositions(positions);
        }

        /// <summary>
        /// The line and its shadow get the same width values.
        /// </summary>
        public void SetLineWith(float lineWidth)
        {
            //这个系数默认是1
            lineRenderer.widthMultiplier = lineWidth;
            lineRenderer.startWidth = lineWidth;
            lineRenderer.endWidth = lineWidth;

            shadowRenderer.widthMultiplier = lineWidth;
            shadowRenderer.startWidth = lineWidth;
            shadowRenderer.endWidth = lineWidth;
        }

        public void SetLinePoints(Point startPoint, Point endPoint)
        {
            this.startPoint = startPoint;
            this.endPoint = endPoint;
        }
        //是否是启用状态
        public bool IsLineEnabled()
        {
            return lineRenderer.enabled;
        }

        //现在的状态和反过来的状态
        public void SwitchLine()
        {
            SetLineActive(!isLineActive);
        }
        //得到线条现在的颜色
        public Color GetDotLineColor()
        {
            if (isLineActive)
            {
                return colorPair.mainColor;
            }
            return colorPair.mirrorColor;
        }

        /// <summary>
        /// Read back from the renderer, so it reflects the order last chosen for the active state.
        /// </summary>
        public int LineSortingOrder
        {
            get
            {
                return lineRenderer.sortingOrder;
            }
        }

        /// <summary>
        /// SetLineColor keeps startColor and endColor equal, so endColor stands for the whole line.
        /// </summary>
        public Color LineColor
        {
            get
            {
                return lineRenderer.endColor;
            }
        }

        //刷新阴影的开启状态 
        public void RefreshShadowEnable()
        {
            bool shadowEnabled = isLineActive && lineRenderer.enabled;
            shadowRenderer.enabled = shadowEnabled;
            if (!shadowEnabled)
            {
                return;
            }
            shadowRenderer.sortingOrder = GameUtils.GetShadowSortingOrder(lineRenderer.sortingOrder);
            shadowRenderer.startColor = shadowColor;
            shadowRenderer.endColor = shadowColor;
            Vector3[] linePositions = new Vector3[lineRenderer.positionCount];
            lineRenderer.GetPositions(linePositions);
            SetShadowPositions(linePositions);
        }

        /// <summary>
        /// Each point is flattened and shifted; with shadowOffset (0.1, -0.1), the point (1, 2, 5)
        /// becomes (1.1, 1.9, 0).
        /// </summary>
        private void SetShadowPositions(Vector3[] linePositions)
        {
            if (!shadowRenderer.enabled)
            {
                return;
            }
            for (int i = 0; i < linePositions.Length; ++i)
            {
                linePositions[i].z = 0;
                linePositions[i].x += shadowOffset.x;
                linePositions[i].y += shadowOffset.y;
            }
            shadowRenderer.positionCount = linePositions.Length;
            shadowRenderer.SetPositions(linePositions);
        }
    }
}
