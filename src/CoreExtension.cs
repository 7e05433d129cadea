/*
 * Extension helpers for config strings, reward strings such as "coin50", dictionaries, circular
 * indices, and time and color conversion. Every reward helper calls SplitReward first, which takes
 * the first run of letters as the type and the first run of digits as the value. The helpers then
 * choose icons from LocalGlobalSetting tables or text from MultiUtils. Coin icons also check
 * ServerConfig reward data. GetCursores sizes its array with GetCursorCount, so both follow the
 * same wraparound rule.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using UnityEngine;

public static class CoreExtension
{
    public static int ToInt32(this string str)
    {
        // When parsing fails the method logs and returns -1, so the string "-1" and an unparsable
        // string give the same result.
        int _del = -1;
        if (!int.TryParse(str, out _del))
        {
            LogUtil.LogError("toInt32 error:" + str);
        }
        return _del;
    }

    public static string Join(this ICollection collection, string splitChar)
    {
        // A null or empty collection gives an empty string. Otherwise separators go only between
        // items, so {1,2,3} with "," gives "1,2,3".
        if (collection == null || collection.Count <= 0) return string.Empty;

        StringBuilder builder = new StringBuilder();

        int _max = collection.Count;
        int _index = 0;

        foreach (var c in collection)
        {
            builder.Append(c);
            if (_index < _max - 1)
            {
                builder.Append(splitChar);
            }
            _index++;
        }

        return builder.ToString();
    }

    /// <summary>
    /// 配置中分割字符串
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string[] ConfigSplit(this string str)
    {
        if (String.IsNullOrEmpty(str)) return new string[] { };
        // Splits on both the ASCII comma and the full-width comma and drops empty parts, so
        // "a,,b，c" gives a, b and c.
        return str.Split(new char[]{',', '，'}, StringSplitOptions.RemoveEmptyEntries);
    }

    public static bool CheckLength(this System.Array array1, System.Array array2)
    {
        // True only when both arrays are non-empty and have equal lengths.
        return array1.Length > 0 && array2.Length > 0 && (array1.Length == array2.Length);
    }

    /// <summary>
    /// 分割 reward:coin50
    /// </summary>
    /// <param name="rewardStr"></param>
    /// <returns></returns>
    public static bool SplitReward(this string rewardStr, out string strType, out int value)
    {

        // For "coin50", the letter match gives type "coin" and the digit match gives 50. "halfOff"
        // has no digits, so the value stays -1 but the result is still true. A string with no
        // letters gives false and type "unKnown".
        Regex rx = new Regex(@"[a-zA-Z]+");
        Match match = rx.Match(rewardStr);

        bool _result = false;
        strType = "unKnown";
        value = -1;

        if (match.Success)
        {
            string str = match.Value;
            Regex r2 = new Regex(@"[0-9]+");
            match = r2.Match(rewardStr);
            if (match.Success)
            {
                value = match.Value.ToInt32();
            }

            _result = true;
            strType = str;
        }
        else
        {
            LogUtil.LogError("UnKnown rewards:" + rewardStr);
            _result = false;
        }
        return _result;
    }

    public static bool IsOneMoreReward(this string rewardStr)
    {
        return rewardStr.StartsWith("oneMore");
    }

    public static bool HasCoin(this string rewardStr)
    {
        // A oneMore reward also counts as having coins.
        return rewardStr.StartsWith("coin") || rewardStr.IsOneMoreReward();
    }

    public static bool IsXp(this string rewardStr)
    {
        return rewardStr.StartsWith("xp");
    }

    public static string GetRewardIco(this string rewardStr, bool newPlayer = false)
    {
        string _type = string.Empty;
        int _value = -1;

        string str = string.Empty;
        if (SplitReward(rewardStr, out _type, out _value))
        {
            switch (_type)
            {
                case "coin":
                    if (newPlayer)
                    {
                        // New-player coins use only two icons: coin3 when the value is the last
                        // coin entry of newPlayerReward, and coin0 otherwise.
                        if (MonoSingleton<ServerConfig>.GetInstance().ServerData.newPlayerReward.IsLastCoinIndex(_value))
                        {
                            str = "coin3";
                        }
                        else
                        {
                            str = "coin0";
                        }
                        str = LocalGlobalSetting.UIRewardsIco.TryGet(str);
                    }
                    else
                    {
                        // Maps the coin's position in timedReward to three icons: index 0 gives
                        // coin0, 1 or 2 gives coin1, and 3 or more gives coin2. A negative index
                        // leaves the result empty.
                        int _index = MonoSingleton<ServerConfig>.GetInstance().ServerData.timedReward.GetCoinIndex(_value);
                        if (_index >= 0)
                        {
                            int _resIndex = 0;
                            if (_index == 0)
                            {
                                _resIndex = 0;
                            }
                            else if (_index > 0 && _index < 3)
                            {
                                _resIndex = 1;
                            }
                            else
                            {
                                _resIndex = 2;
                            }
                            str = LocalGlobalSetting.UIRewardsIco.TryGet("coin" + _resIndex);
                        }
                    }
                    break;
                case "xp":
                case "halfOff":
                case "oneMore":
                    str = LocalGlobalSetting.UIRewardsIco.TryGet(_type);
                    break;
                default:
                    LogUtil.LogError("UnKnown reward type:" + _type);
                    break;
            }
        }
        return str;
    }

    public static string GetRewardBigIco(this string rewardStr, bool newPlayer = false)
    {
        string _type = string.Empty;
        int _value = -1;

        string str = string.Empty;
        // Big icons exist only for xp, halfOff and oneMore. Coin rewards fall to the default
        // branch, are logged as unknown and return an empty string.
        if (SplitReward(rewardStr, out _type, out _value))
        {
            switch (_type)
            {
                case "xp":
                case "halfOff":
                case "oneMore":
                    str = LocalGlobalSetting.UIRewardsBigIco.TryGet(_type);
                    break;
                default:
                    LogUtil.LogError("UnKnown reward type:" + _type);
                    break;
            }
        }
        return str;
    }

    //奖励描述
    public static string GetRewardDesc(this string rewardStr)
    {
        string _type = string.Empty;
        int _value = -1;

        string str = string.Empty;
        if (SplitReward(rewardStr, out _type, out _value))
        {
            switch (_type)
            {
                case "coin":
                    // Example: "coin50" gives "50 " followed by the localized str_coins text.
                    str = string.Format("{0} {1}", _value, MultiUtils.GetString("str_coins"));
                    break;
                case "xp":
                    str = string.Format("{0} xp", _value);
                    break;
                case "halfOff":
                    str = MultiUtils.GetString("str_hint50off");
                    break;
                case "oneMore":
                    str = string.Format("OneMore & {0} coins", _value);
                    break;
                default:
                    LogUtil.LogError("UnKnown reward type:" + _type);
                    break;
            }
        }
        return str;
    }


    public static string GetRewardDescForNewPlayer(this string rewardStr)
    {
        string _type = string.Empty;
        int _value = -1;

        string str = string.Empty;
        if (SplitReward(rewardStr, out _type, out _value))
        {
            switch (_type)
            {
                case "coin":
                    // Unlike GetRewardDesc, this shows coins as the bare number and uses a
                    // different localized key for halfOff.
                    str = string.Format("{0}", _value);
                    break;
                case "xp":
                    str = string.Format("{0} xp", _value);
                    break;
                case "halfOff":
                    str = MultiUtils.GetString("str_50off");
                    break;
                case "oneMore":
                    str = string.Format("OneMore & {0} coins", _value);
                    break;
                default:
                    LogUtil.LogError("UnKnown reward type:" + _type);
                    break;
            }
        }
        return str;
    }

    public static void TryAdd<TK, TV>(this Dictionary<TK, TV> dictionary, TK key, TV value)
    {
        // On a duplicate key the existing value is kept and no exception is thrown.
        if (!dictionary.ContainsKey(key))
        {
            dictionary.Add(key, value);
        }
    }

    public static TV TryGet<TK, TV>(this Dictionary<TK, TV> dictionary, TK key)
    {
        if (dictionary.ContainsKey(key))
        {
            return dictionary[key];
        }
        // A missing key returns default(TV), which is null for reference types and 0 for numbers.
        return default(TV);
    }

    public static TV TryGetInstance<TK, TV>(this Dictionary<TK, TV> dictionary, TK key) where TV : new()
    {
        if (dictionary.ContainsKey(key))
        {
            return dictionary[key];
        }
        // On a miss, the new value is stored, so later calls return the same instance.
        TV t = new TV();
        dictionary.Add(key, t);

        return t;
    }

    public static TV TryGet<TK, TV>(this Dictionary<TK, TV> dictionary, TK key, TV defaultValue)
    {
        if (dictionary.ContainsKey(key))
        {
            return dictionary[key];
        }
        return defaultValue;
    }

    public static int GetNextIndex<T>(this List<T> input, T value)
    {
        // The result wraps to 0 past the end. A value not in the list gives IndexOf -1 and
        // therefore index 0.
        int _index = input.IndexOf(value);
        _index++;
        if (_index >= input.Count)
        {
            _index = 0;
        }
        return _index;
    }

    public static int GetNextIndex<T>(this List<T> input, int currentIndex)
    {
        int _index = currentIndex;
        // Example: with 5 items, index 4 wraps to 0.
        _index++;
        if (_index >= input.Count)
        {
            _index = 0;
        }
        return _index;
    }

    public static int GetCursorCount(this ICollection collection, int from, int to)
    {
        int _count = collection.Count;
        int _length = 0;
        if (from <= to)
        {
            _length = to - from;
        }
        else
        {
            // Counts positions from "from" up to but not including "to", wrapping past the end.
            // With 10 items, from 8 to 2 gives (10-8)+2 = 4, covering 8, 9, 0 and 1.
            _length = (_count - from) + (to);
        }
        return _length;
    }

    public static int[] GetCursores(this ICollection collection, int from, int to)
    {
        int _count = collection.Count;
        // Lists the positions that GetCursorCount counts. From 3 to 6 gives [3,4,5], and from 8 to
        // 2 in 10 items fills the tail first and then the head: [8,9,0,1].
        int[] _index = new int[collection.GetCursorCount(from, to)];

        if (from <= to)
        {
            int _fromIndex = from;
            for (int i = 0; i < _index.Length; i++)
            {
                _index[i] = _fromIndex;
                _fromIndex++;
            }
        }
        else
        {
            int _tempIndex = 0;
            for (int i = from; i < _count; i++)
            {
                _index[_tempIndex] = i;
                _tempIndex++;
            }
            for (int i = 0; i < to; i++)
            {
                _index[_tempIndex] = i;
                _tempIndex++;
            }
        }

        return _index;
    }

    public static GameType ToGameType(this string gameType)
    {
        try
        {
            // Null or unknown names are logged and fall back to GameType.FLOW.
            return (GameType)Enum.Parse(typeof(GameType), gameType);
        }
        catch (Exception ex)
        {
            LogUtil.LogError("UnKnown game type:" + gameType + "   " + ex);
            return GameType.FLOW;
        }
    }

    static string VampZero(int value)
    {
        // Pads to two digits, and negative values become "00".
        if (value < 0) return "00";
        if (value < 10)
        {
            return "0" + value;
        }
        return value.ToString();
    }

    public static string GetTimeSpanStr(this TimeSpan timeSpan)
    {
        // Only the Hours component is used, so whole days are dropped: 1 day 2 h 3 min 4 s gives
        // "02:03:04".
        return string.Format("{0}:{1}:{2}", VampZero(timeSpan.Hours), VampZero(timeSpan.Minutes), VampZero(timeSpan.Seconds));
    }


    public static long ToUnixTime(this DateTime date)
    {
        // Subtracts the tick count at the Unix epoch and divides by 10,000,000 ticks per second.
        // The result is whole seconds since the epoch, in UTC.
        var dDate = (date.ToUniversalTime().Ticks - 621355968000000000) / 10000000;
        return dDate;
    }

    public static DateTime ToDateTime(this long unix)
    {
        // Builds the epoch in local time through CurrentTimeZone before adding the seconds, so the
        // result is a local DateTime.
        System.DateTime date_time_start = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        System.DateTime date_time_end = date_time_start.AddSeconds(System.Convert.ToDouble(unix));
        return date_time_end;
    }

    public static double GetToTatalDays(this DateTime d2, DateTime d1)
    {

        // For a later year, returns fractional days from the full difference. In the same year,
        // returns the difference in DayOfYear, which ignores time of day. For an earlier year,
        // returns 0.
        if ((d2.Year - d1.Year) > 0)
        {
            return (d2 - d1).TotalDays;
        }
        else if ((d2.Year - d1.Year) < 0)
        {
            return 0;
        }
        else
        {
            return d2.DayOfYear - d1.DayOfYear;
        }
    }

    /// <summary>
    /// 将Color颜色代码转到Unity支持的Color类型
    /// </summary>
    /// <param name="hexColor"></param>
    /// <returns></returns>
    public static UnityEngine.Color parseColorStr(this string hexColor)
    {

        UnityEngine.Color color = new UnityEngine.Color();
        // The bool result of the parse is ignored, so whatever value is in the out color is
        // returned.
        ColorUtility.TryParseHtmlString(hexColor, out color);
        return color;
    }
}
