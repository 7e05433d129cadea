using Hawk;

/// <summary>
/// 商店界面 (ContextManager 不显示商店, 只保留用户操作标记)
/// </summary>
public class ShopView : BaseView
{
    /// <summary>
    /// 用户在商店中有过操作(购买或看视频)
    /// </summary>
    public static bool hasUserAction;
}
