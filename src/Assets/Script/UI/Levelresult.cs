/*
 * Level-result panel that stores itself as a static instance, starts hidden, is shown through
 * Show, and on the next button asks LevelGenerator to load the next level, then hides.
 */
using UnityEngine;

namespace Plumber
{
    public class Levelresult : MonoBehaviour
    {
        public static Levelresult Instance;
        // Use this for initialization
        void Awake()
        {
            Instance = this;
            gameObject.SetActive(false);
        }
        public void Show()
        {
            gameObject.SetActive(true);
        }
        /// <summary>
        /// 加载下一个关卡
        /// </summary>
        public void OnBtnNextClicked()
        {
            MonoSingleton<LevelGenerator>.Instance.LoadNextLevel(0);
            gameObject.SetActive(false);
        }

    }
}
