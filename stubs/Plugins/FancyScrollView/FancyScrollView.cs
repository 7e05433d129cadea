// Stand-in for FancyScrollView (namespace FancyScrollView): a scroll view that lays data out on cells made from a
// template (cellBase), each cell told its data and its normalised position (0..1 across the view); and the
// ScrollPositionController that scrolls the position to an index over a time. A scene sets cellBase (a cell object,
// turned into the inactive template), cellInterval (the view fraction between two cells), cellOffset (where the
// selected cell sits) and loop (the data repeats around) on the view, and loop on the controller.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FancyScrollView
{
    public abstract class FancyScrollViewCell<TData, TContext> : MonoBehaviour where TContext : class
    {
        /// <summary>The index of the data this cell shows.</summary>
        public int DataIndex { get; set; }

        /// <summary>Receives the view's shared context; a cell that needs none ignores it.</summary>
        public virtual void SetContext(TContext context) { }

        public abstract void UpdateContent(TData itemData);

        public abstract void UpdatePosition(float position);

        public virtual void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
        }
    }

    public class FancyScrollView<TData, TContext> : MonoBehaviour where TContext : class
    {
        [SerializeField] protected float cellInterval = 0.2f;
        [SerializeField] protected float cellOffset = 0.5f;
        [SerializeField] protected bool loop;
        [SerializeField] protected GameObject cellBase;

        protected List<TData> cellData = new List<TData>();
        protected TContext context;

        readonly List<FancyScrollViewCell<TData, TContext>> cells = new List<FancyScrollViewCell<TData, TContext>>();
        readonly HashSet<FancyScrollViewCell<TData, TContext>> filled = new HashSet<FancyScrollViewCell<TData, TContext>>();
        float currentPosition;

        protected void SetContext(TContext context)
        {
            this.context = context;
            foreach (var cell in cells) cell.SetContext(context);
        }

        /// <summary>Shows the data again on every visible cell.</summary>
        protected void UpdateContents()
        {
            filled.Clear();
            UpdatePosition(currentPosition);
        }

        /// <summary>Places the cells for a scroll position (in data indexes; the selected index sits at cellOffset).</summary>
        protected void UpdatePosition(float position)
        {
            currentPosition = position;
            if (cellBase == null || cellInterval <= 0f) return;
            if (cellBase.activeSelf) cellBase.SetActive(false);
            int needed = Mathf.CeilToInt(1f / cellInterval) + 1;
            while (cells.Count < needed) cells.Add(NewCell());
            int count = cellData.Count;
            int first = Mathf.CeilToInt(position - cellOffset / cellInterval);
            for (int index = first; index < first + needed; index++)
            {
                var cell = cells[Mod(index, cells.Count)];
                float cellPosition = (index - position) * cellInterval + cellOffset;
                bool visible = count > 0 && cellPosition >= 0f && cellPosition <= 1f && (loop || (index >= 0 && index < count));
                if (!visible)
                {
                    if (cell.gameObject.activeSelf) cell.SetVisible(false);
                    filled.Remove(cell);
                    continue;
                }
                int dataIndex = loop ? Mod(index, count) : index;
                if (!cell.gameObject.activeSelf) cell.SetVisible(true);
                if (!filled.Contains(cell) || cell.DataIndex != dataIndex)
                {
                    cell.DataIndex = dataIndex;
                    cell.UpdateContent(cellData[dataIndex]);
                    filled.Add(cell);
                }
                cell.UpdatePosition(cellPosition);
            }
        }

        FancyScrollViewCell<TData, TContext> NewCell()
        {
            GameObject go = Instantiate(cellBase, cellBase.transform.parent, false);
            var cell = go.GetComponent<FancyScrollViewCell<TData, TContext>>();
            if (cell == null) throw new InvalidOperationException("cellBase has no " + typeof(FancyScrollViewCell<TData, TContext>).Name);
            cell.SetContext(context);
            return cell;
        }

        static int Mod(int a, int n)
        {
            int m = a % n;
            return m < 0 ? m + n : m;
        }
    }

    /// <summary>Holds the scroll position and moves it to an index over a time (ease out cubic), reporting each change.</summary>
    public class ScrollPositionController : MonoBehaviour
    {
        [SerializeField] bool loop = false;

        Action<float> onUpdatePosition;
        int dataCount;
        float position;
        bool scrolling;
        float from, to, elapsed, duration;

        public void OnUpdatePosition(Action<float> callback)
        {
            onUpdatePosition = callback;
        }

        public void SetDataCount(int count)
        {
            dataCount = count;
        }

        /// <summary>Scrolls to the data index in the given seconds; a looped list takes the shorter way round.</summary>
        public void ScrollTo(int index, float duration)
        {
            float target = index;
            if (loop && dataCount > 0)
            {
                float diff = target - Mod(position, dataCount);
                if (diff > dataCount / 2f) diff -= dataCount;
                if (diff < -dataCount / 2f) diff += dataCount;
                target = position + diff;
            }
            from = position;
            to = target;
            elapsed = 0f;
            this.duration = duration;
            scrolling = true;
            if (duration <= 0f) Step(0f);
        }

        void Update()
        {
            if (scrolling) Step(Time.unscaledDeltaTime);
        }

        void Step(float dt)
        {
            elapsed += dt;
            float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
            float e = 1f - (1f - t) * (1f - t) * (1f - t);
            position = from + (to - from) * e;
            if (t >= 1f)
            {
                scrolling = false;
                position = loop && dataCount > 0 ? Mod(to, dataCount) : to;
            }
            if (onUpdatePosition != null) onUpdatePosition(position);
        }

        static float Mod(float a, int n)
        {
            float m = a % n;
            return m < 0f ? m + n : m;
        }
    }
}
