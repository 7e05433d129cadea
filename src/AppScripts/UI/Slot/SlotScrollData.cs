/// <summary>
/// Holds one reel entry's reward string, which SlotCell shows as text and icon.
/// </summary>
public class SlotScrollData
{
    public string RewardStr;
}
