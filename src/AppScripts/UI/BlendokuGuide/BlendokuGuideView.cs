/*
 * Shows one guide page per level type. On entry it asks the Blendoku controller for the current
 * type and activates only the page at that index. Closing pops this view from the UI stack.
 */
using UnityEngine;
using Hawk;

/// <summary>
/// Blendoku 玩法说明: 按当前关卡类型 (Blendoku.GameType 0..4) 显示对应的说明页
/// </summary>
public class BlendokuGuideView : BaseView {
    // 下标为关卡类型
    public GameObject[] typeGuides = new GameObject[0];

    public override void OnEnter(BaseContext context) {
        base.OnEnter(context);
        SetActive(true);
        // Without a controller instance, the default game type is shown.
        int type = BlendokuController.Instance != null ? BlendokuController.Instance.getGameType() : Blendoku.GameType.GAME_TYPE_DEFAULT;
        for (int i = 0; i < typeGuides.Length; i++) {
            // A type with no page at its index leaves every page hidden. Every entry must be
            // non-null.
            typeGuides[i].SetActive(i == type);
        }
    }

    public void OnClose() {
        UIPopSelf(UIType.BlendokuGuideView);
    }
}
