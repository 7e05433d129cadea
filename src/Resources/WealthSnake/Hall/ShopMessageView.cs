/*
 * Shop message popup. ShowMessage wraps a string in a ShopMessageContext, and OnEnter casts the
 * context back to show it. The cast fails for any other context type. OK and Close both just pop
 * the view.
 */
using Hawk;
using UnityEngine;
using UnityEngine.UI;

public class ShopMessageContext : BaseContext {
    public string message;

    public ShopMessageContext(string message) : base(UIType.ShopMessageView) {
        this.message = message;
    }
}

public class ShopMessageView : BaseView {
    public Text message;

    public override void OnEnter(BaseContext context) {
        base.OnEnter(context);
        SetActive(true);
        message.text = ((ShopMessageContext)context).message;
    }

    public void OnClose() {
        UIPopSelf(UIType.ShopMessageView);
    }

    public void OnOK() {
        UIPopSelf(UIType.ShopMessageView);
    }

    public static void ShowMessage(string message) {
        ContextManager.Instance.Push(new ShopMessageContext(message));
    }
}
