// Stand-in for UnityEngine.UI: the components keep the state the code sets (text, colour, sprite, listeners, values);
// nothing is drawn. Buttons, toggles and input fields answer the stand-in's pointer and typing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract partial class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        Material mat;
        // no material set: the default UI material, as Unity's Graphic gives
        public virtual Material material { get { return mat ?? defaultGraphicMaterial; } set { mat = value; } }
        public static Material defaultGraphicMaterial { get; } = new Material { name = "Default UI Material" };
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        /// <summary>
        /// SetAllDirty, SetVerticesDirty and SetNativeSize do nothing in this stub, while Unity's
        /// Graphic marks the graphic for rebuilding or resizes it to its content.
        /// </summary>
        public void SetAllDirty() { }
        public void SetVerticesDirty() { }
        public virtual void SetNativeSize() { }
        /// <summary>
        /// Sets the colour's alpha at once and ignores duration and ignoreTimeScale; Unity instead
        /// fades the CanvasRenderer's alpha over the duration and leaves color unchanged.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { Color c = color; c.a = alpha; color = c; }
    }

    public abstract partial class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public partial class Text : MaskableGraphic
    {
        string value = "";
        public virtual string text { get { return value; } set { this.value = value ?? ""; } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public bool supportRichText { get; set; } = true;
        public bool resizeTextForBestFit { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        /// <summary>
        /// Rough estimates from character and line counts, where Unity measures the laid-out text
        /// with the font; a 10-character text at size 14 gives a width of 70, and two lines at
        /// spacing 1 give a height of 28.
        /// </summary>
        public float preferredWidth { get { return value.Length * fontSize * 0.5f; } }
        public float preferredHeight { get { return (value.Count(c => c == '\n') + 1) * fontSize * lineSpacing; } }
    }

    public partial class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get { return overrideValue ?? sprite; } set { overrideValue = value; } }
        Sprite overrideValue;
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; }
        public enum OriginVertical { Bottom, Top }
        public int fillOrigin { get; set; }
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
        float fill = 1f;
        public bool preserveAspect { get; set; }
        public override void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = sprite.rect.size;
        }
    }

    public partial struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
    }

    public partial class Selectable : UIBehaviour
    {
        bool interactableValue = true;
        public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.white, disabledColor = Color.gray, colorMultiplier = 1f, fadeDuration = 0.1f };
        public bool interactable { get { return interactableValue; } set { interactableValue = value; } }
        public Graphic targetGraphic { get; set; }
        /// <summary>
        /// Only the nearest parent CanvasGroup is checked here, whereas Unity's Selectable walks up
        /// through the parent groups and honours ignoreParentGroups.
        /// </summary>
        public bool IsInteractable() { return interactableValue && (GetComponentInParent<CanvasGroup>() == null || GetComponentInParent<CanvasGroup>().interactable); }
        public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
    }

    public partial class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent clicked = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return clicked; } set { clicked = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !isActiveAndEnabled || !IsInteractable()) return;
            clicked.Invoke();
        }
    }

    public partial class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        bool on;
        ToggleGroup toggleGroup;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public Graphic graphic;

        public ToggleGroup group
        {
            get { return toggleGroup; }
            set
            {
                if (toggleGroup != null) toggleGroup.toggles.Remove(this);
                toggleGroup = value;
                if (value != null && !value.toggles.Contains(this)) value.toggles.Add(this);
                if (value != null && on) value.NotifyOn(this);
            }
        }
        public bool isOn { get { return on; } set { Set(value, true); } }
        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        void Set(bool value, bool notify)
        {
            if (on == value) return;
            on = value;
            if (on && toggleGroup != null) toggleGroup.NotifyOn(this);
            if (notify) onValueChanged.Invoke(on);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !isActiveAndEnabled || !IsInteractable()) return;
            if (on && toggleGroup != null && !toggleGroup.allowSwitchOff) return;
            isOn = !isOn;
        }
    }

    public partial class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }
        internal void NotifyOn(Toggle t) { foreach (Toggle o in toggles.ToArray()) if (o != t && o.isOn) o.isOn = false; }
        public bool AnyTogglesOn() { return toggles.Any(o => o.isOn); }
        public IEnumerable<Toggle> ActiveToggles() { return toggles.Where(o => o.isOn); }
        public void SetAllTogglesOff() { foreach (Toggle o in toggles.ToArray()) o.SetIsOnWithoutNotify(false); }
        public void RegisterToggle(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
        public void UnregisterToggle(Toggle t) { toggles.Remove(t); }
    }

    public partial class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        string value = "";
        public Text textComponent;
        public Graphic placeholder;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();

        public string text
        {
            get { return value; }
            set
            {
                string v = value ?? "";
                if (this.value == v) return;
                this.value = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>Stand-in only: what typing the text and leaving the field does.</summary>
        public void Type(string v)
        {
            text = v;
            onEndEdit.Invoke(this.value);
        }
    }
}

namespace UnityEngine
{
    [Serializable]
    public partial class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }
}

namespace UnityEngine.UI
{
    public abstract partial class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public TextAnchor childAlignment { get; set; }
    }

    public abstract partial class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childControlWidth { get; set; }
        public bool childControlHeight { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
    }

    public partial class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public partial class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public partial class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;
    }

    public static partial class LayoutRebuilder
    {
        /// <summary>
        /// Empty in this stub, while Unity recalculates the layout under layoutRoot at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    public static partial class LayoutUtility
    {
        /// <summary>The largest preferred height of the layout elements on the object (its Texts and Images); 0 without any.</summary>
        public static float GetPreferredHeight(RectTransform rect)
        {
            float height = 0f;
            foreach (Text text in rect.GetComponents<Text>())
            {
                if (text.enabled) height = Mathf.Max(height, text.preferredHeight);
            }
            foreach (Image image in rect.GetComponents<Image>())
            {
                Sprite sprite = image.overrideSprite;
                if (image.enabled && sprite != null) height = Mathf.Max(height, sprite.rect.height * 100f / sprite.pixelsPerUnit);
            }
            return height;
        }
    }

    public partial class Dropdown : Selectable
    {
        public partial class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        int selected;
        public Text captionText;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get { return selected; }
            set { SetValue(value, true); }
        }
        public void SetValueWithoutNotify(int input) { SetValue(input, false); }
        void SetValue(int v, bool notify)
        {
            v = Mathf.Clamp(v, 0, Math.Max(0, options.Count - 1));
            if (v == selected) return;
            selected = v;
            RefreshShownValue();
            if (notify) onValueChanged.Invoke(selected);
        }
        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = selected < options.Count ? options[selected].text : "";
        }
        public void AddOptions(List<string> texts) { foreach (string t in texts) options.Add(new OptionData(t)); RefreshShownValue(); }
        public void AddOptions(List<OptionData> list) { options.AddRange(list); RefreshShownValue(); }
        public void AddOptions(List<Sprite> images) { foreach (Sprite s in images) options.Add(new OptionData(s)); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); selected = 0; RefreshShownValue(); }
    }
}

namespace UnityEngine.UI
{
    public partial class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float current, min, max = 1f;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public bool wholeNumbers { get; set; }
        public float minValue { get { return min; } set { min = value; Set(current, false); } }
        public float maxValue { get { return max; } set { max = value; Set(current, false); } }
        public float value { get { return current; } set { Set(value, true); } }
        public float normalizedValue { get { return Mathf.Approximately(min, max) ? 0f : Mathf.InverseLerp(min, max, current); } set { value = Mathf.Lerp(min, max, value); } }
        public void SetValueWithoutNotify(float input) { Set(input, false); }
        void Set(float v, bool notify)
        {
            v = Mathf.Clamp(v, min, max);
            if (wholeNumbers) v = Mathf.Round(v);
            if (v == current) return;
            current = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    public partial class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        Vector2 normalized = new Vector2(0f, 1f);
        /// <summary>
        /// Only stores the value and raises onValueChanged, even when the value is unchanged;
        /// Unity's ScrollRect moves the content to match, and this stub never touches content.
        /// </summary>
        public Vector2 normalizedPosition { get { return normalized; } set { normalized = value; onValueChanged.Invoke(value); } }
        public float verticalNormalizedPosition { get { return normalized.y; } set { normalizedPosition = new Vector2(normalized.x, value); } }
        public float horizontalNormalizedPosition { get { return normalized.x; } set { normalizedPosition = new Vector2(value, normalized.y); } }
        public void StopMovement() { velocity = Vector2.zero; }
    }

    public partial class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }

        /// <summary>The canvas scale factor Unity's CanvasScaler sets for the 1080x1920 screen.</summary>
        void Update()
        {
            Canvas canvas = GetComponent<Canvas>();
            // Other scale modes leave scaleFactor as it is here, whereas Unity's CanvasScaler sets
            // the factor for those modes too.
            if (canvas == null || uiScaleMode != ScaleMode.ScaleWithScreenSize) return;
            float w = Screen.width / referenceResolution.x, h = Screen.height / referenceResolution.y;
            float scale;
            if (screenMatchMode == ScreenMatchMode.Expand) scale = Mathf.Min(w, h);
            else if (screenMatchMode == ScreenMatchMode.Shrink) scale = Mathf.Max(w, h);
            else scale = Mathf.Pow(2f, Mathf.Lerp(Mathf.Log(w, 2f), Mathf.Log(h, 2f), matchWidthOrHeight));
            canvas.scaleFactor = scale;
        }
    }

    public partial class GraphicRaycaster : UIBehaviour { }
}
