// Stand-in for the ads SDK wrapper (AdsManager): every ad place is available; showing an ad is logged to standard output
// with the prefix "[ads] ". Banners stay shown; an interstitial closes and a rewarded video is watched to the end, each
// calling back true on the next frame, as the SDK calls back after the ad.
using System;
using UnityEngine.StandIn;

public enum AdPosition
{
    BannerHome,
    BannerSettlement,
    BackToLobby,
    DailyReward,
    MissonReward,
    SlotRewardDouble,
    TryGame,
    TrySection,
    UnlockGame,
    UnlockSection,
}

public static class AdsManager
{
    public static void CreateAd(AdPosition position, Action<bool> onClose = null)
    {
        if (position == AdPosition.BannerHome || position == AdPosition.BannerSettlement)
        {
            Console.WriteLine("[ads] banner " + position + " shown");
            return;
        }
        bool rewarded = position != AdPosition.BackToLobby;
        Console.WriteLine("[ads] " + (rewarded ? "rewarded video " : "interstitial ") + position + (rewarded ? " watched to the end" : " closed"));
        if (onClose != null) Engine.Later(() => onClose(true));
    }

    public static bool IsEnabledAd(AdPosition position)
    {
        return true;
    }
}
