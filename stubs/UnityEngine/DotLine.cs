// Part of the engine stand-in (UnityEngine.UI), for the DotLine level editor's choices: a Dropdown clicked opens its list
// as Unity does ("Dropdown List" under the dropdown, a toggle "Item i: text" an option, the chosen one on); clicking an
// item chooses that option and closes the list.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class Dropdown : IPointerClickHandler
    {
        GameObject list;

        public virtual void OnPointerClick(PointerEventData eventData)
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
                var item = new GameObject("Item " + i + ": " + options[i].text);
                item.transform.SetParent(list.transform, false);
                item.AddComponent<Image>();
                var label = new GameObject("Item Label").AddComponent<Text>();
                label.transform.SetParent(item.transform, false);
                label.text = options[i].text;
                var toggle = item.AddComponent<Toggle>();
                toggle.SetIsOnWithoutNotify(i == value);
                int index = i;
                toggle.onValueChanged.AddListener(on => { value = index; Hide(); });
            }
        }

        public void Hide()
        {
            if (list == null) return;
            Destroy(list);
            list = null;
        }
    }
}
