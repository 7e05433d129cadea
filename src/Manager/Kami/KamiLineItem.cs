/*
 * Thin wrapper that drives a LineRenderer with one width and one colour along the whole line,
 * through a point list of any length.
 */
using UnityEngine;
namespace Kami
{
    public class KamiLineItem : MonoBehaviour
    {
        public LineRenderer lineRenderer;

        public int SortingOrder { get { return lineRenderer.sortingOrder; } set { lineRenderer.sortingOrder = value; } }

        public void SetLineWidth(float lineWidth)
        {
            lineRenderer.startWidth = lineWidth;
            lineRenderer.endWidth = lineWidth;
        }

        public void SetLineColor(Color color)
        {
            lineRenderer.startColor = color;
            lineRenderer.endColor = color;
        }

        public void SetPositions(Vector3[] positions)
        {
            // The count is set before the points so that the renderer draws exactly this array.
            lineRenderer.positionCount = positions.Length;
            lineRenderer.SetPositions(positions);
        }
    }
}
