/*
 * Decides when the discount screen may open, as one of the prioritised dialogs. NeedShow requires
 * a non-paying coin-tip user, enough online time today, a large enough gap since lastShowTime, a
 * running non-guide game, and no showing stored within the last day. Show re-checks NeedShow,
 * pushes the screen, then records the in-game time and the wall-clock time that the next checks
 * read.
 */
using UnityEngine;
using System;
using Hawk;

public class DiscountLogic : BaseMonoSingleton<DiscountLogic>,IDiaplayDialog {
	
	public int lastShowTime;

	public bool NeedShow ()
	{

		/*
		 * 非付费用户
		 * 在线时长15分钟
		 * 距离上次15分钟以上
		 * 不在关卡引导页面中
		 */
		if (!GameData.IsRechargeUser //非充值用户
		    && GameData.IsCoinTipUser
		    && GameData.TodayOnlineTime >= LocalGlobalSetting.DISCOUNT_INTERVAL_TIME
            && (GameData.TodayOnlineTime - lastShowTime) > LocalGlobalSetting.DISCOUNT_INTERVAL_TIME //超过15分钟
			&& HawkSceneManager.IsGame () //必须游戏中
			&& !LevelManager.isGuideLevel () //不能处于引导关卡
			&& !IsTodayShow ()
			) {
			return true;
		}

		return false;
	}
	/// <summary>
	/// 今天是否已经显示过
	/// </summary>
	/// <returns><c>true</c>, if shown within the last day, <c>false</c> otherwise.</returns>
	private bool IsTodayShow ()
	{
		if (!HPrefs.HasKey ("PUZZLEBOX_LAST_DISCOUNTVIEW_SHOWTIME")) {
			return false;
		}

		if (CoreExtension.GetToTatalDays(DateTime.Now,HPrefs.GetValue<DateTime>("PUZZLEBOX_LAST_DISCOUNTVIEW_SHOWTIME",DateTime.Now.AddDays(-1)))>=1) {
			return false;
		}
		return true;
	}

    /// <summary>
    /// 显示打折界面
    /// </summary>
    public bool Show ()
	{
		if (NeedShow ()) {
			Singleton<ContextManager>.Instance.Push(new DiscountContext());	
			// Both records feed the next NeedShow call: lastShowTime for the interval test, and
			// the stored DateTime for IsTodayShow.
			lastShowTime = GameData.GamePlayTime;
			HPrefs.SetValue<DateTime>("PUZZLEBOX_LAST_DISCOUNTVIEW_SHOWTIME",DateTime.Now);
			return true;
		}
		return false;
	}

}
