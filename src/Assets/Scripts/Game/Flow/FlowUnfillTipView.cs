/*
 * Popup for the flow game. Show pushes a context onto ContextManager, the view sets its active
 * state on enter and exit, and the close button pops it.
 */
using Hawk;

public class FlowUnfillTipContext : BaseContext
{
    /// <summary>
    /// Binds the context to UIType.FlowUnfillTipView, the same type that OnClose pops.
    /// </summary>
    public FlowUnfillTipContext() : base(UIType.FlowUnfillTipView)
    {
    }
}

/// <summary>
/// 提示: 所有颜色都连上了, 但还有格子没填满
/// </summary>
public class FlowUnfillTipView : BaseView
{
    public override void OnEnter(BaseContext context)
    {
        base.OnEnter(context);
        SetActive(true);
    }

    public override void OnExit(BaseContext context)
    {
        base.OnExit(context);
        SetActive(false);
    }

    //关闭按钮
    public void OnClose()
    {
        UIPopSelf(UIType.FlowUnfillTipView);
    }

    public static void Show()
    {
        Singleton<ContextManager>.Instance.Push(new FlowUnfillTipContext());
    }
}
