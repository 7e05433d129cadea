/*
 * Two parameterless UI contexts, each passing its own view's UIType to BaseContext.
 */
using Hawk;

public class DiscountContext : BaseContext
{
    public DiscountContext() : base(UIType.DiscountView)
    {
    }
}

public class FaceboolFollowContext : BaseContext
{
    public FaceboolFollowContext() : base(UIType.FaceboolFollowView)
    {
    }
}
