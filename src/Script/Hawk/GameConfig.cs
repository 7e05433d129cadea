/*
 * Serves level-section data for each game type from two game lists: the list bundled with the
 * client (ResGames) and a cached list (CacheGames). GetGames picks the list with the higher
 * Version, prefers the bundled list on a tie, keeps only valid game types and memoizes the result;
 * the lookup helpers work on that result. Section text is read from a cache file first and from
 * Resources second. Each is Base64-decoded, passed through the blowFish instance built in
 * Initialize, stripped of null characters and memoized in cacheSections. Initialize must run
 * first.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Hawk;


namespace Hawk
{
    public class GameConfig : Singleton<GameConfig>
    {
        /// <summary>
        /// Decoded section text, keyed by cache file path or by resource name, so each key is
        /// decoded at most once.
        /// </summary>
        Dictionary<string, string> cacheSections = new Dictionary<string, string>();
        /// <summary>
        /// Parsed section objects from GetSectionObject, keyed by the game type name plus the
        /// section id.
        /// </summary>
        Dictionary<string, object> cacheObject = new Dictionary<string, object>();

        bool isInitialized;
        bool UseLog;

        string bf_iv;
        KeyCode bf_key;

        ResponseGames _resGames;
        /// <summary>
        /// Throws until Initialize has run, and also when Initialize was given null, so every
        /// reader of ResGames needs the bundled list.
        /// </summary>
        ResponseGames ResGames
        {
            get
            {
                if (!isInitialized) throw new Exception("游戏配置没有初始化");

                if (_resGames == null)
                    throw new Exception("游戏关卡数据为空!!!");

                return _resGames;
            }
            set
            {
                _resGames = value;
            }
        }

        ResponseGames _cacheGames;
        public ResponseGames CacheGames
        {
            get { return _cacheGames; }
            set { _cacheGames = value; }
        }

        public void Initialize(ResponseGames resGames, ResponseGames cacheGames,
            string iv, string key, bool useLog = false)
        {
            ResGames = resGames;
            CacheGames = cacheGames;
            isInitialized = true;
            UseLog = useLog;

            // Key and IV are read as ASCII bytes. Every later section decode uses this instance.
            blowFish = new BlowFish(Encoding.ASCII.GetBytes(key));
            blowFish.IV = Encoding.ASCII.GetBytes(iv);
        }

        public static bool IsInitialized
        {
            get
            {
                return Instance.isInitialized && (Instance.CacheGames != null || Instance.ResGames != null);
            }
        }

        List<ResponseGameInfo> _contextGames = null;

        public static List<ResponseGameInfo> GetGames()
        {
            // The first result is kept for the life of the singleton, and Initialize does not
            // clear it.
            if (Instance._contextGames != null) return Instance._contextGames;

            List<ResponseGameInfo> _games = null;

            //设置优先级，如果是一样的，那么优先级为原始包 
            if (Instance.CacheGames != null && Instance.ResGames != null)
            {
                // Example: bundled Version 3 and cached Version 5 picks the cached games, while 5
                // and 5 picks the bundled games.
                _games = Instance.ResGames.Version >= Instance.CacheGames.Version ? Instance.ResGames.games : Instance.CacheGames.games;
            }
            else if (Instance.CacheGames == null)
            {
                _games = Instance.ResGames.games;
            }
            else if (Instance.ResGames == null)
            {
                _games = Instance.CacheGames.games;
            }

            // Only entries whose IsValidGameType returns true are kept.
            _games = _games.FindAll(s => s.IsValidGameType());
            Instance._contextGames = _games;

            return _games;
        }

        public static ResponseGameInfo GetGameInfo(GameType gameType)
        {

            var _gameInfos = GetGames();
            if (_gameInfos == null)
            {
                LogUtil.LogError("获取gameInfo失败！！！");
            }
            return _gameInfos.Find(s => s.EGameType == gameType);
        }

        public static bool HasGame(GameType gameType)
        {
            return GetGameInfo(gameType) != null;
        }

        public static string GetLocalDisplayName(GameType gameType)
        {
            ResponseGameInfo _gameInfo = GetGameInfo(gameType);
            if (_gameInfo != null)
            {
                return _gameInfo.GetName();
            }

            return "UNKNOWN";
        }

        public static List<ResponseSection> GetSections(GameType gameType)
        {
            var _gameInfo = GetGameInfo(gameType);
            // A missing game type throws NullReferenceException here. GetSection and the count
            // methods check for null instead.
            return _gameInfo.Sections;
        }

        public static ResponseSection GetSection(GameType gameType, int sectionId)
        {
            var _gameInfo = GetGameInfo(gameType);
            if (_gameInfo == null) return null;

            return _gameInfo.Sections.Find(s => s.Id == sectionId);
        }

        public static bool IsLastSection(GameType gameType, int sectionId)
        {
            var _secitons = GetSections(gameType);
            // Compares with the last section by list order. An empty list throws
            // ArgumentOutOfRangeException.
            var _lastSection = _secitons[_secitons.Count - 1];

            return _lastSection.Id == sectionId;
        }

        public static bool IsLastLevelInSection(GameType gameType, int sectionId, int levelId)
        {
            var _secitons = GetSections(gameType);
            if (_secitons.Count > 0)
            {
                var _section = _secitons.Find(s => s.Id == sectionId);
                // levelId is zero-based: a section with Count 10 has its last level at levelId 9.
                return _section.Count == (levelId + 1);
            }
            return false;
        }

        public static int GetNextSectionId(GameType gameType, int sectionId)
        {
            var _sections = GetSections(gameType);
            int _sIndex = _sections.FindIndex(s => s.Id == sectionId);
            // Returns -1 after the last section. Otherwise returns the id of the next section in
            // list order.
            int _nextIndex = _sIndex += 1;
            if (_nextIndex >= _sections.Count)
            {
                return -1;
            }
            return _sections[_nextIndex].Id;
        }

        public static T GetSectionObject<T>(GameType gameType, int sectionId, SectionStringToObject strToObject) where T : new()
        {
            // Joins the enum name and the id with no separator, so FLOW and 12 give "FLOW12".
            string key = gameType.ToString() + sectionId;
            object t = CoreExtension.TryGet(Instance.cacheObject, key, null);
            if (t == null)
            {
                var _sectionStr = GetSectionStr(gameType, sectionId);
                if (string.IsNullOrEmpty(_sectionStr))
                {
                    LogUtil.LogError("GetSectionObject failure:" + gameType.ToString() + "-" + sectionId);
                    // A failure is not cached, so a later call tries again.
                    return default(T);
                }
                // The delegate's result is cast to T below, so it must return a T or the cast
                // throws.
                t = strToObject.Invoke(_sectionStr);
                CoreExtension.TryAdd(Instance.cacheObject, key, t);
            }

            return (T)t;
        }

        public static string GetSectionStr(GameType gameType, int sectionId)
        {
            LogUtil.Log(string.Format("GetSectionStr：{0}-{1}", gameType, sectionId));

            if (Instance.ResGames == null)
            {
                throw new Exception("resGame sections config!!");
            }

            var _resultStr = string.Empty;
            try
            {
                // The cache file is tried first, and the bundled resource only when the cache
                // returns nothing. An exception from the cache read is caught below, which skips
                // the resource fallback and returns an empty string.
                _resultStr = Instance._GetSectionFromCache(gameType, sectionId);
                if (string.IsNullOrEmpty(_resultStr))
                {
                    _resultStr = Instance._GetSectionFromResource(gameType, sectionId);
                }
                if(string.IsNullOrEmpty(_resultStr))
                {
                    LogUtil.LogError(string.Format("get sectionstr failured {0}-{1}", gameType, sectionId));

                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(string.Format("GetSectionStr：{0}-{1}-{2}", gameType, sectionId, ex));
            }
            return _resultStr;
        }

        bool _HasCached(string sectionName)
        {
            return cacheSections.ContainsKey(sectionName);
        }

        string _GetSectionFromCache(GameType gameType, int sectionId)
        {
            string fill = string.Empty;
            var _section = GetSection(gameType, sectionId);
            // The cache file path comes from the section Url through PathHelper and is also the
            // cacheSections key.
            string fileKey = PathHelper.GetCacheFullNameFromUrl(_section.Url);

            if (_HasCached(fileKey))
            {
                fill = cacheSections[fileKey];
            }
            else
            {
                try
                {
                    // A missing file returns empty, so GetSectionStr falls back to the bundled
                    // resource.
                    if (!File.Exists(fileKey))
                    {
                        return fill;
                    }

                    fill = File.ReadAllText(fileKey);
                    // The file text is Base64, decoded to bytes, passed through
                    // blowFish.Decrypt_CBC and read as UTF-8. The Replace call then removes any
                    // null characters.
                    fill = Encoding.UTF8.GetString(blowFish.Decrypt_CBC(Convert.FromBase64String(fill)));
                    fill = fill.Replace("\0", string.Empty);
                    if (fill == null)
                    {
                        fill = _GetSectionFromResource(gameType, sectionId);
                        LogUtil.LogError("load cache section failure");
                    }
                    cacheSections[fileKey] = fill;
                }
                catch (Exception ex)
                {
                    LogUtil.LogError("ex:" + ex + "  " + fill);
                    // Rethrown after logging, and GetSectionStr catches it.
                    throw ex;
                }
            }
            if (UseLog)
            {
                LogUtil.Log("_GetSectionFromCache:" + fileKey + " " + fill);
            }
            return fill;
        }

        string _GetSectionFromResource(GameType gameType, int sectionId)
        {
            string filekey = string.Empty;

            GameType _gameType = gameType;
            int _sectionId = sectionId;

            // Looks only in the bundled list, ignoring the cached list. A missing game or section
            // throws NullReferenceException.
            ResponseSection _section = ResGames.games.Find(s => s.EGameType == _gameType)
                                                    .Sections.Find(s => s.Id == _sectionId);

            // The resource key is the Url's file name without its extension, because
            // Resources.Load takes paths without extensions.
            filekey = PathHelper.GetFileNameWithoutExtensionFromUrl(_section.Url);

            if (_HasCached(filekey))
            {
                return cacheSections[filekey];
            }
            if (UseLog)
            {
                LogUtil.Log("_GetSectionFromResource:" + filekey);
            }
            TextAsset _assetLevel = Resources.Load<TextAsset>(filekey);
            // A Unity object converts to false when it is null, which catches a missing asset.
            if (!_assetLevel)
            {
                LogUtil.LogError("[_GetSectionFromResource]获取section数据失败:" + filekey);
            }
            else
            {
                string info = string.Empty;
                try
                {
                    info = _assetLevel.text;

                    info = Encoding.UTF8.GetString(blowFish.Decrypt_CBC(Convert.FromBase64String(info)));
                    info = info.Replace("\0", string.Empty);

                    cacheSections[filekey] = info;
                }
                catch (Exception ex)
                {
                    // A decoding failure is logged and not cached, so the next call tries again.
                    LogUtil.LogError("ex:" + ex + "  " + info);
                }

                return info;
            }

            return string.Empty;
        }

        public static int GetLevelsCount(GameType gameType)
        {
            var _gameInfos = GetGames();
            if (_gameInfos == null) return 0;

            var _gameInfo = _gameInfos.Find(s => s.EGameType == gameType);
            if (_gameInfo == null) return 0;

            int _levels = 0;

            // Sums levels across sections: sections of 20, 20 and 15 give 55.
            foreach (var _section in _gameInfo.Sections)
            {
                _levels += _section.Count;
            }

            return _levels;
        }

        public static int GetLevelsCount(GameType gameType, int sectionId)
        {
            var _gameInfos = GetGames();
            if (_gameInfos == null) return 0;

            var _gameInfo = _gameInfos.Find(s => s.EGameType == gameType);
            if (_gameInfo == null) return 0;

            foreach (var _section in _gameInfo.Sections)
            {
                if (_section.Id == sectionId)
                {
                    // Returns the Count of the first section whose id matches.
                    return _section.Count;
                }
            }

            return 0;
        }

        public static int GetSectionsCount(GameType gameType)
        {
            var _gameInfos = GetGames();
            if (_gameInfos == null) return 0;

            var _gameInfo = _gameInfos.Find(s => s.EGameType == gameType);
            if (_gameInfo == null) return 0;

            return _gameInfo.Sections.Count;
        }

        public static ResponseSection GetFirstSection(GameType gameType)
        {
            var _sections = GetSections(gameType);
            if (_sections.Count > 0)
            {
                return _sections[0];
            }

            return null;
        }

        BlowFish blowFish;

        public static bool IsValidSectionId(GameType gameType, int sectionId)
        {
            var _gameInfos = GetGames();
            if (_gameInfos == null) return false;

            var _gameInfo = GetGameInfo(gameType);
            if (_gameInfo == null) return false;
            // GetGames was called above only to reject a null list. GetGameInfo does the actual
            // lookup, and the section must exist for the id to be valid.
            var _sectionInfo = _gameInfo.GetSection(sectionId);
            if (_sectionInfo != null)
            {
                return true;
            }
            else
            {
                LogUtil.LogError(string.Format("failed to verify section information:{0}-{1}", gameType, sectionId));
                return false;
            }
        }

    }
}
