// Stand-in for Unity UI Extensions' ColorPicker HexColorField: the picker's hex input field. Typing a hex colour
// (RGB, RGBA, RRGGBB or RRGGBBAA, '#' optional) sets the picker's colour; the field shows each colour the picker takes.
namespace UnityEngine.UI.Extensions.ColorPicker
{
    [RequireComponent(typeof(InputField))]
    public class HexColorField : MonoBehaviour
    {
        public ColorPickerControl ColorPicker;
        public bool displayAlpha;
        InputField hexInputField;

        void Awake()
        {
            hexInputField = GetComponent<InputField>();
            hexInputField.onEndEdit.AddListener(UpdateColor);
            ColorPicker.onValueChanged.AddListener(UpdateHex);
        }

        void OnDestroy()
        {
            hexInputField.onEndEdit.RemoveListener(UpdateColor);
            ColorPicker.onValueChanged.RemoveListener(UpdateHex);
        }

        void UpdateHex(Color newColor)
        {
            hexInputField.text = displayAlpha ? ColorUtility.ToHtmlStringRGBA(newColor) : ColorUtility.ToHtmlStringRGB(newColor);
        }

        void UpdateColor(string newHex)
        {
            Color color;
            if (ColorUtility.TryParseHtmlString("#" + newHex.TrimStart('#'), out color))
                ColorPicker.CurrentColor = color;
            else
                Debug.Log("hex value is in the wrong format, valid formats are: #RGB, #RGBA, #RRGGBB and #RRGGBBAA (# is optional)");
        }
    }
}
