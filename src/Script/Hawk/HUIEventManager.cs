/*
 * Defines the UI event IDs and their payload, plus a singleton that keeps one handler list per
 * event ID and calls every handler registered for an ID when that ID is dispatched. Callers
 * register with AddUIEventListener and send with DispatchUIEvent. To stop a handler from being
 * called, they must pass the same delegate to RemoveUIEventListener.
 */
using System;
using System.Collections.Generic;
using Hawk;

/// <summary>
/// 界面事件ID
/// </summary>
public enum enUIEventID
{
    UI_UPDATE_CUTOUT,
    UI_OnLoad_GameScene,
    UI_Game_Completed,
    UI_Game_Hint,
    UI_Game_Reset,
    UI_Game_Undo,
    UI_Game_Skip,
    UI_Skip_NewbieGuide,
    UI_Disable_GameViewButtons,
    UI_Enable_GameViewUndoButton,
    UI_Set_GameHitButtonInteractable,
    UI_Set_UndoButtonInteractable,
    UI_Refresh_UnLockGame,
    UI_PAUSE_RED_DOT,
    UI_Close_Shop,
    Data_UnLockNewGame,
    Data_UnLockSection,
    Data_HalfOverTime_Changed,
    Data_PlayerCoin_Changed,
    Data_PlayerExp_Changed,
    Data_PlayerExp_ChangeLog,
    Data_PlayerLevel_Changed,
    TASK_NEW_REWARD,
    TASK_GAME_TIME_UPDATE,
    TASK_GAME_VIDEO_UPDATE,
}

/// <summary>
/// 界面事件参数
/// </summary>
public struct stUIEventParams
{
    public CutoutConfig cutoutConfig_param1;
    public string str_gameType;
    public GameType gameType;
    public bool isGameScene;
    public bool bool_param1;
    public int int_param1;
    public int int_param2;
    public long long_param1;
    public long long_param2;
    public DateTime dateTime_param1;
    public DateTime dateTime_param2;
    public enCoinChangeType enCoinChangeType;
}

/// <summary>
/// 界面事件
/// </summary>
public class HUIEvent
{
    public enUIEventID m_eventID;
    public stUIEventParams m_eventParams;
}

/// <summary>
/// 界面事件管理: 按事件ID注册监听并派发
/// </summary>
public class HUIEventManager : Singleton<HUIEventManager>
{
    public delegate void OnUIEventHandler(HUIEvent e);

    private readonly Dictionary<enUIEventID, List<OnUIEventHandler>> handlers = new Dictionary<enUIEventID, List<OnUIEventHandler>>();

    /// <summary>
    /// Private, so instances come only from Singleton, whose Create passes nonPublic true to
    /// Activator.
    /// </summary>
    private HUIEventManager()
    {
    }

    public void AddUIEventListener(enUIEventID eventID, OnUIEventHandler handler)
    {
        List<OnUIEventHandler> list;
        // A list is created on first registration. The same handler added twice is stored twice
        // and runs twice per dispatch.
        if (!handlers.TryGetValue(eventID, out list))
        {
            list = new List<OnUIEventHandler>();
            handlers.Add(eventID, list);
        }
        list.Add(handler);
    }

    public void RemoveUIEventListener(enUIEventID eventID, OnUIEventHandler handler)
    {
        List<OnUIEventHandler> list;
        if (handlers.TryGetValue(eventID, out list))
        {
            // List.Remove drops only the first matching occurrence, and removing from an event ID
            // with no list does nothing.
            list.Remove(handler);
        }
    }

    public void DispatchUIEvent(enUIEventID eventID)
    {
        // Sends a default payload: zero numbers, null references, false flags and
        // DateTime.MinValue dates.
        DispatchUIEvent(eventID, new stUIEventParams());
    }

    public void DispatchUIEvent(enUIEventID eventID, stUIEventParams eventParams)
    {
        List<OnUIEventHandler> list;
        if (!handlers.TryGetValue(eventID, out list))
        {
            return;
        }
        HUIEvent e = new HUIEvent { m_eventID = eventID, m_eventParams = eventParams };
        // Iterates a copy, so handlers may add or remove listeners during dispatch. All handlers
        // share one HUIEvent, and an exception from one handler stops the rest.
        foreach (OnUIEventHandler handler in list.ToArray())
        {
            handler(e);
        }
    }
}
