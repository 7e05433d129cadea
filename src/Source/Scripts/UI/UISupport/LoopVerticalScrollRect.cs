/*
 * Vertical variant of a looping scroll rect. It supplies the y-axis size, dimension and vector
 * helpers, and it checks in Awake that a GridLayoutGroup on the content fixes its column count.
 * UpdateItems compares the visible bounds with the content bounds at the bottom and then at the
 * top. At each end it adds items while the view reaches past the content, and removes them while
 * the content reaches past the view by more than threshold. It reports whether anything changed.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Loop Vertical Scroll Rect", 51)]
    [DisallowMultipleComponent]
    public class LoopVerticalScrollRect : LoopScrollRect
    {
        protected override float GetSize(RectTransform item)
        {
            // Item extent is the spacing plus the grid cell height, or the preferred height
            // without a grid, e.g. 10 + 100 = 110.
            float size = contentSpacing;
            if (m_GridLayout != null)
            {
                size += m_GridLayout.cellSize.y;
            }
            else
            {
                size += LayoutUtility.GetPreferredHeight(item);
            }
            return size;
        }

        protected override float GetDimension(Vector2 vector)
        {
            return vector.y;
        }

        protected override Vector2 GetVector(float value)
        {
            return new Vector2(0, value);
        }

        protected override void Awake()
        {
            base.Awake();

            directionSign = -1;
            GridLayoutGroup layout = content.GetComponent<GridLayoutGroup>();
            // Any other constraint only logs an error; Awake carries on.
            if (layout != null && layout.constraint != GridLayoutGroup.Constraint.FixedColumnCount)
            {
                LogUtil.LogError("[LoopHorizontalScrollRect] unsupported GridLayoutGroup constraint");
            }
        }

        protected override bool UpdateItems(Bounds viewBounds, Bounds contentBounds)
        {
            bool changed = false;
            // The view reaches below the content, so items are appended until the added size
            // covers the gap, e.g. a gap of 200 with 110-tall items adds two (110, then 220).
            if (viewBounds.min.y < contentBounds.min.y)
            {
                // add
                float size = NewItemAtEnd();
                float totalSize = size;
                // A returned size of 0 means nothing was added, which ends the loop.
                while (size > 0 && viewBounds.min.y < contentBounds.min.y - totalSize)
                {
                    size = NewItemAtEnd();
                    totalSize += size;
                }
                if (totalSize > 0)
                {
                    changed = true;
                }
            }
            else if (viewBounds.min.y > contentBounds.min.y + threshold)
            {
                // del
                float size2 = DeleteItemAtEnd();
                float totalSize2 = size2;
                while (size2 > 0 && viewBounds.min.y > contentBounds.min.y + threshold + totalSize2)
                {
                    size2 = DeleteItemAtEnd();
                    totalSize2 += size2;
                }
                if (totalSize2 > 0)
                {
                    changed = true;
                }
            }
            // Same steps at the top: prepend while the view reaches above the content, and remove
            // from the start while the content extends beyond the view by more than threshold.
            if (viewBounds.max.y > contentBounds.max.y)
            {
                // add
                float size = NewItemAtStart();
                float totalSize = size;
                while (size > 0 && viewBounds.max.y > contentBounds.max.y + totalSize)
                {
                    size = NewItemAtStart();
                    totalSize += size;
                }
                if (totalSize > 0)
                {
                    changed = true;
                }
            }
            else if (viewBounds.max.y < contentBounds.max.y - threshold)
            {
                // del
                float size = DeleteItemAtStart();
                float totalSize = size;
                while (size > 0 && viewBounds.max.y < contentBounds.max.y - threshold - totalSize)
                {
                    size = DeleteItemAtStart();
                    totalSize += size;
                }
                if (totalSize > 0)
                {
                    changed = true;
                }
            }
            // True if any branch added or removed a non-zero total size.
            return changed;
        }
    }
}
