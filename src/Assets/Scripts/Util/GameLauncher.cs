/*
 * Drives application startup as a chain of callbacks. Start initialises analytics, managers and
 * version bookkeeping, then hands control to PatchManager. Its callback, onStart, loads the game
 * configuration and requests the server configuration, and that request's callback,
 * onInitDataConfig, loads player data and opens the home scene. Version state found in Start is
 * kept in fields and used only in onInitDataConfig, after GameData exists, to run data migrations.
 * Launcher progress rises from 5 to 100 along this path, and missing configuration stops the chain
 * with the launcher still showing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using protobuf;
using HawkHelper;
using UnityEngine.Purchasing;

namespace Hawk
{
    /// <summary>
    /// 启动器
    /// 启动流程：
    /// 1.初始化sdk
    /// 2.显示进度条
    /// 3.初始化控制器
    /// 4.获取游戏更新配置
    /// 5.加载基本资源
    /// 6.获取配置并匹配版本
    /// 7.下载差异资源更新
    /// 8.加载入口场景
    /// </summary>

    public class GameLauncher : BaseMonoSingleton<GameLauncher>
    {
        #region 加密资料
        /// <summary>
        /// Passed to GameConfig.Initialize together with the game data; not used anywhere else
        /// here.
        /// </summary>
        [SerializeField]
        private string iv;
        [SerializeField]
        private string key;
        #endregion

        [SerializeField]
        public GameObject debugViewPrefab;

        /// <summary>
        /// 是否升级了
        /// </summary>
        private bool isUpgradeVersion;
        /// <summary>
        /// Set in Start when the stored version differs from the running one, and read after
        /// GameData is initialised.
        /// </summary>
        private string fromVersion;
        private string toVersion;

        private GameLauncherConfig clientConfig;

        IEnumerator Start()
        {
            clientConfig = GameLauncherConfigCtl.Instance.gameLauncherConfig;

            LauncherView.Instance.SetActive(true);

            // 确保没有开启多指触摸
            Input.multiTouchEnabled = false;

            // 是否启动Test客户端
            ClientVersion.IsTestClient = clientConfig.isTest;

            LauncherView.SetProgress("初始化Fb", 5);
            // Yields a frame so the progress text can be drawn before the SDK initialises.
            yield return null;

            // 初始化Firebase
            yield return new WaitUntil(() =>
            {
                // The predicate returns true on its first check, so startup does not wait for the
                // init callback; an exception is logged and reported, and startup continues.
                try
                {
                    FBAnalytics.enGameChannel = clientConfig.gameChannel;
                    FBAnalytics.init(() =>
                    {
                        // 客户端启动dev统计
                        PbAnalytics.LogAppEvent(enFirebase.on_begin_loading, new Dictionary<string, object>() { { "isTest", ClientVersion.IsTestClient.ToString() } });
                    });
                }
                catch (Exception e)
                {
                    LogUtil.LogException(e);
                    ReportError.Report("GameLauncher.InitSdk:" + e.Message);
                }
                return true;
            });

            // 先初始化相关的控制器
            Singleton<UIManager>.Create();
            Singleton<ContextManager>.Create();

            // 引导事件
            Singleton<HUIEventManager>.Create();

            // The second argument is "2" on iPhone builds and "1" on every other platform.
            PromotionUtil.instance.init(Application.productName,
                Application.platform == RuntimePlatform.IPhonePlayer ? "2" : "1");

            LauncherView.SetProgress("基础库", 10);

            // 初始化基础库模块
            MonoSingleton<UnityMainThreadDispatcher>.Instance.Initialize();
            MonoSingleton<HawkSceneManager>.Instance.Initialize();
            MonoSingleton<NetManager>.Instance.Initialize(timeOut: clientConfig.httpTimeOut);
            Singleton<ReportError>.Instance.Initialize(debug: clientConfig.isTest);
            MonoSingleton<DownLoadManager>.Instance.Initialize(_maxNumberOfDownloads: clientConfig.maxDownloads, _maxNumberOfError: clientConfig.maxErrorDownloads, useLog: clientConfig.useLog);

            ConfigVersion.Initialize();

            // 版本检查
            string versionCode = HPrefs.GetValue<string>("VersionCode", string.Empty);
            bool appIsTest = HPrefs.GetValue<bool>("AppIsTest", false);
            if (!HPrefs.HasKey("HawkPuzzleBox"))
            {
                HPrefs.SetValue<int>("HawkPuzzleBox", 123321);
                if (clientConfig.useLog)
                {
                    LogUtil.LogError("new player!!");
                }
            }

            // Switching between test and release builds wipes all PlayerPrefs; versionCode and
            // appIsTest were read beforehand, so the block below still sees the old values.
            if (appIsTest != clientConfig.isTest)
            {
                LogUtil.LogError("[TestInfo]test版本切换,清除所有数据");
                PlayerPrefs.DeleteAll();
            }

            bool isNew = string.IsNullOrEmpty(versionCode);
            // Runs on first launch, on a version change or on a test switch. When versionCode is
            // empty it differs from the app version, so the launch is also flagged as an upgrade
            // with an empty fromVersion; an upgrade from 1.3.1 to another version records those
            // two strings.
            if (isNew || versionCode != Application.version || appIsTest != clientConfig.isTest)
            {
                FileHelper.WriteAllText(PathHelper.VERSION_FILEPATH, Application.version);
                FileHelper.WriteAllText(PathHelper.APP_IS_TEST_FILEPATH, clientConfig.isTest ? "1" : "0");
                HPrefs.SetValue<bool>("AppIsTest", clientConfig.isTest);
                HPrefs.SetValue<string>("VersionCode", Application.version);

                if (appIsTest != clientConfig.isTest)
                {
                    // Cache files are deleted only on a test switch, not on a plain version
                    // change.
                    onBeforeApplicationUpgrade(versionCode, Application.version);
                }

                if (versionCode != Application.version)
                {
                    isUpgradeVersion = true;
                    fromVersion = versionCode;
                    toVersion = Application.version;
                    ClientVersion.SetUpgrade(isUpgradeVersion, fromVersion, toVersion);
                }
            }

            LauncherView.SetProgress("初始化语言库", 20);
            MonoSingleton<LanguagesManager>.Instance.Initialize();

            yield return null;

            LauncherView.SetProgress("预加载资源", 25);
            // Waits until the home view prefab preload coroutine finishes.
            yield return StartCoroutine(Singleton<UIManager>.Instance.PreLoadObject<GameObject>(UIType.HomeView));

            LauncherView.SetProgress("开始更新", 30);
            // Start ends after this; startup continues in onStart when PatchManager calls it with
            // fresh and cached game data.
            MonoSingleton<PatchManager>.Instance.Initialize(onStart, isTest: clientConfig.isTest, useLog: clientConfig.useLog, devMode: clientConfig.devMode);

            if (clientConfig.isTest)
            {
                // The debug view exists only in test clients.
                var debugView = Instantiate(debugViewPrefab).GetComponent<DebugView>();
                debugView.SetTestServer(clientConfig.isTest);
                debugView.SetDevMode(clientConfig.devMode);
            }
        }

        private void onStart(ResponseGames resGames, ResponseGames cacheGames)
        {
            LauncherView.SetProgress("初始化游戏配置", 50);

            Singleton<GlobalGameController>.Instance.Initialize(clientConfig.globalGameConfig);
            // GameConfig is ready before the server request, whose callback carries the server
            // data into onInitDataConfig.
            Singleton<GameConfig>.Instance.Initialize(resGames, cacheGames, iv, key, clientConfig.useLog);

            LauncherView.SetProgress("初始化云端配置", 60);

            MonoSingleton<ServerConfig>.GetInstance().Initialize(clientConfig.isTest, (serverData) =>
            {
                onInitDataConfig(resGames, cacheGames, serverData);
            },
                clientConfig.useLog);
        }

        private void onInitDataConfig(ResponseGames resGames, ResponseGames cacheGames, ServerData serverData)
        {
            // With no game data at all, or with no server data, startup stops here with an error
            // log and the launcher left at 60%.
            if (resGames == null && cacheGames == null)
            {
                HawkLog.LogError("游戏启动失败，没有合适的关卡配置数据");
                return;
            }

            if (serverData == null)
            {
                HawkLog.LogError("进入游戏失败，没有合适的游戏配置数据!!");
                return;
            }

            LauncherView.SetProgress("初始化历史数据", 70);
            // GameData must be initialised before the migrations and updateLockState, which read
            // or change it.
            GameData.Instance.Initialize(serverData);

            // 回调升级，迁移数据
            if (isUpgradeVersion)
            {
                onAfterApplicationUpgrage(fromVersion, toVersion);
            }

            // 强对话处理器
            MonoSingleton<DialogLogic>.Instance.Initialize(new IDiaplayDialog[]
            {
                MonoSingleton<NewFeaturesLogic>.Instance,
                MonoSingleton<UnlockGameLogic>.Instance,
                MonoSingleton<NewPlayerRewardLogic>.Instance,
                MonoSingleton<GamePlayTimeLogic>.Instance,
                MonoSingleton<DiscountLogic>.Instance,
            });

            MonoSingleton<NewPlayerRewardLogic>.Instance.Initialize(serverData.newPlayerReward.GetRewards());
            // 本地推送
            MonoSingleton<LocalNotificationManager>.Instance.Initialize();

            //客户端启动完成dev统计
            PbAnalytics.LogAppEvent(enFirebase.on_end_loading, new Dictionary<string, object>() { { "isTest", ClientVersion.IsTestClient.ToString() } });

            // At 100% the action loads the home scene; only after that load is the launcher hidden
            // and HomeContext pushed.
            LauncherView.SetProgress("进入游戏", 100, action: () =>
            {
                HawkSceneManager.DelayLoadToHome(0, false, () =>
                {
                    LauncherView.Instance.SetActive(false);
                    Singleton<ContextManager>.Instance.Push(new HomeContext());
                });
            });

            // update gameLock state temp
            MonoSingleton<GameLockData>.Instance.updateLockState();

            //初始化日常活动倒计时计时器
            MonoSingleton<TaskManager>.GetInstance().startDailyTimer();

            //游戏时间统计
            MonoSingleton<TaskManager>.GetInstance().starGameTimeCounter();

            // 启动促销
            if (MonoSingleton<ServerConfig>.GetInstance().GetServerData().adsettings.IsInnerAdsSwitchOn())
            {
                // Inner promotions are loaded only when the server's ad settings switch them on.
                PromotionUtil.instance.load();
            }

            AdsManager.CreateAd(AdPosition.BannerHome);
        }

        /// <summary>
        /// Ignores both version strings and deletes every cache file.
        /// </summary>
        private void onBeforeApplicationUpgrade(string from, string to)
        {
            // 升级
            FileHelper.DeleteAllCacheFiles();
        }

        private void onAfterApplicationUpgrage(string fromVersion, string toVersion)
        {
            // v1.3.0 数字链与数独数据错乱
            if (fromVersion == "1.3.0" || fromVersion == "1.3.1")
            {
                LogUtil.LogError("SectionDataProgress0:" + JsonHelper.SerializeObject(GameData.Instance));
                // Only upgrades from 1.3.0 or 1.3.1 swap the NUMBERLINK and SUDOKU data, logging
                // GameData as JSON before and after; an empty fromVersion from a first launch
                // matches neither.
                GameData.SwapGameData(GameType.NUMBERLINK, GameType.SUDOKU);
                LogUtil.LogError("SectionDataProgress1:" + JsonHelper.SerializeObject(GameData.Instance));
            }
        }
    }
}
