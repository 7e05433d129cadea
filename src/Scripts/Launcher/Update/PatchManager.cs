/*
 * Updates game and server configuration at launch and reports the result through one callback.
 * Initialize reads the stored config versions and the list of bundled section files. Then, when
 * the network is reachable, it sends two GET requests at once under a 4-second timer. Each
 * response handler increments ContextHttpCount, whose setter queues a main-thread check: any
 * recorded error ends with Failed, and a count of 2 moves on to tryUpdateLevelConfig. That step
 * restarts the timer and queues downloads for section files that are neither on disk nor bundled;
 * when all succeed, saveToFile writes the new configs and versions. Success, failure and timeout
 * are all reported through CallPatchFinished.
 */
using Hawk;
using ProtoBuf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// 资源更新
/// </summary>
public enum enPatchState
{
	None,
	Success,
	Failed
}

namespace Hawk
{
public class PatchManager :BaseMonoSingleton<PatchManager>
{
	#region Paths

	// 测试服务器地址
	public static string testLevelDataUrl =
        $"http://test.puzzle-server.example/api/puzzlebox/gameconfig?pv={{0}}&dv={{1}}&did={{2}}&time={DateTime.Now.ToUnixTime()}";

	// 正式服务器
	public static string onlineLevelDataUrl =
		 $"http://www.puzzle-server.example/api/puzzlebox/gameconfig?pv={{0}}&dv={{1}}&did={{2}}&time={DateTime.Now.ToUnixTime()}";

	/// <summary>
	/// In these templates, as in the game-config ones above, doubled braces become {0}-style
	/// placeholders for string.Format. The time value is fixed once, when the static fields are
	/// initialized, not on each request.
	/// </summary>
	public static string TEST_SERVERCONFIG_URL = $"http://test.puzzle-server.example/api/puzzlebox/settings_v3?platform={{0}}&did={{1}}&version={{2}}&time={DateTime.Now.ToUnixTime()}";
	public static string ONLINE_SERVERCONFIG_URL = $"http://www.puzzle-server.example/api/puzzlebox/settings_v3?platform={{0}}&did={{1}}&version=2&time={DateTime.Now.ToUnixTime()}";

	#endregion Paths

	/// <summary>
	/// These strings are also passed on as PatchReason and as the Reason in analytics.
	/// </summary>
	public const string Error_Timeout1 = "Timeout1";
	public const string Error_Timeout2 = "Timeout2";
	public const string Error_NoInternet = "NoInternet ";
	public const string Error_ServerError = "Server Error";
	private string errorMsg = string.Empty;
	/// <summary>
	/// mHttpCount counts finished initial requests, successful or not; mHttpErrorCount counts the
	/// ones that failed or could not be parsed.
	/// </summary>
	private int mHttpCount = 0;
	private int mHttpErrorCount = 0;

	public static string Version = "0";

	/// <summary>
	/// Each assignment queues the handler on the main-thread dispatcher with the new value
	/// captured, so the follow-up logic runs on Unity's main thread whichever thread the response
	/// callback ran on.
	/// </summary>
	private int ContextHttpCount
	{
		get
		{
			return mHttpCount;
		}
		set
		{
			mHttpCount = value;
			if (onContextHttpCountChanged != null)
			{
				UnityMainThreadDispatcher.EnqueueAction(() =>
				{
					onContextHttpCountChanged(value);
				});
			}
		}
	}

	private Action<int> onContextHttpCountChanged;
	private Coroutine timeOutCoroutine;
	/// <summary>
	/// Static, so other code can read the outcome and reason after the callback has fired.
	/// </summary>
	public static enPatchState EnPatchState { get; private set; }
	public static string PatchReason { get; private set; }
	private int downLoadCount = 0;
	private Action<ResponseGames, ResponseGames> onPatchFinished;

	private bool UseLog = false;
	private bool DevMode = false;
	private bool IsTest = false;
	private List<TaskSection> downLoadList = new List<TaskSection>();
	private ResponseGames games;

	private ResponseGames mTempGameConfig;
	private ServerData mTempServerConfig;
	/// <summary>
	/// Must equal the number of requests sent in beginUpdate; the level update starts only when the
	/// count reaches it.
	/// </summary>
	private readonly int fixedHttpCount = 2;

	private string gameConfigUrl
	{
		get
		{
			return IsTest ? testLevelDataUrl : onlineLevelDataUrl;
		}
	}

	public string getServerConfigUrl(int version)
	{
		// Fills the platform code, the device identifier and the given version into the chosen
		// template.
		return string.Format(IsTest ? TEST_SERVERCONFIG_URL : ONLINE_SERVERCONFIG_URL, Platform, SystemInfo.deviceUniqueIdentifier, version);
	}

	/// <summary>
	/// A null callback is only logged; the update still runs, and CallPatchFinished then skips the
	/// callback but still logs analytics. Versions and the bundled file list are loaded before
	/// beginUpdate because the request URLs and the file checks need them.
	/// </summary>
	public void Initialize(Action<ResponseGames, ResponseGames> onFinished, bool isTest, bool useLog = false, bool devMode = false)
	{
		UseLog = useLog;
		DevMode = devMode;
		IsTest = isTest;
		mConfigVersion = ConfigVersion.GetConfigVersion();
		mInnerSectionFileList = new InnerSectionFileList().Initialize();
		if (onFinished == null)
		{
			LogUtil.LogError("未设置完成的回调！！！");
		}

		onPatchFinished = onFinished;
		onContextHttpCountChanged = _onContextHttpCountChanged;
		beginUpdate();
	}

	protected override void onAwake()
	{
	}

	/// <summary>
	/// With no stored version this returns 0, so the request asks as if nothing were stored.
	/// </summary>
	private int GetGameConfigVersion()
	{
		if (mConfigVersion == null)
		{
			return 0;
		}
		return mConfigVersion.GameConfigVersion;
	}

	private int GetServerConfigVersion()
	{
		if (mConfigVersion == null)
		{
			return 0;
		}
		return mConfigVersion.ServerConfigVersion;
	}

	private ConfigVersion mConfigVersion;
    private InnerSectionFileList mInnerSectionFileList;

    private int Platform
    {
        get
        {
			switch (Application.platform)
			{
				case RuntimePlatform.IPhonePlayer:
					return 2;

				case RuntimePlatform.Android:
					return 1;

				default:

					return 1;
			}
        }
    }

    /// <summary>
    /// 关闭请求超时协程
    /// </summary>
    private void stopTimeOutCoroutine()
	{
		if (timeOutCoroutine != null)
		{
            MonoSingleton<PatchManager>.Instance.StopCoroutine(timeOutCoroutine);
			timeOutCoroutine = null;
		}
	}

	/// <summary>
	/// 触发完成回调
	/// </summary>
	private void CallPatchFinished(enPatchState enPatchState, string reason = null)
	{
		// The timer is stopped first, so a pending timeout cannot report Failed after this result.
		stopTimeOutCoroutine();
		LogUtil.Log("CallPatchFinished 1");

		if (onPatchFinished != null)
		{
			LogUtil.Log("CallPatchFinished 2");
			// The callback receives the config loaded from "pb_game" through ResourceLoader, not
			// mTempGameConfig directly. If that data is empty, games keeps its previous value,
			// which is null on the first call. The same object is passed as both arguments.
			byte[] data = MonoSingleton<ResourceLoader>.Instance.LoadConfig("pb_game");
			if (data != null && data.Length > 0)
			{
				games = ProtobufHelper.DeserializeObject<ResponseGames>(data);
            }

			EnPatchState = enPatchState;
			PatchReason = reason;
			onPatchFinished(games, games);
			// Clearing the callback makes later calls, such as a second failure or a late timeout,
			// skip it, although each call still logs an analytics event.
			onPatchFinished = null;
		}

        Dictionary<string, object> eventDic = new Dictionary<string, object>
            {
                {"State", enPatchState.ToString()}
            };

		if (enPatchState == enPatchState.Failed)
		{
            eventDic.Add("Reason", reason);
		}
        PbAnalytics.LogAppEvent(enFirebase.LoadingSucceed, eventDic);
    }

	private string GetGameConfigUrl(string versionCode)
	{
		// The static Version fills pv, the given code fills dv, and the lower-cased device
		// identifier fills did.
		return string.Format(gameConfigUrl, Version, versionCode, SystemInfo.deviceUniqueIdentifier.ToLower());
	}

	/// <summary>
	/// Once any request has failed, every later count change reports Failed again; only the first
	/// of these reaches the callback, because CallPatchFinished clears it.
	/// </summary>
	private void _onContextHttpCountChanged(int count)
	{
		// failure
		if (mHttpErrorCount > 0)
		{
			LogUtil.LogError($"[TestInfo]更新失败!!" + errorMsg);
			CallPatchFinished(enPatchState.Failed, errorMsg);
			return;
		}

		// The level update starts only when both requests have finished and neither recorded an
		// error.
		if (count == fixedHttpCount)
		{
			tryUpdateLevelConfig();
		}
	}

	/// <summary>
	/// 开始更新
	/// </summary>
	private void beginUpdate()
	{
		if (NetManager.netWorkReachable)
		{
			// One 4-second realtime timer covers both requests; if they have not both been handled
			// in time, the result is Failed with Timeout1.
			timeOutCall(4f, Error_Timeout1);
            NetManager.Get(GetGameConfigUrl(GetGameConfigVersion().ToString()), (url, data) =>
            {
                try
				{
					var content = Encoding.UTF8.GetString(data);
					if (UseLog)
					{
						LogUtil.Log($"[TestInfo]response levelConfig:{url}\n{content}");
					}

					var response = JsonHelper.DeserializeObject<ResponseData>(content);
					if (response != null)
					{
						// Only code 200 with a non-empty game list sets mTempGameConfig. Otherwise
						// it stays null, which later means nothing to download and no game config
						// written.
						if (response.Code.Equals(200))
						{
							if (response.games != null && response.games.games.Count > 0)
							{
								mTempGameConfig = response.games;
								if (UseLog)
								{
									LogUtil.LogError($"[TestInfo]need upgrade level config!!{response.games != null}");
								}
							}
						}
						else
						{
							if (UseLog)
							{
								LogUtil.LogError($"[TestInfo]server error:{url}");
							}
						}
					}
				}
				catch (Exception e)
				{
					// A response that cannot be decoded or parsed counts as a failed request.
					mHttpErrorCount++;
					errorMsg = Error_ServerError + " 1";
					LogUtil.LogError(e);
				}
				finally
				{
					// Incrementing in finally makes the count advance even after an exception, so
					// the error check in _onContextHttpCountChanged still runs.
					++ContextHttpCount;
				}
			},
			(url, error) =>
			{
				errorMsg = Error_ServerError;
				mHttpErrorCount++;
				++ContextHttpCount;
				if (UseLog)
				{
					LogUtil.LogError($"[TestInfo]response levelConfig:{url}\n{error}");
				}
			});

			// do request server config
			NetManager.Get(getServerConfigUrl(GetServerConfigVersion()), (url, data) =>
			{
				// success
				try
				{
					var content = Encoding.UTF8.GetString(data);
					var response = JsonHelper.DeserializeObject<ServerConfigResponse>(content);
					// Null data means no newer server config; mTempServerConfig stays null and
					// saveToFile skips it.
					if (response != null && response.data != null)
					{
						LogUtil.Log($"[TestInfo]收到云端配置数据:{url}\n{content}");
						mTempServerConfig = response.data;
					}
					else
					{
						LogUtil.Log($"[TestInfo]{content}");
						LogUtil.Log($"[TestInfo]不需要更新云端配置:{GetServerConfigVersion()}");
					}
				}
				catch (Exception e)
				{
					mHttpErrorCount++;
					errorMsg = Error_ServerError + " 2";
					LogUtil.LogError(e);
				}
				finally
				{
					++ContextHttpCount;
				}
			},
			(url, error) =>
			{
				// failure
				errorMsg = Error_ServerError;
				mHttpErrorCount++;
				++ContextHttpCount;
				LogUtil.LogError($"response serverConfig:{url}\n{error}");
			});
		}
		else
		{
			// Without network the update fails at once and no timer is started.
			CallPatchFinished(enPatchState.Failed, Error_NoInternet);
		}
	}

	/// <summary>
	/// 尝试更新关卡数据
	/// </summary>
	private void tryUpdateLevelConfig()
	{
		try
		{
			// Replaces the first timer with a new 4-second one. It is not restarted per file, so
			// the whole download phase must finish within this time.
			timeOutCall(4f, Error_Timeout2);
			if (mTempGameConfig != null)
			{
				foreach (var gameInfo in mTempGameConfig.games)
				{
					foreach (var section in gameInfo.Sections)
					{
						string fileName = PathHelper.GetFileNameFromUrl(section.Url);
						// Section files bundled with the build are never downloaded.
						bool isInnerFile = mInnerSectionFileList.ExitsFile(fileName);
						// The editor checks the resource path and adds every missing section. A
						// device checks the cache path and adds each URL only once, so a section
						// listed under several games is downloaded once.
						if (Application.isEditor)
						{
							var fullPath = PathHelper.GetResFullNameFromUrl(section.Url);
							if (!File.Exists(fullPath) && !isInnerFile)
							{
								downLoadList.Add(new TaskSection(section, gameInfo));
							}
						}
						else
						{
							var fullPath = PathHelper.GetCacheFullNameFromUrl(section.Url);
							if (!File.Exists(fullPath) && !isInnerFile)
							{
								var target = downLoadList.Find(s =>
								{
									return s.ResponseSection.Url == section.Url;
								});

								if (target == null)
								{
									downLoadList.Add(new TaskSection(section, gameInfo));
								}
							}
						}
					}
				}

				if (downLoadList.Count > 0)
				{
					// Keeps the total so progress can be shown as done out of total.
					downLoadCount = downLoadList.Count;
					foreach (var res in downLoadList)
					{
						MonoSingleton<DownLoadManager>.Instance.AddDownLoad(res.ResponseSection.Url, OnDownLoadSectionFileSuccess, OnDownLoadSectionFileFailured);
					}
				}
				else
				{
					LogUtil.LogError("[TestInfo]没有需要下载的Section文件！");
                    // With nothing to download, the new configs are written and success is
                    // reported right away.
                    saveToFile();
                    CallPatchFinished(enPatchState.Success);
				}
			}
			else
			{
				LogUtil.LogError("[TestInfo]没有需要下载的关卡数据");
                saveToFile();
                CallPatchFinished(enPatchState.Success);
			}
		}
		catch (Exception e)
		{
			throw e;
		}
	}

	/// <summary>
	/// Writes the downloaded text to the resource path in the editor or the cache path on a device,
	/// unless the file already exists. It then removes every queued task with this URL and finishes
	/// once the queue is empty.
	/// </summary>
	private void OnDownLoadSectionFileSuccess(string url, WWW www)
	{
		if (UseLog)
		{
			LogUtil.Log($"OnDownLoadSectionFileSuccess:{ url}");
		}
		try
		{
			var task = downLoadList.Find(s =>
			{
				return s.ResponseSection.Url == url;
			});
			if (task != null)
			{
				string result = www.text;
				if (Application.isEditor)
				{
					var fullPath = PathHelper.GetResFullNameFromUrl(task.ResponseSection.Url);
					if (!File.Exists(fullPath))
					{
						if (UseLog)
						{
							LogUtil.Log($"OnDownLoadSectionFileSuccess 写入文件:{fullPath}");
						}
						FileHelper.WriteAllText(fullPath, result);
					}
				}
				else
				{
					var fullPath = PathHelper.GetCacheFullNameFromUrl(task.ResponseSection.Url);
					if (!File.Exists(fullPath))
					{
						if (UseLog)
						{
							LogUtil.Log($"OnDownLoadSectionFileSuccess 写入文件:{fullPath}");
						}
						FileHelper.WriteAllText(fullPath, result);
					}
				}
			}
			var count = downLoadList.RemoveAll(s =>
			{
				return s.ResponseSection.Url == url;
			});

			if (count > 0)
			{
				if (downLoadCount > 0)
				{
					// With 4 files and 3 left after this removal, the label reads "2/4" and the
					// progress is Lerp(30, 50, 1/4) = 35.
					LauncherView.SetProgress($"{downLoadCount - downLoadList.Count + 1}/{downLoadCount}", Mathf.RoundToInt(Mathf.Lerp(30,50,(downLoadCount-downLoadList.Count)/(float)downLoadCount)));
				}

				if (UseLog)
				{
					LogUtil.Log($"OnDownLoadSectionFileSuccess: remove {count}");
				}
			}

			// A URL that was not queued removes nothing, but the emptiness check still runs.
			if (downLoadList.Count <= 0)
			{
				if (UseLog)
				{
					LogUtil.Log("[TestInfo]关卡数据下载完成！");
				}
                saveToFile();
                CallPatchFinished(enPatchState.Success);
			}
		}
		catch (Exception e)
		{
			// Any exception while writing or updating progress ends the update as Failed.
			CallPatchFinished(enPatchState.Failed, Error_ServerError);
			LogUtil.LogError(e);
		}
	}

	/// <summary>
	/// One failed file cancels every task still queued, the failed one included, and ends the
	/// update as Failed.
	/// </summary>
	private void OnDownLoadSectionFileFailured(string url, string error)
	{
		LogError("OnDownLoadSectionFileFailure:" + url + "  " + error);

		foreach (var res in downLoadList)
		{
            MonoSingleton<DownLoadManager>.Instance.CancelDownload(res.ResponseSection.Url);
		}

		CallPatchFinished(enPatchState.Failed, Error_ServerError);
	}

	/// <summary>
	/// 开启请求超时协程
	/// </summary>
	/// <param name="timeOut"></param>
	private void timeOutCall(float timeOut, string typeofTimeOut)
	{
		// Only one timer runs at a time; starting a new one stops the previous one.
		stopTimeOutCoroutine();
		timeOutCoroutine = MonoSingleton<PatchManager>.Instance.StartCoroutine(_timeOutCall(timeOut, typeofTimeOut));
	}

	private IEnumerator _timeOutCall(float timeOut, string typeOfTimeOut)
	{
		// Realtime waiting is not affected by Time.timeScale.
		yield return new WaitForSecondsRealtime(timeOut);

		if (UseLog)
		{
			LogUtil.LogError("web rquest timeout!!!" + typeOfTimeOut);
		}

		CallPatchFinished(enPatchState.Failed, typeOfTimeOut);
		stopTimeOutCoroutine();
	}

	/// <summary>
	/// Stops all downloads on DownLoadManager and all requests on NetManager.
	/// </summary>
	private void CancelAllUpdateProgress()
	{
		MonoSingleton<DownLoadManager>.Instance.CancelAllDownload();
		MonoSingleton<NetManager>.Instance.StopAll();
	}

	/// <summary>
	/// 写入配置数据到文件
	/// </summary>
	private void saveToFile()
	{
        try
        {
			if(mConfigVersion == null)
            {
				// A fresh ConfigVersion lets new versions be recorded even when none was stored
				// before.
				mConfigVersion = new ConfigVersion();
            }

			bool needSave = false;

			if (mTempServerConfig != null)
			{
				var serverConfigBytes = ProtobufHelper.SerializeObject(mTempServerConfig);
				if (Application.isEditor)
				{
					FileHelper.WriteAllBytes(PathHelper.PB_RES_DATA_FILEPATH_WITHEXTENSION, serverConfigBytes);
				}
				else
				{
					FileHelper.WriteAllBytes(PathHelper.PB_CACHE_DATA_FILEPATH, serverConfigBytes);
				}

				mConfigVersion.ServerConfigVersion = mTempServerConfig.version;
				needSave = true;
			}

			if (mTempGameConfig != null)
			{
				var levelConfigBytes = ProtobufHelper.SerializeObject(mTempGameConfig);
				if (Application.isEditor)
				{
					FileHelper.WriteAllBytes(PathHelper.PB_RES_GAME_FILENAME_WITHEXTENSION, levelConfigBytes);
					mInnerSectionFileList.Save(mTempGameConfig);
				}
				else
				{
					FileHelper.WriteAllBytes(PathHelper.PB_CACHE_GAME_DATA_FILEPATH, levelConfigBytes);
				}
				mConfigVersion.GameConfigVersion = mTempGameConfig.Version;
				needSave = true;
			}

			if (needSave)
            {
				mConfigVersion.Save();
				LogUtil.Log($"[TestInfo]数据更新完成{mConfigVersion}");
			}
			else
            {
                LogUtil.Log($"[TestInfo]不需要重新写入配置文件{mConfigVersion}");
            }
		}
        catch (Exception ex)
        {
			LogUtil.LogError($"[TestInfo]{ex}");
        }
	}

}
}
