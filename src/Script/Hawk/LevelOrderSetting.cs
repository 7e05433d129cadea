/*
 * Holds the reorder dropdown and relays cancel and confirm clicks to whichever callbacks the owner
 * subscribed. A click with no subscriber does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Hawk
{
    public class LevelOrderSetting : MonoBehaviour
    {
        public Dropdown orderDropdown;
        public System.Action onCancelEvent;
        public System.Action onPositiveEvent;

        public void OnCanelClick()
        {
            if (null != onCancelEvent)
            {
                onCancelEvent();
            }
        }

        public void OnPositiveClick(){
            if (null != onPositiveEvent){
                onPositiveEvent();
            }
        }
    }
}
