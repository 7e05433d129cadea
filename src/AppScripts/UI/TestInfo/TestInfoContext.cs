/*
 * Binds to TestInfoView and carries no further data.
 */
using Hawk;

public class TestInfoContext : BaseContext
{
    public TestInfoContext() : base(UIType.TestInfoView) { }
}
