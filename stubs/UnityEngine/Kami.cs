// Part of the engine stand-in (UnityEngine.UI), for the Kami level tools: a click on a Dropdown opens its list as
// Unity's does, a "Dropdown List" with one toggle "Item i: text" per option; a click on an item picks that option
// (onValueChanged) and closes the list.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class Dropdown : IPointerClickHandler
    {
        GameObject list;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !isActiveAndEnabled || !IsInteractable()) return;
            Show();
        }

        public void Show()
        {
            if (list != null) return;
            list = new GameObject("Dropdown List");
            list.transform.SetParent(transform, false);
            for (int i = 0; i < options.Count; i++)
            {
                int index = i;
                var item = new GameObject("Item " + i + ": " + options[i].text);
                item.transform.SetParent(list.transform, false);
                item.AddComponent<Image>();
                var toggle = item.AddComponent<Toggle>();
                toggle.SetIsOnWithoutNotify(i == value);
                toggle.onValueChanged.AddListener(on => { value = index; Hide(); });
            }
        }

        public void Hide()
        {
            if (list != null) Destroy(list);
            list = null;
        }
    }
}
