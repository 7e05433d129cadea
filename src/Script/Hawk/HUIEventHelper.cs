/// <summary>
/// Static shortcuts to the HUIEventManager singleton. Each Remove helper uses the same event id as
/// its Add counterpart, so pair them with the same handler.
/// </summary>
public class HUIEventHelper
{
    public static void AddUIEventListener(enUIEventID eventID, HUIEventManager.OnUIEventHandler onUIEventHandler)
    {
        Hawk.Singleton<HUIEventManager>.Instance.AddUIEventListener(eventID, onUIEventHandler);
    }

    public static void RemoveUIEventListener(enUIEventID eventID, HUIEventManager.OnUIEventHandler onUIEventHandler)
    {
        Hawk.Singleton<HUIEventManager>.Instance.RemoveUIEventListener(eventID, onUIEventHandler);
    }

    /// <summary>
    /// 注册关卡提示按钮监听
    /// </summary>
    /// <param name="onUIEventHandler">On User interface event handler.</param>
    public static void AddHintListener(HUIEventManager.OnUIEventHandler onUIEventHandler){
        AddUIEventListener(enUIEventID.UI_Game_Hint, onUIEventHandler);
    }

    /// <summary>
    /// 取消关卡提示按钮监听
    /// </summary>
    /// <param name="onUIEventHandler">On User interface event handler.</param>
    public static void RemoveHintListener(HUIEventManager.OnUIEventHandler onUIEventHandler){
        RemoveUIEventListener(enUIEventID.UI_Game_Hint, onUIEventHandler);
    }

    /// <summary>
    /// 注册关卡重置按钮监听
    /// </summary>
    /// <param name="onUIEventHandler">On User interface event handler.</param>
    public static void AddResetListener(HUIEventManager.OnUIEventHandler onUIEventHandler)
    {
        AddUIEventListener(enUIEventID.UI_Game_Reset, onUIEventHandler);
    }

    /// <summary>
    /// 取消关卡重置按钮监听
    /// </summary>
    /// <param name="onUIEventHandler">On User interface event handler.</param>
    public static void RemoveResetListener(HUIEventManager.OnUIEventHandler onUIEventHandler)
    {
        RemoveUIEventListener(enUIEventID.UI_Game_Reset, onUIEventHandler);
    }

    /// <summary> 
    /// 注册新手跳过按钮监听
    /// </summary>
    /// <param name="onUIEventHandler">On User interface event handler.</param>
    public static void AddSkipGuideListener(HUIEventManager.OnUIEventHandler onUIEventHandler){
        AddUIEventListener(enUIEventID.UI_Skip_NewbieGuide, onUIEventHandler);
    }

    /// <summary>
    /// 取消新手跳过按钮监听
    /// </summary>
    /// <param name="onUIEventHandler">On User interface event handler.</param>
    public static void RemoveSkipGuideListener(HUIEventManager.OnUIEventHandler onUIEventHandler){
        RemoveUIEventListener(enUIEventID.UI_Skip_NewbieGuide, onUIEventHandler);
    }

    /// <summary>
    /// 禁用频繁操作如：关卡提示，Undo，Reset 等按钮
    /// 按钮禁用实现需游戏层自己支持
    /// </summary>
    public static void DisableGameViewButtons(){
        Hawk.Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.UI_Disable_GameViewButtons);
    }

    /// <summary>
    /// 设置游戏界面提示按钮可见性
    /// 按钮禁用实现需游戏层自己支持
    /// </summary>
    /// <param name="isEnable">If set to <c>true</c> is enable.</param>
    public static void SetGameHintButtonEnable(bool isEnable){
        // Handlers read the flag from bool_param1.
        Hawk.Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.UI_Set_GameHitButtonInteractable, new stUIEventParams { bool_param1 = isEnable });
    }

    public static void ShowGameUndoButton(float delay = 0.1f){
        // The event is sent after delay seconds, 0.1 by default, rather than at once. Listeners
        // must still be registered when the timer fires.
        Timer.Register(delay, () => { Hawk.Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.UI_Enable_GameViewUndoButton); }, null, false, false, null);
    }

    /// <summary>
    /// Undos the listener.
    /// </summary>
    /// <param name="onUIEventHandler">On User interface event handler.</param>
    public static void AddUndoListener(HUIEventManager.OnUIEventHandler onUIEventHandler){
        AddUIEventListener(enUIEventID.UI_Game_Undo, onUIEventHandler);
    }


    /// <summary>
    /// Removes the undo listener.
    /// </summary>
    /// <param name="onUIEventHandler">On User interface event handler.</param>
    public static void RemoveUndoListener(HUIEventManager.OnUIEventHandler onUIEventHandler){
        RemoveUIEventListener(enUIEventID.UI_Game_Undo, onUIEventHandler);
    }

    /// <summary>
    /// 发射事件
    /// </summary>
    /// <param name="enUIEventID"></param>
    public static void DispatchUIEvent(enUIEventID enUIEventID){
        // Sends the event with no parameters. Any listeners registered for that id through the
        // helpers above receive it.
        Hawk.Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID);
    }
}
