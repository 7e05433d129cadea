/*
 * Popup that promotes watching a video for coins. On start it builds the reward message from the
 * server's videoReward, and the watch button logs an analytics click. Closing pops the view, and
 * the object is destroyed once the exit animation ends.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class VideoADPromoViewContext : Hawk.BaseContext
{
	public VideoADPromoViewContext() : base(Hawk.UIType.VideoADPromoView)
	{
	}
}

public class VideoADPromoView :  Hawk.AnimateView
{
    public Text textCoin;

	bool shouldAddCoinByAD = false;

    VideoClickFrom videoFrom = VideoClickFrom.promotion_shopclose;

    protected override void OnAwake()
	{
        base.OnAwake();
    }

    void OnDestroy()
    {
    }

    void Start()
    {
        int rewards = MonoSingleton<ServerConfig>.Instance.ServerData.adsettings.videoReward;
        // The reward number is wrapped in a rich-text color tag before it goes into the localized
        // message, so only the number is colored.
        string strRewards = string.Format("<color=#FFD437FF>{0}</color>", rewards);

        string tStr = MultiUtils.GetString("str_Watchavideot1");
        Utils.GetOrAddComponent<MultiText>(textCoin.gameObject).SetFixedText("str_Watchavideot1", string.Format(tStr, strRewards));

    }
    
    public void Close()
    {
        Hawk.Singleton<Hawk.ContextManager>.Instance.Pop(Hawk.UIType.VideoADPromoView);
    }

    public void WatchVideoAd()
    {
        Dictionary<string, object> facebook_params = new Dictionary<string, object>();

        // The source is the videoFrom field, promotion_shopclose, and the state is fixed to ready.
        facebook_params.Add("From", videoFrom);
        facebook_params.Add("State", "ready");

        PbAnalytics.LogAppEvent(enFirebase.video_click, facebook_params);
    }

    /// <summary>
    /// The view is destroyed rather than hidden, so each showing needs a new instance.
    /// </summary>
    protected override void OnExitAnimateEnd(Hawk.BaseContext context)
	{
        UnityEngine.Object.Destroy(gameObject);
    }

    private void OnRewardVideoComplete(string from)
    {
        shouldAddCoinByAD = true;
    }

    private void OnRewardVideoClose(string from)
    {
        if (shouldAddCoinByAD)
        {
            shouldAddCoinByAD = false;
            if (string.Equals(from, videoFrom.ToString()))
            {
				TaskDataDailyVideo.update();

				GameData.DecreaseVideoADCount();

				float finalCoin = 0.1f;

				int videoReward = MonoSingleton<ServerConfig>.Instance.ServerData.adsettings.videoReward;
				GameData.GetPlayerData().AddCoin(videoReward, enCoinChangeType.video, true, finalCoin);
            }
        }
        Close();
    }
    
}
