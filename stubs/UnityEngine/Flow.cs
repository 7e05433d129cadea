// Part of the engine stand-in (UnityEngine.UI), for Flow's board: GridLayoutGroup places its active children in cells,
// row by row from the upper left, as Unity's layout rebuild does once a frame before the canvas is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public partial class GridLayoutGroup
    {
        void LateUpdate()
        {
            var rt = (RectTransform)transform;
            var cells = new List<RectTransform>();
            for (int i = 0; i < rt.childCount; i++)
            {
                var child = rt.GetChild(i) as RectTransform;
                if (child != null && child.gameObject.activeSelf) cells.Add(child);
            }
            if (cells.Count == 0) return;

            Vector2 size = rt.rect.size;
            int columns;
            if (constraint == Constraint.FixedColumnCount) columns = constraintCount;
            else if (constraint == Constraint.FixedRowCount) columns = (cells.Count + constraintCount - 1) / constraintCount;
            else columns = cellSize.x + spacing.x <= 0 ? int.MaxValue : Math.Max(1, Mathf.FloorToInt((size.x - padding.horizontal + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
            columns = Math.Max(1, Math.Min(columns, cells.Count));
            int rows = (cells.Count + columns - 1) / columns;

            float surplusX = size.x - padding.horizontal - (columns * cellSize.x + (columns - 1) * spacing.x);
            float surplusY = size.y - padding.vertical - (rows * cellSize.y + (rows - 1) * spacing.y);
            float left = padding.left + surplusX * ((int)childAlignment % 3) * 0.5f;
            float top = padding.top + surplusY * ((int)childAlignment / 3) * 0.5f;
            for (int i = 0; i < cells.Count; i++)
            {
                // Cells always run left to right, then top down: startCorner and startAxis are
                // never read here, while Unity's layout honours both.
                cells[i].SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, left + (cellSize.x + spacing.x) * (i % columns), cellSize.x);
                cells[i].SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, top + (cellSize.y + spacing.y) * (i / columns), cellSize.y);
            }
        }
    }
}
