namespace NumberLink
{
    //引导关的引导逻辑
    public interface ILevelGuideHelper
    {
        //初始化引导
        void InitLevelGuide();

        //延迟 delay 秒后显示引导动画
        void ShowLevelGuide(float delay);

        //重置关卡后重新添加引导的线
        void AddGuideLine();
    }
}
