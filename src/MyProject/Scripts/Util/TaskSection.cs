/*
 * Pairs a section with the game that owns it, so a queued download keeps both together.
 */
namespace Hawk
{
public class TaskSection
{
    public ResponseSection ResponseSection;
    public ResponseGameInfo ResponseGameInfo;

    public TaskSection(ResponseSection responseSection,ResponseGameInfo responseGameInfo)
    {
        ResponseSection = responseSection;
        ResponseGameInfo = responseGameInfo;
    }
}
}
