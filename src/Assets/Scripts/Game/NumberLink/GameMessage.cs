/*
 * Defines the hints that NumberLinkGame reports, plus a serializable UnityEvent type so listeners
 * can be assigned in the inspector.
 */
using System;
using UnityEngine.Events;

namespace NumberLink
{
    //游戏中给玩家的提示信息
    public enum GameMessage
    {
        None,
        LineCrossed,            //线交叉了
        LineLimitExceeded,      //数字的线超过了数字
        NumberNotAllLinked      //数字没有全部连在一起
    }

    [Serializable]
    public class GameMessageEvent : UnityEvent<GameMessage> { }
}
