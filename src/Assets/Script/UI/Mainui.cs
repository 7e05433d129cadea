/*
 * Main game UI that keeps a static instance and, while enabled, forwards the reset, hint and
 * skip-guide UI events to LevelGenerator. It also sets the tip text and shows or hides the
 * multi-colour tip object. Listeners are added in OnEnable and removed in OnDisable, so a disabled
 * panel receives none of these events.
 */
using Coffee.UIParticleExtensions;
using CovertLines;
using DG.Tweening;
using Hawk;
using ObjCRuntime;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Plumber
{
    public class MainUi : MonoBehaviour
    {
        public static MainUi Instance;
        [SerializeField]
        private Text txtTip;
        [SerializeField]
        GameObject goMulColorTip;
        void Awake()
        {
            Instance = this;
        }
        public void OnBtnBackClicked()
        {
            // LoadScene takes effect after the current frame, so hiding the instance below still
            // runs before the scene switches.
            SceneManager.LoadScene("Home");
            if (Instance)
            {
                Instance.gameObject.SetActive(false);
            }
        }
        void Start()
        {
            // The handler removes itself on the first active-scene change, so it runs at most once
            // per subscription.
            SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
        }
        private void OnEnable()
        {
            Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.UI_Game_Reset, OnGameReset);
            Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.UI_Game_Hint, OnGameHint);
            Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.UI_Skip_NewbieGuide, OnSkipNewbieGuide);
        }

        private void OnDisable()
        {
            Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.UI_Game_Reset, OnGameReset);
            Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.UI_Game_Hint, OnGameHint);
            Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.UI_Skip_NewbieGuide, OnSkipNewbieGuide);
        }


        private void OnGameReset(HUIEvent uiEvent)
        {
            MonoSingleton<LevelGenerator>.Instance.ResetPipesFront();
        }
        private void OnGameHint(HUIEvent uIEvent)
        {
            // Passes a count of 5 to LevelGenerator's random pipe hint.
            MonoSingleton<LevelGenerator>.Instance.RandomHintPipes(5);
        }
        private void OnSkipNewbieGuide(HUIEvent hUIEvent)
        {
            MonoSingleton<LevelGenerator>.Instance.SkipNewbieGuide();
        }
        private void SceneManager_activeSceneChanged(Scene arg0, Scene arg1)
        {
            SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
        }
        public void OnBtnNextClicked()
        {
            LevelManager.playNextLevel(null);
        }

        /// <summary>
        /// txtTip is assigned in the Inspector; calling this before it is set throws.
        /// </summary>
        public void SetTipText(string txt)
        {
            txtTip.text = txt;
        }
        /// <summary>
        /// 通关
        /// </summary>
        public void SetCompleted(bool complete)
        {
        }

        public void SetHasMulColor(bool isMulColor)
        {
            goMulColorTip.SetActive(isMulColor);
        }

    }
}
