/*
 * Extends MonoSingleton with an onAwake hook that runs after the base Awake, an empty Initialize
 * for subclasses, and LogError, which prefixes the type name, as in [TaskManager]msg.
 */
using UnityEngine;

/// <summary>
/// 带初始化与日志的MonoBehaviour单例基类
/// </summary>
public class BaseMonoSingleton<T> : MonoSingleton<T> where T : MonoBehaviour
{
    protected override void Awake()
    {
        base.Awake();
        onAwake();
    }

    protected virtual void onAwake()
    {
    }

    public virtual void Initialize()
    {
    }

    public void LogError(object msg, Object context = null)
    {
        LogUtil.LogError("[" + typeof(T).Name + "]" + msg, context);
    }
}
