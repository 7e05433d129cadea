/// <summary>
/// 激励视频按钮的位置
/// </summary>
public enum VideoClickFrom
{
    gamepage,
    shop,
    mission,
    promotion_shopclose,
    slotmachine_pop,
}
