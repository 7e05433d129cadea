/*
 * MonoBehaviour singleton per T. Instance finds an existing component in the scene or creates a
 * GameObject named after T. Awake keeps the first instance across scene loads and destroys the
 * GameObjects of later duplicates.
 */
using UnityEngine;

/// <summary>
/// MonoBehaviour单例: 优先使用场景中已有的实例, 否则自动创建, 切换场景时不销毁
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;
    protected static bool isQuit;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    // AddComponent runs Awake before this assignment, while instance is still
                    // null, so Awake registers the new object and marks it DontDestroyOnLoad.
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return instance;
        }
    }

    public static T GetInstance()
    {
        return Instance;
    }

    protected virtual void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this as T;
        isQuit = false;
        DontDestroyOnLoad(gameObject);
    }

    protected virtual void OnApplicationQuit()
    {
        isQuit = true;
    }
}
