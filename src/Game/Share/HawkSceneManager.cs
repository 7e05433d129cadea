/*
 * Tracks the active scene through Unity SceneManager events and offers static helpers to load
 * scenes and classify them by name. Initialize must run before the handlers fire. sceneLoaded
 * broadcasts UI_OnLoad_GameScene, and OnLoadedScene then turns off extra EventSystems and
 * AudioListeners in game scenes. activeSceneChanged stores the scene name and starts a real-time
 * timer for game scenes. sceneUnloaded logs the elapsed time as an analytics event. Scene
 * classification treats any non-empty name other than Home, GameLauncher and Loading as a game
 * scene.
 */
using System;
using System.Collections;
using Hawk;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class HawkSceneManager : BaseMonoSingleton<HawkSceneManager>
    {
        /// <summary>
        /// Static, so IsHome, IsGame and the other no-argument checks work without the instance. It
        /// stays null until the first activeSceneChanged event, and IsGame() is false until then.
        /// </summary>
        static private string activeSceneName;
        private float enterTime = 0.0f;
        public static float t;
         /// <summary>
         /// Adds handlers and never removes them, so each extra call would make every event fire
         /// its handler one more time.
         /// </summary>
         public void Initialize()
        {
            SceneManager.sceneLoaded += SceneManager_sceneLoaded;
            SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
            SceneManager.sceneUnloaded += SceneManager_sceneUnloaded;
            Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.UI_OnLoad_GameScene, OnLoadedScene);
        }

        private void SceneManager_sceneUnloaded(Scene arg0)
        {
            // Uses the stored activeSceneName rather than the unloaded scene passed in, and skips
            // logging when the game type is UNKNOW.
            if (IsGame() && LevelManager.gameType != GameType.UNKNOW)
            {
                OnLeaveGameScene(activeSceneName, LevelManager.gameType);
            }
        }

        private void SceneManager_activeSceneChanged(Scene arg0, Scene arg1)
        {
            // Stores the newly active scene's name before the check, so IsGame() below classifies
            // the new scene.
            activeSceneName = arg1.name;
            if (IsGame() && LevelManager.gameType != GameType.UNKNOW)
            {
               OnEnterGameScene(activeSceneName, LevelManager.gameType); 
            }
        }

        private void OnLoadedScene(HUIEvent hUIEvent)
        {
            if (hUIEvent.m_eventParams.isGameScene)
            {
                disableSingleComponent();
            }
                
        }

        private void OnEnterGameScene(string sceneName, GameType gameType)
        {
            LogUtil.LogError("OnEnterGameScene:" + sceneName + "  " + gameType);
            enterTime = Time.realtimeSinceStartup;
        }
        
        private void OnLeaveGameScene(string sceneName, GameType gameType)
        {
            LogUtil.LogError("OnLeaveGameScene:" + sceneName + "  " + gameType);
            // Real time since the last OnEnterGameScene, so pauses and timeScale changes do not
            // shorten it. If no enter was recorded, enterTime is still 0 and the result is the
            // total time since startup.
            float time = Time.realtimeSinceStartup - enterTime;
            PbAnalytics.LogAppEvent(enFirebase.gamemode_usage, new System.Collections.Generic.Dictionary<string, object>()
            {
                {"from", LevelManager.gameType.ToString()},
                {"time", time}
            });
        }

        private void disableSingleComponent()
        {
            // Keeps the first EventSystem that FindObjectsOfType returns and deactivates the
            // GameObjects of the rest. Only active objects are found, so ones already disabled are
            // ignored.
            EventSystem[] objs = GameObject.FindObjectsOfType<EventSystem>();
            if (objs.Length > 1)
            {
                for (int i = 1; i < objs.Length; i++)
                {
                    objs[i].gameObject.SetActive(false);
                }
            }

            // Extra AudioListeners are only disabled rather than deactivated, so their GameObjects
            // stay active.
            AudioListener[] audios = GameObject.FindObjectsOfType<AudioListener>();
            if (audios.Length > 1)
            {
                for (int i = 1; i < audios.Length; i++)
                {
                    audios[i].enabled = false;
                }
            }
        }

        private void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
        {
            stUIEventParams tParams = new stUIEventParams();
            // IsGame() reads the stored activeSceneName rather than arg0, the scene that has just
            // loaded.
            tParams.isGameScene = IsGame();
            Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.UI_OnLoad_GameScene, tParams);
        }

        //动态加载同步加载场景
        static public void LoadScene(string sceneName, Action callback = null)
        {
            SceneManager.LoadScene(sceneName);
            callback?.Invoke();
        }

        //动态加载异步加载场景
        static public void LoadSceneAsync(string sceneName, bool showLoading = true, Action callback = null)
        {
            Instance.StartCoroutine(_LoadSceneAsync(sceneName, showLoading, callback));
        }

        static IEnumerator _LoadSceneAsync(string sceneName, bool showLoading, Action callback = null)
        {
            // The loading view is pushed before the load starts and popped only after the
            // operation completes.
            ContextManager.Instance.Push(new SceneLoadingContext());
            AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
            // With activation held back, the load stops at progress 0.9. When progress is still
            // below that, the coroutine waits a single frame before activation is released.
            operation.allowSceneActivation = false;
            if (operation.progress < 0.9)
            {
                yield return null;
            }
            operation.allowSceneActivation = true;
            yield return operation;

            ContextManager.Instance.Pop(UIType.SceneLoadingView, true);
            callback?.Invoke();
        }

        static public void DelayLoadToHome(float time, bool showHomeView = true, Action callback = null)
        {
            Instance.StartCoroutine(_DelayLoadToHome(time, showHomeView, callback));
        }

        static IEnumerator _DelayLoadToHome(float time, bool showHomeView = true, Action callback = null)
        {
            yield return new WaitForSeconds(time);
            // WaitForSeconds above uses scaled time, so with timeScale 0 the wait never ends.
            // After the wait, this line waits until Home has fully loaded.
            yield return SceneManager.LoadSceneAsync("Home");

            if (showHomeView)
            {
                ContextManager.Instance.Push(new HomeContext());
            }
            callback?.Invoke();
         }

        static public bool IsHome()
        {
            return activeSceneName == "Home";
        }

        static public bool IsHome(string sceneName)
        {
            return sceneName == "Home";
        }

        static public bool IsLauncher()
        {
            return activeSceneName == "GameLauncher";
        }

        static public bool IsLauncher(string sceneName)
        {
            return sceneName == "GameLauncher";
        }

        static public bool IsLoading()
        {
            return activeSceneName == "Loading";
        }

        static public bool IsLoading(string sceneName)
        {
            return sceneName == "Loading";
        }

        static public bool IsGame()
        {
            return IsGame(activeSceneName);
        }

        /// <summary>
        /// For example, "Level1" is a game scene, while null, an empty string, "Home",
        /// "GameLauncher" and "Loading" are not.
        /// </summary>
        static public bool IsGame(string sceneName)
        {
            return !String.IsNullOrEmpty(sceneName) 
                   && !IsHome(sceneName)
                   && !IsLauncher(sceneName)
                   && !IsLoading(sceneName);
        }
    }
