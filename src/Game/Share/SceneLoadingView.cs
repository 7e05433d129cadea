/*
 * Scene-loading overlay: the context names the view, and the view just shows on enter and hides on
 * exit.
 */
using Hawk;

/// <summary>
/// 场景加载中的遮罩界面
/// </summary>
public class SceneLoadingContext : BaseContext
{
    public SceneLoadingContext() : base(UIType.SceneLoadingView)
    {
    }
}

public class SceneLoadingView : BaseView
{
    public override void OnEnter(BaseContext context)
    {
        SetActive(true);
    }

    public override void OnExit(BaseContext context)
    {
        SetActive(false);
    }
}
