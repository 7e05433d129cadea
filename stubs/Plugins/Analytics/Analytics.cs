// Stand-in for the analytics SDK wrappers (FBAnalytics for Facebook, PbAnalytics for Firebase events): each call is
// logged to standard output with the prefix "[analytics] "; nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;

public enum enGameChannel
{
    Official,
    Ac,
}

public enum enFirebase
{
    LoadingSucceed,
    POPUP_rateus,
    POPUP_unlock,
    Pause_click,
    ads_video_failed,
    contact,
    facebookfanpage,
    gamelplay_GuideComplete,
    gamemode_usage,
    gamepaly_homepage,
    gameplay_EnterLevel,
    gameplay_LevelComplete,
    gameplay_hint,
    gameplay_pause,
    gameplay_reset,
    gameplay_undo,
    guidePopUp,
    homepage_chest,
    homepage_enter,
    homepage_gamelist,
    homepage_settings,
    honor_click,
    language_click,
    mission_click,
    on_begin_loading,
    on_end_loading,
    pause_home,
    pause_levelselect,
    pause_resume,
    pause_sound,
    setting_rateus,
    share,
    shop,
    slotmachinePopup,
    slotmachine_icon_click,
    slotmachine_icon_show,
    unlock_game,
    unlock_section,
    video_click,
}

public static class FBAnalytics
{
    static enGameChannel channel;

    public static enGameChannel enGameChannel
    {
        get { return channel; }
        set
        {
            channel = value;
            Log("facebook channel " + value);
        }
    }

    /// <summary>Starts the SDK and calls back when it is ready.</summary>
    public static void init(Action onInit)
    {
        Log("facebook init, channel " + channel);
        if (onInit != null) onInit();
    }

    public static void LogPurchase(float price, string currency, Dictionary<string, object> parameters)
    {
        Log("facebook purchase " + price + " " + currency + PbAnalytics.Format(parameters));
    }

    internal static void Log(string line)
    {
        Console.WriteLine("[analytics] " + line);
    }
}

public static class PbAnalytics
{
    public static void LogAppEvent(enFirebase eventName)
    {
        FBAnalytics.Log(eventName.ToString());
    }

    /// <summary>An event with one parameter (both may be null: the event alone).</summary>
    public static void LogAppEvent(enFirebase eventName, string key, string value)
    {
        FBAnalytics.Log(eventName + (key == null ? "" : " " + key + "=" + value));
    }

    public static void LogAppEvent(enFirebase eventName, Dictionary<string, object> parameters)
    {
        FBAnalytics.Log(eventName + Format(parameters));
    }

    internal static string Format(Dictionary<string, object> parameters)
    {
        if (parameters == null || parameters.Count == 0) return "";
        return " " + string.Join(" ", parameters.Select(kv => kv.Key + "=" + kv.Value));
    }
}
