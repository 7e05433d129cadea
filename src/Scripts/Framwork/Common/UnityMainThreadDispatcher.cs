/*
 * Lets any thread queue actions into one static queue that every access locks. Update runs the
 * queued actions, and Initialize drops any still waiting.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 把回调排队到主线程的下一帧执行
/// </summary>
public class UnityMainThreadDispatcher : MonoSingleton<UnityMainThreadDispatcher>
{
    private static readonly Queue<Action> actions = new Queue<Action>();

    public void Initialize()
    {
        lock (actions)
        {
            actions.Clear();
        }
    }

    public static void EnqueueAction(Action action)
    {
        lock (actions)
        {
            actions.Enqueue(action);
        }
    }

    void Update()
    {
        int count;
        lock (actions)
        {
            count = actions.Count;
        }
        // Only the count taken when this frame began runs now, so actions added meanwhile wait a
        // frame. Each action runs outside the lock, so it can enqueue more without blocking.
        while (count-- > 0)
        {
            Action action;
            lock (actions)
            {
                if (actions.Count == 0)
                {
                    return;
                }
                action = actions.Dequeue();
            }
            action();
        }
    }
}
