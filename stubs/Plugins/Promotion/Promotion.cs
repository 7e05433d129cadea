// Stand-in for the cross-promotion SDK (PromotionUtil, PromotionPost): it keeps the app it was started for and logs the
// promotion events to standard output with the prefix "[promotion] ". There is no promotion server here, so loading
// finds no promotion to show.
using System;

public class PromotionUtil
{
    public static readonly PromotionUtil instance = new PromotionUtil();

    internal string appName, platform;

    /// <summary>When the promotion shown now was shown (milliseconds since 1970, as text).</summary>
    public string timeStamp;

    /// <summary>Whether a promotion (its store link and image) has been loaded; never here.</summary>
    public bool isLoaded;
    public string gameUrl;
    public UnityEngine.Sprite image;

    public void init(string appName, string platform)
    {
        this.appName = appName;
        this.platform = platform;
        Console.WriteLine("[promotion] init " + appName + " platform " + platform);
    }

    public void load()
    {
        Console.WriteLine("[promotion] load " + appName + ": no promotion server, nothing to show");
    }
}

public static class PromotionPost
{
    public const string EVENT_TYPE_SHOW = "show";
    public const string EVENT_TYPE_CLICK = "click";
    public const string EVENT_TYPE_CLOSE = "close";

    public static void postPromotionLogData(string eventType)
    {
        PromotionUtil p = PromotionUtil.instance;
        Console.WriteLine("[promotion] " + eventType + " app " + p.appName + " platform " + p.platform + " shown at " + p.timeStamp);
    }
}
