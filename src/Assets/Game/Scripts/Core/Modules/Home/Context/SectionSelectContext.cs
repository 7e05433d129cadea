/*
 * Opens the section select view, carrying the id of the section whose trophy animation should
 * play.
 */
using Hawk;

public class SectionSelectContext : BaseContext
{
    /// <summary>
    /// 刚完成的章节(播放获得奖杯动画), -1 表示没有
    /// </summary>
    public int newAchSectionId;

    public SectionSelectContext(int newAchSectionId = -1) : base(UIType.SectionSelectView)
    {
        this.newAchSectionId = newAchSectionId;
    }
}
