/*
 * Relays a toggle turning on as its bound index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kami
{
    public class ToggleHelper : MonoBehaviour
    {
        public Image bg;
        int index;
        public System.Action<int> valueAction;
        public void SetBgColor(Color color)
        {
            bg.color = color;
        }

        public void OnToggleValueChanged(bool isOn)
        {
            // Turning a toggle off is ignored, so only the newly selected toggle reports; the
            // index is zero until BindIndex runs.
            if (isOn && valueAction != null)
            {
                valueAction(index);
            }
        }

        public void BindIndex(int index)
        {
            this.index = index;
        }
    }
}
