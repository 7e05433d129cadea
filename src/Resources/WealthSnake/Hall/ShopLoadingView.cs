/*
 * Shop loading overlay. The static Show and Hide helpers push and pop its context on
 * ContextManager. Entering and exiting only toggle visibility, with no animation.
 */
using Hawk;
using UnityEngine;

public class ShopLoadingContext : BaseContext {
    public ShopLoadingContext() : base(UIType.ShopLoadingView) {
    }
}

public class ShopLoadingView : BaseView {
    public override void OnEnter(BaseContext context) {
        SetActive(true);
    }

    public override void OnExit(BaseContext context) {
        SetActive(false);
    }

    public static void Show() {
        ContextManager.Instance.Push(new ShopLoadingContext());
    }
    
    public static void Hide() {
        ContextManager.Instance.Pop(UIType.ShopLoadingView, true);
    }
}
