/*
 * Options panel that stores itself as a static instance on Awake and starts hidden; Show toggles
 * it and the close button hides it.
 */
using Newtonsoft.Json;
using ToyBlast;
using UnityEngine;
using UnityEngine.UI;

namespace Plumber
{
    // 节点Options
    public class UINodeOptions : MonoBehaviour
    {
        public static UINodeOptions Instance;
        // Use this for initialization
        void Awake()
        {
            Instance = this;
            gameObject.SetActive(false);
        }
        public void Show(bool value)
        {
            gameObject.SetActive(value);
        }
        public void OnBtnClose()
        {
            Show(false);
        }
    }
}
