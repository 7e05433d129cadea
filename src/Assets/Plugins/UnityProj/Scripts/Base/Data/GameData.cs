/*
 * Holds the player's saved progress as a lazily created singleton, stored as one JSON string in
 * HPrefs. Many static helpers also read and write single flags and counters under their own HPrefs
 * keys. Instance loads or creates the object; Initialize must then be called with ServerData to
 * wire event handlers, apply starting coins, the level cap and level-based unlocks, and save.
 * Progress changes flow through PlayerData callbacks, the unlock event and the private
 * OnGameDataChangedEvent, each ending in Save, which rewrites the whole object. Fields marked
 * JsonIgnore are left out of that JSON.
 */
using Hawk;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;
public class GameData
{
    /// <summary>
    /// Serialized under "player". The constructor wires its OnLevelUp, and its value changes
    /// trigger Save once Initialize has subscribed.
    /// </summary>
    [JsonProperty("player")]private PlayerData mPlayerData;
    /// <summary>
    /// Backing field for PlayerActiveData, filled on first access from its own HPrefs key.
    /// </summary>
    [JsonIgnore]private PlayerActiveData _playerActiveData;
    /// <summary>
    /// Built by its own constructor, which reads its records from HPrefs, so it is not part of this
    /// object's JSON.
    /// </summary>
    [JsonIgnore]
    public GameEnterLevelRecordData mGameEnterLevelData=new GameEnterLevelRecordData();
    [JsonProperty("level")]
    public GameLevelData mGameLevelData;
    /// <summary>
    /// In-memory level progress kept apart from mGameLevelData; SwapGameData swaps its progress
    /// too.
    /// </summary>
    [JsonIgnore]
    public GameLevelData mTempLevelData=new GameLevelData();
    [JsonProperty("unlocks")]
    public GameUnlockData mGameUnlockData;
    /// <summary>
    /// Temporary unlock lists built with their own keys and loaded in Initialize through
    /// ReadUnlockData. A game unlocked for real is removed from mTempUnlockData in
    /// OnUnlocakNewGame.
    /// </summary>
    [JsonIgnore]
    public GameUnlockData mTempUnlockData = new GameUnlockData("KEY_GAME_TEMP_UNLOCK_GAME_DATA",true);
    [JsonIgnore]
    public GameUnlockData mTempUnlockSectionData = new GameUnlockData("KEY_GAME_TEMP_UNLOCK_SECTION_DATA",false);
    /// <summary>
    /// Both stay GameType.UNKNOW until set; their setters raise the change event only when the
    /// value differs.
    /// </summary>
    [JsonProperty("lastPlay")]
    public GameType mLastPaly=GameType.UNKNOW;
    [JsonProperty("lastRealPlay")]
    public GameType mLastRealPlay=GameType.UNKNOW;
    /// <summary>
    /// Number of new-player rewards claimed so far, also returned as the index into the reward
    /// sequence.
    /// </summary>
    [JsonProperty("newPlayerRewardsTimes")]
    public int mNewPlayerRewardsTimes;
    [JsonProperty("lastNewPlayerRewardTime")]
    public DateTime mLastGetNewPlayerRewardTime;
    [JsonProperty("firstGetNewPlayerRewardTime")]
    public DateTime mFirstGetNewPlayerRewardTime;
    /// <summary>
    /// End moment of the half-price period; the default DateTime value means no period is active.
    /// </summary>
    [JsonProperty("halfOffOverTime")]
    public DateTime mHalfOffOverTime;
    
    /// <summary>
    /// Private, so outside code reaches the object only through Instance. Links the player's
    /// level-up callback to OnLevelUp so level gains award coins and unlock games.
    /// </summary>
    GameData()
    {
        mPlayerData = new PlayerData();
        mGameLevelData = new GameLevelData();
        mGameUnlockData = new GameUnlockData(string.Empty,true);
        mPlayerData.OnLevelUp = OnLevelUp;
    }

    /// <summary>
    /// 玩家活跃数据
    /// </summary>
    [JsonIgnore]
    public PlayerActiveData PlayerActiveData
    {
        get
        {
            // Loaded once and cached. When HPrefs holds nothing, a fresh object is used, and it is
            // not written back here.
            if (_playerActiveData == null)
            {
                _playerActiveData = HPrefs.GetValue<PlayerActiveData>("PUZZLEBOX_PLAYER_ACTIVEDATA");
                if (_playerActiveData ==null)
                {
                    _playerActiveData=new PlayerActiveData();
                }
            }
            return _playerActiveData;
        }
    }

    public static GameEnterLevelRecordData GetGameEnterLevelData()
    {
        return Instance.mGameEnterLevelData;
    }
    /// <summary>
    /// Set true only when Instance found no saved string, and Initialize uses it to grant starting
    /// coins. It is not persisted, so it is false on every later launch.
    /// </summary>
    [JsonIgnore] public bool NewPlayer;
    /// <summary>
    /// Total play time is kept in HPrefs directly rather than in the JSON object.
    /// </summary>
    [JsonIgnore]
    public static int GamePlayTime
    {
        get
        {
            return HPrefs.GetValue<int>("PUZZLEBOX_GAMEDATA_PLAYTIME");
        }
        set
        {
            HPrefs.SetValue<int>("PUZZLEBOX_GAMEDATA_PLAYTIME",value);
        }
    }
    [JsonIgnore]
    public static DateTime TodayOnlineMoment
    {
        get
        {
            return HPrefs.GetValue<DateTime>("PUZZLEBOX_TODAY_ONLINEMOMENT");
        }
        set
        {
            HPrefs.SetValue<DateTime>("PUZZLEBOX_TODAY_ONLINEMOMENT",value);
        }
    }
    [JsonIgnore]
    public static int TodayOnlineTime
    {
        get
        {
            return HPrefs.GetValue<int>("PUZZLEBOX_TODAY_ONLINETIME");
        }
        set
        {
            HPrefs.SetValue<int>("PUZZLEBOX_TODAY_ONLINETIME",value);
        }
    }
    /// <summary>
    /// Any exception while reading is swallowed and the default DateTime is returned instead.
    /// </summary>
    [JsonIgnore]
    public static DateTime LastGotReward {
        get {
            try {
                DateTime lastGotReward = HPrefs.GetValue<DateTime> ("PUZZLEBOX_LAST_GOT_TIMEREWARD");
                return lastGotReward;
            }catch(Exception e) {
                return new DateTime ();
            }
        }
        set {
            HPrefs.SetValue<DateTime> ("PUZZLEBOX_LAST_GOT_TIMEREWARD", value);
        }
    }

    /// <summary>
    /// Process-only value, lost when the app exits.
    /// </summary>
    private static int singleGamePlayTime;
    public static int SingleGamePlayTime
    {
        get { return singleGamePlayTime; }
        set { singleGamePlayTime = value; }
    }
    private ServerData mServerData;
    private static GameData _instance;

    /// <summary>
    /// Stored as 1 or 0; any other stored value reads as false. The two flags below use the same
    /// rule.
    /// </summary>
    public static bool IsRateus
    {
        get
        {
            return HPrefs.GetValue<int>("PUZZLEBOX_RATE_US") == 1;
        }
        set
        {
            HPrefs.SetValue<int>("PUZZLEBOX_RATE_US", value ? 1 : 0);
        }
    }

    public static bool IsRechargeUser
    {
        get
        {
            return HPrefs.GetValue<int>("PUZZLEBOX_IS_RECHARGE_USER") == 1;
        }
        set
        {
            HPrefs.SetValue<int>("PUZZLEBOX_IS_RECHARGE_USER", value ? 1 : 0);
        }
    }

    public static bool IsCoinTipUser
    {
        get
        {
            return HPrefs.GetValue<int>("PUZZLEBOX_IS_COINTIP_USER") == 1;
        }
        set
        {
            HPrefs.SetValue<int>("PUZZLEBOX_IS_COINTIP_USER", value ? 1 : 0);
        }
    }

    /// <summary>
    /// Creates or loads the singleton on first access.
    /// </summary>
    public static GameData Instance
    {
        get
        {
            if (_instance == null)
            {
                try
                {
                    var data = HPrefs.GetValue<string>("PUZZLEBOX_GAMEDATA");
                    // No saved string: build a new object, flag NewPlayer and save it at once, so
                    // the next launch takes the reload path.
                    if (string.IsNullOrEmpty(data))
                    {
                        _instance = new GameData();
                        _instance.NewPlayer = true;
                        data = JsonHelper.SerializeObject(_instance);
                        HPrefs.SetValue<string>("PUZZLEBOX_GAMEDATA", data);
                    }
                    else
                    {
                        // Reload path. error keeps only the last message assigned, so at most one
                        // problem is logged and reported.
                        _instance = JsonHelper.DeserializeObject<GameData>(data);
                        string error=string.Empty;
                        // Unreadable data is replaced by a fresh object, dropping the saved
                        // progress.
                        if (_instance == null)
                        {
                            error ="///GameData reload过程，有可能数据格式不对,升级？"+data;
                            _instance = new GameData();
                        }
                        if (_instance.mGameLevelData == null)
                        {
                             error= "///GameData reload gameLevelData failured 1 "+ data;
                        }

                        if (_instance.mPlayerData != null)
                        {
                            // A player with experience or a level but zero completed levels is
                            // reported as inconsistent data; the object is still used as loaded.
                            if (_instance.mPlayerData.Exp > 0 || _instance.mPlayerData.Level > 0)
                            {
                                if (_instance.mGameLevelData != null)
                                {
                                    if (_instance.mGameLevelData.GelAllCompletedLevels() <= 0)
                                    {
                                        error = "///GameData reload gameLevelData failured 2 " + data;
                                    }
                                }
                            }
                        }
                        // NewPlayer is false on every reload, even when the object was just
                        // rebuilt after a failed parse.
                        _instance.NewPlayer = false;
						// Logging and reporting failures are caught so they cannot break loading.
						try {
							if (!string.IsNullOrEmpty (error)) {
								LogUtil.LogError (error);
                                ReportError.Report(error);
							}
						} catch(Exception e) {
							LogUtil.LogError (e);
						}
                    }

                    
                }catch(Exception e)
                {
                    // If reading or parsing throws, _instance is still null, so this access
                    // returns null and the next access tries loading again.
                    LogUtil.LogError("解析进度缓存数据失败！！！！" + e);
                }
            }
            

            return _instance;
        }
    }

    /// <summary>
    /// Must run after the first Instance access and before any call that raises
    /// OnGameDataChangedEvent, which is invoked without a null check. Each call adds every handler
    /// again.
    /// </summary>
    public void Initialize(ServerData serverData)
    {
        try
        {
            mServerData = serverData;
            mPlayerData.OnValueChanged += OnPlayerValueChanged;
            mGameUnlockData.OnUnLockGames += OnUnlocakNewGame;
            if (NewPlayer)
            {
                // Only new players get starting values; the third argument is the configured
                // initial coin amount.
                mPlayerData.SetDefaultValue(0, 0, serverData.global.initialCoin); 
            }
            mPlayerData.SetMaxLevel(serverData.userLevel.GetMaxlevel());
            // Re-applies every unlock whose level requirement is at or below the current level.
            // This way, games added to the config later also unlock for existing players.
            var result = serverData.gameUnclock.GetLessEqualLevelGames(mPlayerData.Level);
            foreach (var r in result)
            {
                mGameUnlockData.DoUnlockGame(r, enUnlockGameType.levelup, false);
            }
            GetTempGameUnlockData().ReadUnlockData();
            GetTempSectionUnlockData().ReadUnlockData();
        }
        catch (Exception e)
        {
            LogUtil.LogError("GameData Initialize:" + e);
        }
        finally
        {
            // Runs even when a step above threw, so partial setup is still saved.
            Save();
        }
        // Subscribed outside the try block, so it is added even if setup failed.
        _instance.OnGameDataChangedEvent += GameData_OnGameDataChangedEvent;
    }

    /// <summary>
    /// Any player value change rewrites the whole saved object.
    /// </summary>
    void OnPlayerValueChanged(PlayerData playerData)
    {
        Save();
    }

    public static PlayerData GetPlayerData()
    {
        return Instance.mPlayerData;
    }
    public static PlayerActiveData GetPlayerActiveData()
    {
        return Instance.PlayerActiveData;
    }
    public static GameLevelData GetGameLevelData()
    {
        return Instance.mGameLevelData;
    }
    public static GameUnlockData GetGameUnLockData()
    {
        return Instance.mGameUnlockData;
    }

    public static GameUnlockData GetTempGameUnlockData()
    {
        return Instance.mTempUnlockData;
    }

    public static GameUnlockData GetTempSectionUnlockData()
    {
       return Instance.mTempUnlockSectionData;
    }

    public static GameLevelData GetTempGameLevelData()
    {
        return Instance.mTempLevelData;
    }

    /// <summary>
    /// Always writes Instance under the same key Instance loads from.
    /// </summary>
    void Save()
    {
        HPrefs.SetValue<GameData>("PUZZLEBOX_GAMEDATA", Instance);
    }

    void GameData_OnGameDataChangedEvent(GameData obj)
    {
        Instance.Save();
    }

    /// <summary>
    /// Called by PlayerData on level-up. Adds the configured coin reward for the new level and
    /// unlocks every game whose requirement is at or below it.
    /// </summary>
    private void OnLevelUp(int preLevel, int level)
    {
        int levelUpCoin = MonoSingleton<ServerConfig>.GetInstance().ServerData.userLevel.GetLevelUpCoin(level);
        mPlayerData.AddCoin(levelUpCoin,enCoinChangeType.levelup,false,0f);
        var result = MonoSingleton<ServerConfig>.GetInstance().ServerData.gameUnclock.GetLessEqualLevelGames(level);
        mGameUnlockData.DoUnlockGames(result,enUnlockGameType.levelup);
    }

    /// <summary>
    /// Handles each permanent unlock: saves, then drops the same game from the temporary unlock
    /// list. It queues the unlock for later display during a game scene or when the context
    /// manager's target is neither HomeContext nor UnLockGameContext; otherwise it tells the UI at
    /// once. Finally it logs an analytics event.
    /// </summary>
    void OnUnlocakNewGame(enUnlockGameType _enUnlockGameType, string game)
    {
        LogUtil.LogError("解锁新游戏:"+_enUnlockGameType+"  "+game);
        Save();
        GameUnlockData unlockGameData = Instance.mTempUnlockData;
        if (unlockGameData.RemoveUnlockGame(game))
        {
            LogUtil.LogError("删除临时解锁游戏:"+game);
        }
        if (HawkSceneManager.IsGame()||(!Hawk.Singleton<ContextManager>.Instance.IsTargetContext(new HomeContext())&&!Hawk.Singleton<ContextManager>.Instance.IsTargetContext(new UnLockGameContext(false))))
        {
            UIQueueTempData.AddUnlockGame(game);   
        }
        else
        {
            Hawk.Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.Data_UnLockNewGame,new stUIEventParams()
            {
                str_gameType = game
            });
        }
        PbAnalytics.LogAppEvent(enFirebase.unlock_game, new Dictionary<string, object>
        {
            { "from", game },
            { "method", _enUnlockGameType.ToString() }
        });
    }

    /// <summary>
    /// Raised by the setters below; its only handler, added in Initialize, saves the data.
    /// </summary>
    private event Action<GameData> OnGameDataChangedEvent;
    //主触发
    public static bool SetLevelCompleted(GameType gameType,int sectionId,int levelId)
    {
        // Returns true only when the level data records a new completion. Then the level history
        // is updated and experience is granted by the difficulty of LevelManager's current
        // section, not by looking up sectionId.
        LogUtil.Log (string.Format ("SetLevelCompleted :{0}-{1}-{2}",gameType.ToString(),sectionId,levelId));
        bool ret = false;
        try {
            ret= Instance.mGameLevelData.SetLevelCompleted (gameType, sectionId, levelId);
            if (ret) {
                Instance.PlayerActiveData.UpdateLevelsHistory ();
				int xp = MonoSingleton<ServerConfig>.GetInstance ().ServerData.gameExperience.GetExp (LevelManager.getCurrentSection().difficulty);
                GameData.GetPlayerData().AddExp(xp, enXpChangeType.level_complete);
			}
		}catch(System.Exception e) {
			var error = string.Format("SetLevelCompleted failured:{0}-{1}-{2}-{3}",gameType,sectionId,levelId,e);
			LogUtil.LogError(error);
            ReportError.Report(error);
		}finally {
			LogUtil.Log (string.Format ("SetLevelCompleted :{0}-{1}-{2}-{3}",gameType.ToString(),sectionId,levelId,ret));
            // Fires whenever ret is true, even if granting experience threw after the completion
            // was recorded. The completion is still saved and true is returned.
            if (ret)
            {
                Instance.OnGameDataChangedEvent(Instance);
            }
		}
        return ret;
    }
	/// <summary>
	/// Completed levels in one section, as counted by GameLevelData.
	/// </summary>
	public static int GetCompletedSectionCount(GameType gameType,int sectionId) {
		return Instance.mGameLevelData.GetSectionCompletedCount (gameType, sectionId);
	}
	/// <summary>
	/// Counts fully finished sections: a section counts once when its completed count equals the
	/// configured level count. For example, 10 of 10 adds 1 and 9 of 10 adds 0. Sections no longer
	/// found in GameConfig are skipped.
	/// </summary>
	public static int GetAllCompletedSectionCount(GameType gameType) {
		var allGameData = Instance.mGameLevelData.mLevelProgress.FindAll (s => s.eGameType == gameType);
		int counter = 0;
		foreach (var item in allGameData) {
			foreach (var section in item.gameSections) {
			
				if (Hawk.GameConfig.GetSection(gameType, section.Id) !=null) {
					counter+=(section.GetCompletedLevelCount()==Hawk.GameConfig.GetLevelsCount(gameType,section.Id))?1:0;
				}
			}
		}
		return counter;
	}

	/// <summary>
	/// Sums completed levels across all sections of the type, ignoring sections missing from
	/// GameConfig.
	/// </summary>
	public static int GetAllCompletedLevelsCount(GameType gameType) {
		var allGameData = Instance.mGameLevelData.mLevelProgress.FindAll (s => s.eGameType == gameType);
		int counter = 0;
		foreach (var item in allGameData) {
			foreach (var section in item.gameSections) {
				if (Hawk.GameConfig.GetSection(gameType, section.Id) !=null) {
					counter+=section.GetCompletedLevelCount();
				}
			}
		}
		return counter;
	}

    public static int GelAllCompletedLevels()
    {
        return Instance.mGameLevelData.GelAllCompletedLevels();
    }

	/// <summary>
	/// True when the type has no completed configured levels, or when either the number-link or
	/// dot-line manager reports a forced guide level, whatever gameType is.
	/// </summary>
	public static bool IsForceNewbieGuide(GameType gameType) {
		return GetAllCompletedLevelsCount (gameType)<=0||NumberLinkLevelManager.IsForceGuideLevel()||
            DotLineLevelManager.IsForceGuideLevel();
	}

    /// <summary>
    /// Saves through the change event only when the value actually changes.
    /// </summary>
    public static void SetLastPlayGame(GameType gameType)
    {
        bool dirty = !(Instance.mLastPaly == gameType);
        Instance.mLastPaly = gameType;
        if (dirty)
        {
            Instance.OnGameDataChangedEvent(Instance);
        }
    }

    public static GameType GetLastPlayGame()
    {
        return Instance.mLastPaly;
    }



    #region NewPlayer
    
    public static DateTime GetLastGetNewPlayerRewardsTime()
    {
        return Instance.mLastGetNewPlayerRewardTime;
    }

    public static DateTime GetFirstGetNewPlayerRewardsTime()
    {
        return Instance.mFirstGetNewPlayerRewardTime;
    }
    /// <summary>
    /// Records a claim; an identical repeated time is ignored. The first claim (count 0) sets the
    /// first-claim time. On later claims, an unset first time is backfilled as this time minus the
    /// claim count in days: a third claim at time T after two earlier ones gives T minus 2 days.
    /// The count then increments and the object saves.
    /// </summary>
    public static void SetLastGetNewPlayerRewardsTime(DateTime dateTime)
    {
        if (Instance.mLastGetNewPlayerRewardTime == dateTime)
        {
            return;
        }
        Instance.mLastGetNewPlayerRewardTime = dateTime;

        if (Instance.mNewPlayerRewardsTimes==0)
        {
            Instance.mFirstGetNewPlayerRewardTime = dateTime;
        }
        else
        {
            if (Instance.mFirstGetNewPlayerRewardTime==default(DateTime))
            {
                Instance.mFirstGetNewPlayerRewardTime = dateTime.AddDays(-GetNewPlayerRewardsTimes());
            }
           
        }
       
        Instance.mNewPlayerRewardsTimes++;
        Instance.Save();
    }
	/// <summary>
	/// Sets the count to 0 and both times to one day ago without saving; the change is written at
	/// the next Save.
	/// </summary>
	public static void ResetGetNewPlayerRewardsTimes()
	{
        Instance.mNewPlayerRewardsTimes=0;
		Instance.mFirstGetNewPlayerRewardTime = DateTime.Now.AddDays(-1);
		Instance.mLastGetNewPlayerRewardTime = DateTime.Now.AddDays(-1);
	}

    public static int GetNewPlayerRewardsTimes()
    {
        return Instance.mNewPlayerRewardsTimes;
    }

    /// <summary>
    /// 在奖励签到中的游标
    /// </summary>
    /// <returns></returns>
    public static int GetNewPlayerRewardsIndex()
    {
        // Equals the number of claims, so it starts at 0 and advances by one per claim.
        return GetNewPlayerRewardsTimes();
    }
    #endregion

    #region HalfOffTime
    /// <summary>
    /// True while the end moment is still in the future; a default end time is always in the past.
    /// </summary>
    public static bool IsInHalfOffTime()
    {
        return (Instance.mHalfOffOverTime - DateTime.Now).TotalSeconds > 0;
    }

    public static DateTime GetHalfOffOverTime()
    {
        return Instance.mHalfOffOverTime;
    }

    /// <summary>
    /// Extends an active period from its current end, otherwise starts a new one from now. For
    /// example, with 1800 seconds left, adding 3600 ends it 5400 seconds from now. Saves, then
    /// sends the old and new end times to the UI.
    /// </summary>
    public static void AddHalfOverTime(double seconds)
    {
        var oldTime = Instance.mHalfOffOverTime;
        if (IsInHalfOffTime())
        {
            Instance.mHalfOffOverTime = Instance.mHalfOffOverTime.AddSeconds(seconds);
        }
        else
        {
            Instance.mHalfOffOverTime = DateTime.Now.AddSeconds(seconds);
        }
        Instance.Save();
        Hawk.Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.Data_HalfOverTime_Changed, new stUIEventParams()
        {
            dateTime_param1 = oldTime,
            dateTime_param2 = GetHalfOffOverTime(),
        });
    }
    #endregion

    /// <summary>
    /// Half-off halves the configured cost with Mathf.RoundToInt, which rounds .5 to the even
    /// integer: a cost of 10 gives 5, and a cost of 5 gives 2.
    /// </summary>
    public static int GetHintCoin()
    {
        int hintCost = MonoSingleton<ServerConfig>.GetInstance().ServerData.global.hintCost;
        if (IsInHalfOffTime())
        {
            return Mathf.RoundToInt(hintCost * 0.5f);
        }
        else
        {
            return hintCost;
        }
    }

    /// <summary>
    /// Charges only when the balance covers the current cost; otherwise nothing changes and false
    /// is returned. A successful charge also marks the player as a coin hint user.
    /// </summary>
    public static bool DoCoinHint()
    {
        int hintCoin = GetHintCoin();
        if (GetPlayerData().Coin >= hintCoin)
        {
            GameData.GetPlayerData().AddCoin(-hintCoin, IsInHalfOffTime() ? enCoinChangeType.use_props_half_off : enCoinChangeType.use_props, true, 0f);
            IsCoinTipUser = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Applies one reward parsed by CoreExtension.SplitReward into a key and an integer value. Coin
    /// and xp values double when isDouble is set. halfOff ignores the value and adds one hour, or
    /// two when doubled. oneMore adds coins without doubling. Unknown keys and unparsable strings
    /// log an error and return false.
    /// </summary>
    public static bool DoAddRewardByStr(string str, enCoinChangeType enCoinChangeType, enXpChangeType enXpChangeType, bool needEvent = true, float eventDelay = 0,Action<string,string,int> successCallback = null ,bool isDouble=false)
    {
        Regex regex = new Regex("[a-zA-Z]+");
        Match match = regex.Match(str);

        bool isReward = false;

        string key=string.Empty;
        int value=-1;
        if (CoreExtension.SplitReward(str, out key, out value))
        {
            switch (key)
            {
                case "coin":
                    GetPlayerData().AddCoin(isDouble?value*2:value, enCoinChangeType, needEvent, eventDelay);
                    isReward = true;
                    break;
                case "xp":
                    GetPlayerData().AddExp(isDouble?value*2:value, enXpChangeType);
                    isReward = true;
                    break;
                case "halfOff":
                    AddHalfOverTime(isDouble?2*3600:3600);
                    isReward = true;
                    break;
                case "oneMore":
                    GetPlayerData().AddCoin(value, enCoinChangeType, needEvent, eventDelay);
                    isReward = true;
                    break;
                default:
                    LogUtil.LogError("UnKnown reward type:" + key);
                    isReward = false;
                    break;

            }
        }
        else
        {
            LogUtil.LogError("UnKnown rewards:" + str);
            isReward = false;
        }
        if (isReward)
        {
            if (successCallback!=null)
            {
                // The callback gets the parsed value before doubling: a coin value of 50 with
                // isDouble adds 100 but reports 50.
                successCallback(str,key,value);
            }
        }
        return isReward;

    }
    #region NoADBought

    public static bool HasBoughtNoAd()
    {
        return true;
    }

    /// <summary>
    /// Stores the purchase flag under its own HPrefs key.
    /// </summary>
    public static void SetNoAdHasBought()
    {
        HPrefs.SetValue<int>("PUZZLEBOX_NO_AD_BOUGHT", 1);
    }
    #endregion

    #region VideoAD
    public static int GetVideoADDay()
    {
        return HPrefs.GetValue<int>("PUZZLEBOX_VIDEO_AD_DAY");
    }

    public static void SetVideoADDay(int day)
    {
        HPrefs.SetValue<int>("PUZZLEBOX_VIDEO_AD_DAY",day);
    }

    /// <summary>
    /// Returns how many rewarded videos remain today. The day index is the whole days from
    /// 1970-01-01 to the local DateTime.Now. A later day than stored resets both counters and
    /// returns the configured videoTimes. An earlier day, such as after the clock moves back,
    /// returns 0.
    /// </summary>
    public static int GetVideoADCountForToday()
    {
        DateTime unixBaseTime = new DateTime(1970, 1, 1);
        TimeSpan timeSpan = System.DateTime.Now - unixBaseTime;
        int videoADDay = GetVideoADDay();
        if (timeSpan.Days > videoADDay)
        {
            SetVideoADDay(timeSpan.Days);
            SetVideoADWatchCount(0);
            SeVideoADCount(0);
            int vadeoTrtyCount = MonoSingleton<ServerConfig>.Instance.ServerData.adsettings.videoTimes;
            return vadeoTrtyCount;
        }
        else if (timeSpan.Days == videoADDay)
        {
            // Same day. A leftover value under the obsolete count key is read as remaining videos
            // and converted once into a watch count: 5 allowed with 3 left becomes 2 watched.
            // Otherwise remaining is allowed minus watched, so 5 minus 2 gives 3, and it goes
            // negative if more were watched than allowed.
            int videoTryCount = MonoSingleton<ServerConfig>.Instance.ServerData.adsettings.videoTimes;
            int videoCount = GetVideoADCount();
            if (videoCount > 0)
            {
                SeVideoADCount(0);
                SetVideoADWatchCount(videoTryCount-videoCount);
                return videoCount;
            }
            else
            {
                return videoTryCount - GetVideoADWatchCount();
            }
        }
        else
        {
            return 0;
        }
        
    }

    [Obsolete]
    public static void SeVideoADCount(int count)
    {
        HPrefs.SetValue<int>("PUZZLEBOX_VIDEO_AD_COUNT", count);
    }

    [Obsolete]
    public static int GetVideoADCount()
    {
        return HPrefs.GetValue<int>("PUZZLEBOX_VIDEO_AD_COUNT",0);
    }

    /// <summary>
    /// Records one watched video, then returns the remaining count; that call may also trigger the
    /// daily reset.
    /// </summary>
    public static int DecreaseVideoADCount()
    {
        IncreaseVideoADWatchCount();
        return GetVideoADCountForToday();
    }
    #endregion

    /// <summary>
    /// Per-level flags are keyed by appending the level number to a fixed prefix; non-zero means
    /// done.
    /// </summary>
    public static bool IsNumberGuideLevelDone(int level)
    {
        return HPrefs.GetValue<int>("PUZZLEBOX_NUMBER_GUIDE_LEVEL" + level) != 0;
    }

    public static void SetNumberGuideLevelDone(int level)
    {
        HPrefs.SetValue<int>("PUZZLEBOX_NUMBER_GUIDE_LEVEL" + level,1);
    }


    public static void SetVideoADWatchCount(int count)
    {
        HPrefs.SetValue<int>("PUZZLEBOX_VIDEO_AD_WATCH_COUNT",count);
    }

    public static int GetVideoADWatchCount()
    {
        return HPrefs.GetValue<int>("PUZZLEBOX_VIDEO_AD_WATCH_COUNT",0);
    }

    public static void IncreaseVideoADWatchCount()
    {
        int watched = GetVideoADWatchCount();
        watched++;
        SetVideoADWatchCount(watched);
    }

    #region DotLineGuide
    /// <summary>
    /// Returns -1 when no guide level was stored for the mode.
    /// </summary>
    public static int GetDotLineGuideLevel(int mode)
    {
        return HPrefs.GetValue<int>("KEY_DOTLINE_GUIDE_LEVEL_MODE" + mode,-1);
    }

    public static void SetDotLineGuideLevel(int mode, int level)
    {
        HPrefs.SetValue<int>("KEY_DOTLINE_GUIDE_LEVEL_MODE" + mode, level);
    }

    public static bool IsDotLineGuideLevelDone(int mode)
    {
        return HPrefs.GetValue<int>("KEY_DOTLINE_GUIDE_LEVEL_DONE"+mode) != 0;
    }

    public static void SetDotLineGuideLevelDone(int mode)
    {
        HPrefs.SetValue<int>("KEY_DOTLINE_GUIDE_LEVEL_DONE"+mode, 1);
    }
    #endregion
    /// <summary>
    /// The GameType is appended to the key as its enum name.
    /// </summary>
    public static bool IsNewGameShown(GameType gameType)
    {
        return HPrefs.GetValue<int>("PUZZLEBOX_NEW_GAME_SHOWN" + gameType) != 0;
    }
    public static void SetNewGameShown(GameType gameType)
    {
        HPrefs.SetValue<int>("PUZZLEBOX_NEW_GAME_SHOWN" + gameType, 1);
    }

    /// <summary>
    /// Exchanges everything stored for two game types: saved and in-memory level progress and the
    /// enter-level log. The last-played game moves only from g2 to g1; a last-played g1 is left as
    /// is. Ends with a save.
    /// </summary>
    public static void SwapGameData(GameType g1,GameType g2)
    {
        GetGameLevelData().SwapProgress(g1,g2);

        GetTempGameLevelData().SwapProgress(g1,g2);

        GetGameEnterLevelData().SwapEnterLevelLog(g1,g2);
        if (GetLastPlayGame()==g2)
        {
            SetLastPlayGame(g1);
        }

        Instance.Save();
    }

    public static bool IsDelayDialogDisplay()
    {
        return HPrefs.GetValue<int>("KEY_DELAY_DIALOG_DISPLAY") != 0;
    }

    public static void SetDelayDialogDisplay(bool isDelay)
    {
        HPrefs.SetValue<int>("KEY_DELAY_DIALOG_DISPLAY",isDelay?1:0);
    }

    /// <summary>
    /// Stored inverted: 0 means a dot is needed and 1 means it is not.
    /// </summary>
    public static bool IsNeedRedDot(string name)
    {
        return HPrefs.GetValue<int>("KEY_NEED_RED_DOT" + name) == 0;
    }

    public static void SetNeedRedDot(string name,bool isNeed)
    {
        HPrefs.SetValue<int>("KEY_NEED_RED_DOT"+name,isNeed?0:1);
    }

    public static void SetLastPlaySection(GameType gameType, int sectionId)
    {
        HPrefs.SetValue<int>("KEY_LAST_PLAY_SECTION"+gameType,sectionId);
    }

    /// <summary>
    /// Returns -1 when no section was stored for the type; ResetLastPlayLevel writes the same -1
    /// for levels.
    /// </summary>
    public static int GetLastPlaySection(GameType gameType)
    {
        return HPrefs.GetValue<int>("KEY_LAST_PLAY_SECTION"+gameType,-1);
    }

    public static void SetLastPlayLevel(GameType gameType, int level)
    {
        HPrefs.SetValue<int>("KEY_LAST_PLAY_LEVEL"+gameType,level);
    }
    public static int GetLastPlayLevel(GameType gameType)
    {
        return HPrefs.GetValue<int>("KEY_LAST_PLAY_LEVEL"+gameType,-1);
    }
    public static void ResetLastPlayLevel(GameType gameType)
    {
        SetLastPlayLevel(gameType,-1);
    }

    public static GameType GetLastRealPlayGame()
    {
        return Instance.mLastRealPlay;
    }

    /// <summary>
    /// Same rule as SetLastPlayGame: the change event, and so a save, fires only when the value
    /// differs.
    /// </summary>
    public static void SetLastRealPlayGame(GameType gameType)
    {
        bool dirty = !(Instance.mLastRealPlay == gameType);
        Instance.mLastRealPlay = gameType;
        if (dirty)
        {
            Instance.OnGameDataChangedEvent(Instance);
        }
    }
}
