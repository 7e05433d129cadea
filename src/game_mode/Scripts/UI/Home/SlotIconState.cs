/// <summary>
/// 首页定时奖励(老虎机)图标状态
/// </summary>
public enum SlotIconState
{
    INIT,
    Ready,
    NotReady,
}
