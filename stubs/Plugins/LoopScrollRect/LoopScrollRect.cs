// Stand-in for LoopScrollRect (UnityEngine.UI.LoopScrollRect), the base of the project's LoopVerticalScrollRect: a
// scroll list that holds only the cells in view. Cells come from prefabSource (the prefab Resources.Load finds by
// prefabName, pooled) and get their index from dataSource (by default the message ScrollCellIndex(int) sent to the
// cell). The subclass decides, from the view and content bounds, when to add or remove a row at either end; this base
// makes and recycles the cells, lays them out along the axis (rows of the content's GridLayoutGroup column count, or
// one cell a row), keeps the content sized to them, and scrolls the content when the pointer drags it.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Keeps the cells for a window of indexes from itemTypeStart up to, but not including,
    /// itemTypeEnd. RefillCells returns every cell to the pool, snaps the start index down to a row
    /// boundary and aligns the content's start edge with the view's start edge. It then loops,
    /// letting the subclass's UpdateItems call the NewItem and DeleteItem methods. Each of those
    /// resizes the content while holding the opposite edge still, so cells already in view do not
    /// jump. Clamp pushes the content back wherever an end of the list would leave empty space in
    /// the view.
    /// </summary>
    [Serializable]
    public class LoopScrollPrefabSource
    {
        public string prefabName;
        public int poolSize = 5;

        [NonSerialized] Stack<GameObject> pool;

        public virtual GameObject GetObject()
        {
            if (pool == null) pool = new Stack<GameObject>();
            while (pool.Count > 0)
            {
                GameObject go = pool.Pop();
                if (go != null) return go;
            }
            return Object.Instantiate(Resources.Load<GameObject>(prefabName));
        }

        public virtual void ReturnObject(Transform item)
        {
            item.gameObject.SetActive(false);
            if (pool == null) pool = new Stack<GameObject>();
            if (pool.Count < Math.Max(poolSize, 1)) pool.Push(item.gameObject);
            else Object.Destroy(item.gameObject);
        }
    }

    public abstract class LoopScrollDataSource
    {
        public abstract void ProvideData(Transform transform, int idx);
    }

    /// <summary>Tells a cell its index with the message ScrollCellIndex(int).</summary>
    public class LoopScrollSendIndexSource : LoopScrollDataSource
    {
        public static readonly LoopScrollSendIndexSource Instance = new LoopScrollSendIndexSource();

        public override void ProvideData(Transform transform, int idx)
        {
            transform.SendMessage("ScrollCellIndex", idx);
        }
    }

    public abstract class LoopScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public LoopScrollPrefabSource prefabSource = new LoopScrollPrefabSource();
        public int totalCount;
        [NonSerialized] public LoopScrollDataSource dataSource = LoopScrollSendIndexSource.Instance;
        public float threshold = 100;
        public RectTransform content;
        public RectTransform viewport;

        protected int itemTypeStart;
        protected int itemTypeEnd;
        protected int directionSign;
        protected float contentSpacing;
        protected GridLayoutGroup m_GridLayout;
        protected int contentConstraintCount = 1;

        readonly List<RectTransform> items = new List<RectTransform>();
        float contentLength;

        /// <summary>The length of a cell along the scroll axis, spacing included.</summary>
        protected abstract float GetSize(RectTransform item);

        /// <summary>The component of a vector along the scroll axis.</summary>
        protected abstract float GetDimension(Vector2 vector);

        /// <summary>A vector along the scroll axis.</summary>
        protected abstract Vector2 GetVector(float value);

        /// <summary>Adds or removes cells at the ends for the view and content bounds (in the view's space); true if any changed.</summary>
        protected abstract bool UpdateItems(Bounds viewBounds, Bounds contentBounds);

        protected virtual void Awake()
        {
            if (content == null) return;
            GridLayoutGroup grid;
            HorizontalOrVerticalLayoutGroup list;
            if (content.TryGetComponent(out grid))
            {
                m_GridLayout = grid;
                contentSpacing = GetDimension(grid.spacing);
                contentConstraintCount = grid.constraint == GridLayoutGroup.Constraint.Flexible ? 1 : Math.Max(1, grid.constraintCount);
            }
            else if (content.TryGetComponent(out list))
            {
                contentSpacing = list.spacing;
            }
        }

        RectTransform ViewRect { get { return viewport != null ? viewport : (RectTransform)transform; } }
        float Dir { get { return directionSign < 0 ? -1f : 1f; } }
        int Axis { get { return GetDimension(new Vector2(1f, 0f)) != 0f ? 0 : 1; } }

        /// <summary>Drops all cells and fills the view again from the given index, the first cell at the view's start.</summary>
        public void RefillCells(int offset = 0)
        {
            if (content == null) return;
            foreach (RectTransform item in items) ReturnItem(item);
            items.Clear();
            int start = Math.Max(0, Math.Min(offset, totalCount));
            itemTypeStart = itemTypeEnd = start - start % contentConstraintCount;
            Resize(0f, true);
            MoveContent(ViewEdge(true) - ContentEdge(true));
            Fill();
        }

        // ---------- cells ----------

        protected float NewItemAtStart()
        {
            if (itemTypeStart <= 0) return 0f;
            float size = 0f;
            for (int i = 0; i < contentConstraintCount && itemTypeStart > 0; i++)
            {
                itemTypeStart--;
                RectTransform item = MakeItem(itemTypeStart, true);
                items.Insert(0, item);
                size = Math.Max(size, GetSize(item));
            }
            Resize(contentLength + size, false);
            return size;
        }

        protected float NewItemAtEnd()
        {
            if (itemTypeEnd >= totalCount) return 0f;
            float size = 0f;
            for (int i = 0; i < contentConstraintCount && itemTypeEnd < totalCount; i++)
            {
                RectTransform item = MakeItem(itemTypeEnd, false);
                itemTypeEnd++;
                items.Add(item);
                size = Math.Max(size, GetSize(item));
            }
            Resize(contentLength + size, true);
            return size;
        }

        protected float DeleteItemAtStart()
        {
            if (items.Count == 0) return 0f;
            float size = 0f;
            int count = Math.Min(contentConstraintCount, items.Count);
            for (int i = 0; i < count; i++)
            {
                size = Math.Max(size, GetSize(items[0]));
                ReturnItem(items[0]);
                items.RemoveAt(0);
                itemTypeStart++;
            }
            Resize(contentLength - size, false);
            return size;
        }

        protected float DeleteItemAtEnd()
        {
            if (items.Count == 0) return 0f;
            float size = 0f;
            int count = (itemTypeEnd - itemTypeStart) % contentConstraintCount;
            if (count == 0) count = contentConstraintCount;
            for (int i = 0; i < count; i++)
            {
                RectTransform last = items[items.Count - 1];
                size = Math.Max(size, GetSize(last));
                ReturnItem(last);
                items.RemoveAt(items.Count - 1);
                itemTypeEnd--;
            }
            Resize(contentLength - size, true);
            return size;
        }

        RectTransform MakeItem(int index, bool atStart)
        {
            var item = (RectTransform)prefabSource.GetObject().transform;
            item.SetParent(content, false);
            if (m_GridLayout != null) item.sizeDelta = m_GridLayout.cellSize;
            if (atStart) item.SetAsFirstSibling();
            else item.SetAsLastSibling();
            item.gameObject.SetActive(true);
            dataSource.ProvideData(item, index);
            return item;
        }

        void ReturnItem(RectTransform item)
        {
            if (item != null) prefabSource.ReturnObject(item);
        }

        // ---------- layout ----------

        // content edges and view edges, along the axis, in the content's parent space
        float ContentEdge(bool start)
        {
            Rect r = content.rect;
            int a = Axis;
            bool max = (directionSign < 0) == start;
            float local = max ? (a == 0 ? r.xMax : r.yMax) : (a == 0 ? r.xMin : r.yMin);
            return content.localPosition[a] + content.localScale[a] * local;
        }

        float ViewEdge(bool start)
        {
            Rect r = ViewRect.rect;
            int a = Axis;
            bool max = (directionSign < 0) == start;
            Vector3 local = new Vector3(max ? r.xMax : r.xMin, max ? r.yMax : r.yMin, 0f);
            Vector3 world = ViewRect.TransformPoint(local);
            Vector3 p = content.parent != null ? content.parent.InverseTransformPoint(world) : world;
            return p[a];
        }

        void MoveContent(float delta)
        {
            Vector3 p = content.localPosition;
            p[Axis] += delta;
            content.localPosition = p;
        }

        void Resize(float length, bool keepStart)
        {
            float before = ContentEdge(keepStart);
            contentLength = Math.Max(0f, length);
            content.SetSizeWithCurrentAnchors(Axis == 0 ? RectTransform.Axis.Horizontal : RectTransform.Axis.Vertical, contentLength);
            MoveContent(before - ContentEdge(keepStart));
            Layout();
        }

        // places the cells in rows from the content's start edge
        void Layout()
        {
            Rect r = content.rect;
            int a = Axis, c = 1 - a;
            float start = directionSign < 0 ? (a == 0 ? r.xMax : r.yMax) : (a == 0 ? r.xMin : r.yMin);
            float offset = 0f;
            for (int row = 0; row * contentConstraintCount < items.Count; row++)
            {
                float rowSize = 0f;
                for (int col = 0; col < contentConstraintCount; col++)
                {
                    int i = row * contentConstraintCount + col;
                    if (i >= items.Count) break;
                    RectTransform item = items[i];
                    float size = GetSize(item);
                    rowSize = Math.Max(rowSize, size);
                    Vector2 itemSize = item.rect.size, pivot = item.pivot;
                    float length = size - contentSpacing;
                    float near = start + Dir * offset;
                    float far = near + Dir * length;
                    Vector3 p = item.localPosition;
                    p[a] = Math.Min(near, far) + pivot[a] * length;
                    if (m_GridLayout != null)
                    {
                        float pitch = m_GridLayout.cellSize[c] + m_GridLayout.spacing[c];
                        p[c] = (c == 0 ? r.xMin : r.yMin) + col * pitch + pivot[c] * m_GridLayout.cellSize[c];
                    }
                    else
                    {
                        p[c] = r.center[c] + (pivot[c] - 0.5f) * itemSize[c];
                    }
                    item.localPosition = p;
                }
                offset += rowSize;
            }
        }

        // asks the subclass for cells until the view is covered, keeping the content inside the list's ends
        void Fill()
        {
            // Cells are added or removed only from RefillCells and during a drag, not every frame
            // as in LoopScrollRect. Each pass asks the subclass at most 1000 times.
            for (int guard = 0; guard < 1000; guard++)
            {
                Clamp();
                if (!UpdateItems(ViewBounds(), ContentBounds())) break;
            }
            Clamp();
        }

        Bounds ViewBounds()
        {
            Rect r = ViewRect.rect;
            return new Bounds(r.center, r.size);
        }

        Bounds ContentBounds()
        {
            var corners = new Vector3[4];
            content.GetWorldCorners(corners);
            var b = new Bounds(ViewRect.InverseTransformPoint(corners[0]), Vector3.zero);
            for (int i = 1; i < 4; i++) b.Encapsulate(ViewRect.InverseTransformPoint(corners[i]));
            return b;
        }

        // no space shown before the first cell or after the last one
        void Clamp()
        {
            float g = Dir;
            float viewStart = g * ViewEdge(true), viewEnd = g * ViewEdge(false);
            float contentStart = g * ContentEdge(true), contentEnd = g * ContentEdge(false);
            float shift = 0f;
            if (itemTypeEnd >= totalCount && contentEnd < viewEnd) shift = viewEnd - contentEnd;
            if (itemTypeStart <= 0 && contentStart + shift > viewStart) shift = viewStart - contentStart;
            if (shift != 0f) MoveContent(g * shift);
        }

        // ---------- dragging ----------

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null || eventData.button != PointerEventData.InputButton.Left) return;
            Vector3 from = ScreenToWorld(eventData.position - eventData.delta), to = ScreenToWorld(eventData.position);
            Vector3 d = content.parent != null ? content.parent.InverseTransformVector(to - from) : to - from;
            MoveContent(d[Axis]);
            Fill();
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }

        Vector3 ScreenToWorld(Vector2 screen)
        {
            Canvas canvas = GetComponentInParent<Canvas>();
            Canvas root = canvas != null ? canvas.rootCanvas : null;
            if (root == null || root.renderMode == RenderMode.ScreenSpaceOverlay || root.worldCamera == null) return screen;
            Camera cam = root.worldCamera;
            float depth = cam.transform.InverseTransformPoint(content.position).z;
            return cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, depth));
        }
    }
}
