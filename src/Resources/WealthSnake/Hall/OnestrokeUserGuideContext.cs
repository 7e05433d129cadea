/*
 * Context for UIType.OnestrokeUserGuideView that stores four flags as public fields: more than one
 * line, wormhole, direction line and trigger hole.
 */
using Hawk;

public class OnestrokeUserGuideContext : BaseContext
{
    public bool hasMoreThanOneLine;
    public bool hasWormHole;
    public bool hasDirectionLine;
    public bool hasTriggerHole;

    public OnestrokeUserGuideContext(bool hasMoreThanOneLine, bool hasWormHole, bool hasDirectionLine, bool hasTriggerHole) : base(UIType.OnestrokeUserGuideView)
    {
        this.hasMoreThanOneLine = hasMoreThanOneLine;
        this.hasWormHole = hasWormHole;
        this.hasDirectionLine = hasDirectionLine;
        this.hasTriggerHole = hasTriggerHole;
    }
}
