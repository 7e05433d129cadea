/*
 * Instantiates the promotion dialog prefab under CanvasRoot, when the inner-ads switch is on and
 * promotion content has loaded, and passes it the game URL and image. The stored reference stops a
 * second dialog while one exists.
 */
using UnityEngine;

/// <summary>
/// 首页的交叉推广弹窗: 开启内推且推广内容已加载时显示 PromotionDialog
/// </summary>
public class PromotionDialogLogic : MonoSingleton<PromotionDialogLogic>
{
    private PromotionDialog dialog;

    public void Show()
    {
        if (dialog != null || !MonoSingleton<ServerConfig>.GetInstance().ServerData.adsettings.IsInnerAdsSwitchOn())
        {
            return;
        }
        PromotionUtil promotion = PromotionUtil.instance;
        if (!promotion.isLoaded)
        {
            return;
        }
        GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/PromotionDialog"), GameObject.Find("CanvasRoot").transform, false);
        dialog = go.GetComponent<PromotionDialog>();
        dialog.show(promotion.gameUrl, promotion.image);
    }
}
