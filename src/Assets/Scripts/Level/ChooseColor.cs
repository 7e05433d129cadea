/*
 * Runs a modal color-picker dialog. Show activates it, loads a starting color and stores a
 * callback, and the picker's change events keep track of the chosen color. OK passes the last
 * reported color to the callback and hides the dialog; Cancel just hides it.
 */
using UnityEngine;
using UnityEngine.UI.Extensions.ColorPicker;

public class ChooseColor : MonoBehaviour {

    public ColorPickerControl picker;
    private Color selectColor;
    public static ChooseColor instance;
    private System.Action<Color> callback;
	// Use this for initialization
	void Awake() {
        instance = this;
    }

    void Start() {
        picker.onValueChanged.AddListener(delegate (Color color)
        {
            selectColor = color;
        });
    }

    public void Show(System.Action<Color> callback,Color defaultColor) {
        this.gameObject.SetActive(true);
        this.callback = callback;
        picker.R = defaultColor.r;
        picker.G = defaultColor.g;
        picker.B = defaultColor.b;
        // Color.clear means there is no earlier color, so in that case the picker's current color
        // is left as it is.
        if (defaultColor != Color.clear) {
            picker.CurrentColor = defaultColor;
        }
    }

    public void OnOkClick() {
        if (callback != null) {
            callback.Invoke(selectColor);
        }
        Hide();
    }

    public void OnCancelClick() {
        Hide();
    }
    public void Hide() {
        this.gameObject.SetActive(false);
    }
}
