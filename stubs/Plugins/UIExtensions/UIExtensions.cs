// Stand-in for Unity UI Extensions (UnityEngine.UI.Extensions): UILineRenderer (a UI graphic holding a polyline),
// UILineConnector (sets that polyline through the centres of the given RectTransforms, each Update), NicerOutline
// (an outline effect: keeps its colour; nothing is drawn), and ColorPicker's ColorPickerControl (the picked colour,
// reported to its listeners on each change).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        [SerializeField] float lineThickness = 2f;
        [SerializeField] Vector2[] m_points = new Vector2[0];

        public float LineThickness
        {
            get { return lineThickness; }
            set { lineThickness = value; }
        }

        /// <summary>The line's points, in this graphic's local space.</summary>
        public Vector2[] Points
        {
            get { return m_points; }
            set { m_points = value ?? new Vector2[0]; }
        }
    }

    [RequireComponent(typeof(UILineRenderer))]
    public class UILineConnector : MonoBehaviour
    {
        public RectTransform[] transforms;

        /// <summary>Runs the line through the connected transforms (missing ones are skipped).</summary>
        public void Update()
        {
            var line = GetComponent<UILineRenderer>();
            if (line == null || transforms == null) return;
            var points = new List<Vector2>();
            foreach (RectTransform t in transforms)
                if (t != null) points.Add(line.rectTransform.InverseTransformPoint(t.position));
            line.Points = points.ToArray();
        }
    }

    public class NicerOutline : UIBehaviour
    {
        [SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        public Color effectColor
        {
            get { return m_EffectColor; }
            set { m_EffectColor = value; }
        }
    }
}

namespace UnityEngine.UI.Extensions.ColorPicker
{
    [Serializable]
    public class ColorChangedEvent : UnityEvent<Color> { }

    public class ColorPickerControl : MonoBehaviour
    {
        [SerializeField] Color current = Color.white;

        public ColorChangedEvent onValueChanged = new ColorChangedEvent();

        public Color CurrentColor
        {
            get { return current; }
            set { Change(value); }
        }

        public float R
        {
            get { return current.r; }
            set { Change(new Color(value, current.g, current.b, current.a)); }
        }

        public float G
        {
            get { return current.g; }
            set { Change(new Color(current.r, value, current.b, current.a)); }
        }

        public float B
        {
            get { return current.b; }
            set { Change(new Color(current.r, current.g, value, current.a)); }
        }

        void Change(Color c)
        {
            if (current == c) return;
            current = c;
            onValueChanged.Invoke(c);
        }
    }
}
