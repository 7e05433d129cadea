/*
 * Contexts for two compensation popups, one for coins and one for ad removal. Each carries a
 * compensation together with a callback that receives it.
 */
using System;
using Hawk;

/// <summary>
/// 补偿金币弹窗
/// </summary>
public class CompensationCoinContext : BaseContext
{
    public CompensationManager.Compensation compensation;
    /// <summary>
    /// Stored for the view to use; nothing shown here invokes it.
    /// </summary>
    public Action<CompensationManager.Compensation> onClaimed;

    public CompensationCoinContext(CompensationManager.Compensation compensation, Action<CompensationManager.Compensation> onClaimed) : base(UIType.CompensationCoinView)
    {
        this.compensation = compensation;
        this.onClaimed = onClaimed;
    }
}

/// <summary>
/// 补偿去广告弹窗
/// </summary>
public class CompensationNoAdsContext : BaseContext
{
    public CompensationManager.Compensation compensation;
    public Action<CompensationManager.Compensation> onClaimed;

    public CompensationNoAdsContext(CompensationManager.Compensation compensation, Action<CompensationManager.Compensation> onClaimed) : base(UIType.CompensationNoAdsView)
    {
        this.compensation = compensation;
        this.onClaimed = onClaimed;
    }
}
