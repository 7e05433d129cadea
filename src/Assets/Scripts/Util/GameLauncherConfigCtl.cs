/*
 * Exposes the inspector-set launcher configuration through a static Instance set in Awake and kept
 * across scene loads.
 */
using UnityEngine;
using HawkHelper;
using UnityEngine.Purchasing;

public class GameLauncherConfigCtl : MonoBehaviour
{
    [SerializeField]
    public GameLauncherConfig gameLauncherConfig;

    public static GameLauncherConfigCtl Instance;

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

}
