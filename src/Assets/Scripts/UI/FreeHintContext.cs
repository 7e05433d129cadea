/*
 * Context that opens the free-hint view; it carries no data.
 */
using Hawk;

public class FreeHintContext : BaseContext
{
    public FreeHintContext() : base(UIType.FreeHintView)
    {
    }
}
