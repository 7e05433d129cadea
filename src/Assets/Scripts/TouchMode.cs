/*
 * Touch modes for the number-linking game: adding, deleting, or nothing.
 */
namespace NumberLink
{
    //触摸模式，添加线，删除线，或无操作
    public enum TouchMode
    {
        None,
        AddLine,
        DeleteLine
    }
}
