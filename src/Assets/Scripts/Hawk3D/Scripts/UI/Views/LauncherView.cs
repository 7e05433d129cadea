/*
 * Progress screen shown while the app launches, reachable through a static instance set in Awake.
 * SetProgress writes a label and tweens the slider from its current value toward the new target;
 * LauncherContext ties the screen to UIType.LauncherView.
 */
using Hawk;
using System;
using UnityEngine;
using UnityEngine.UI;

public class LauncherContext : BaseContext
{
    public LauncherContext() : base(UIType.LauncherView)
    {
    }
}

public class LauncherView : MonoBehaviour
{
    private static LauncherView _instance;

    [SerializeField]
    private Slider sliderProgress;

    [SerializeField]
    private Text txtProgress;

    public static LauncherView Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        // SetProgress reads Instance, so it needs a LauncherView to have run Awake first.
        _instance = this;
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
        if (!active)
        {
            // Hiding also destroys the object after 0.1 seconds, so the screen cannot be shown
            // again.
            GameObject.Destroy(this.gameObject, 0.1f);
        }
    }

    /// <summary>
    /// 设置进度
    /// </summary>
    /// <param name="strProgress"></param>
    /// <param name="progress">取值为【0-100】之间的整数</param>
    /// <param name="duration"></param>
    /// <param name="action"></param>
    public static void SetProgress(string strProgress, int progress, float duration = 0.2f,Action action = null)
    {
        Instance.txtProgress.text = strProgress;
        // Progress is divided by 100 to fit the slider, e.g. 45 gives a target of 0.45.
        Instance.sliderProgress.DoSliderValueTween(Instance.sliderProgress.value, progress / 100f, duration,action);
    }
}
