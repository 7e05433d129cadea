// Part of the engine stand-in (UnityEngine.UI), for the level tools: a click on a Dropdown opens its list as Unity's does,
// a "Dropdown List" child with one toggle "Item i: text" per option (and its label); a click on an item picks that
// option (onValueChanged) and closes the list.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class Dropdown : IPointerClickHandler
    {
        GameObject list;

        public void OnPointerClick(PointerEventData eventData)
        {
            Show();
        }

        public void Show()
        {
            if (!isActiveAndEnabled || !IsInteractable() || list != null) return;
            list = new GameObject("Dropdown List");
            list.transform.SetParent(transform, false);
            for (int i = 0; i < options.Count; i++)
            {
                var item = new GameObject("Item " + i + ": " + options[i].text);
                item.transform.SetParent(list.transform, false);
                item.AddComponent<Image>();
                var toggle = item.AddComponent<Toggle>();
                toggle.SetIsOnWithoutNotify(i == value);
                int index = i;
                toggle.onValueChanged.AddListener(on => { value = index; Hide(); });
                var label = new GameObject("Item Label");
                label.transform.SetParent(item.transform, false);
                label.AddComponent<Text>().text = options[i].text;
            }
        }

        public void Hide()
        {
            if (list != null) Destroy(list);
            list = null;
        }
    }
}
