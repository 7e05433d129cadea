/*
 * Rate-us popup. Each button logs which choice was made and then pops the view. Close resets the
 * single-game play time in GamePlayTimeLogic, while rate calls DoRateUs instead. The view hides
 * only after its exit animation ends.
 */
using DG.Tweening;
using Hawk;
using UnityEngine;
using UnityEngine.UI;

public class RateusContext : BaseContext {
    public RateusContext() : base(UIType.RateusView) {
    }
}

public class RateusView : AnimateView {
    public override void OnEnter(BaseContext context) {
        SetActive(true);
        base.OnEnter(context);
    }

    public override void OnExit(BaseContext context) {
        base.OnExit(context);
    }

    protected override void OnExitAnimateEnd(BaseContext context) {
        SetActive(false);
    }

    public void OnBtnCloseClicked() {
        PbAnalytics.LogAppEvent(enFirebase.POPUP_rateus, "click", "close");
        MonoSingleton<GamePlayTimeLogic>.Instance.ResetSingleGamePlayTime();
        UIPopSelf(UIType.RateusView);
    }

    public void OnBtnRateusClicked() {
        PbAnalytics.LogAppEvent(enFirebase.POPUP_rateus, "click", "rate");
        MonoSingleton<GamePlayTimeLogic>.Instance.DoRateUs();
        UIPopSelf(UIType.RateusView);
    }
}
