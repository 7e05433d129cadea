/*
 * Opens the Blendoku guide screen through its UI type.
 */
using Hawk;

public class BlendokuGuideContext : BaseContext {
    public BlendokuGuideContext() : base(UIType.BlendokuGuideView) { }
}
