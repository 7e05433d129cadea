/*
 * Opens the shop view and carries where the purchase flow started from.
 */
using Hawk;
public class ShopContext : BaseContext
{
    public IAPFrom iAPFrom;

    public ShopContext(IAPFrom iAPFrom) : base(UIType.ShopView)
    {
        this.iAPFrom = iAPFrom;
    }
}
