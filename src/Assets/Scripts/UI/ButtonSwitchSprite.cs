/*
 * Toggles a button's interactable state and swaps its Image between the on and off sprites. It
 * returns early, leaving the sprite unchanged, when the Button or the Image is missing.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonSwitchSprite : MonoBehaviour {

    public Sprite spriteOn;
    public Sprite spriteOff;

    public void SetButtonEnable(bool enable)
    {
        Button btn = GetComponent<Button>();
        if (btn == null)
            return;
        btn.interactable = enable;
        Image img = btn.gameObject.GetComponent<Image>();
        if (img == null)
            return;
        if (enable)
            img.sprite = spriteOn;
        else
            img.sprite = spriteOff;
    }
}
