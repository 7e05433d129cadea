/*
 * Two-step tip dialog. Entering shows only the first tip, onContinue swaps to the second tip and
 * reveals the OK button, and OnClose pops the view and dispatches the game-skip and
 * newbie-guide-skip UI events.
 */
using UnityEngine;
using Hawk;

public class SudokuTipView : BaseView {
    public GameObject tip1;
    public GameObject tip2;
    public GameObject okBtn;

    public override void OnEnter(BaseContext context) {
        base.OnEnter(context);
        SetActive(true);
        tip1.SetActive(true);
        tip2.SetActive(false);
        okBtn.SetActive(false);
    }

    public void OnClose() {
        UIPopSelf(UIType.SudokuTipView);
        Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.UI_Game_Skip);
        Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.UI_Skip_NewbieGuide);
    }

    public void onContinue() {
        tip1.SetActive(false);
        tip2.SetActive(true);
        okBtn.SetActive(true);
    }

}
