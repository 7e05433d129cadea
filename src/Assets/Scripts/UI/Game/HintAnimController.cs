/*
 * Shakes the hint button after the player stays idle. Each release of mouse button 0 records the
 * time and starts a wait of the server's hintGuideTime seconds. Each press stops all waits and
 * sets the animator to rest. ShakeAnimEnd counts finished shakes: it replays once, then rests for
 * eight seconds. GameView reads the recorded release time for hint analytics.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hint动画 控制器
/// </summary>
public class HintAnimController : MonoBehaviour
{
    public Animator hintAnimator;

    private Coroutine coroutine;

    private bool hintEnable;

    private int ID_HINT_SHAKE = Animator.StringToHash("ShakeReady");
    private int ID_HINT_STILL = Animator.StringToHash("HintStill");

    /// <summary>
    /// Counts finished shakes since the last stop; StopHintAnim resets it to zero.
    /// </summary>
    private int hintShakeAnimCount;

    private float hintIntervalTime;

    private float hintAnimIntervalTime = 15;

    public float HintIntervalTime
    {
        get
        {
            return hintIntervalTime;
        }

        private set
        {
            hintIntervalTime = value;
        }
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            StopHintAnim();
        }
        else if (Input.GetMouseButtonUp(0))
        {
            HintIntervalTime = Time.realtimeSinceStartup;
            StartHintAnimCoroutine();
        }
    }

    private void OnEnable()
    {
        hintEnable = true;
        StartHintAnimCoroutine();
    }

    private void Awake()
    {
        HUIEventManager.Instance.AddUIEventListener(enUIEventID.UI_Set_GameHitButtonInteractable, OnSetGameHitButtonInteractable);
    }

    private void OnDestroy()
    {
        HUIEventManager.Instance.RemoveUIEventListener(enUIEventID.UI_Set_GameHitButtonInteractable, OnSetGameHitButtonInteractable);
    }

    private IEnumerator HintAnimCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);

        // If hints are disabled when the wait ends, a fresh full wait starts instead of the shake,
        // so the check repeats every hintGuideTime seconds.
        if (!hintEnable)
        {
            StartHintAnimCoroutine();
            yield break;
        }

        PlayHintAnim();
    }

    private void StartHintAnimCoroutine()
    {
        // StartCoroutine cannot run on an inactive object, so nothing is scheduled then; OnEnable
        // starts the wait again.
        if (this.gameObject.activeInHierarchy)
        {
            coroutine = StartCoroutine(HintAnimCoroutine(MonoSingleton<ServerConfig>.GetInstance().ServerData.global.hintGuideTime));
        }
    }

    private void PlayHintAnim()
    {
        hintAnimator.Play(ID_HINT_SHAKE);
    }

    private void StopHintAnim()
    {
        // Stops every coroutine on this component, including the eight-second one from
        // ShakeAnimEnd, which is not kept in coroutine.
        StopAllCoroutines();
        hintAnimator.Play(ID_HINT_STILL);
        hintShakeAnimCount = 0;
    }

    private void OnSetGameHitButtonInteractable(HUIEvent hUIEvent)
    {
        hintEnable = hUIEvent.m_eventParams.bool_param1;
        if (hintEnable)
        {
            StartHintAnimCoroutine();
        }
        else
        {
            StopHintAnim();
        }
    }

    public void ShakeAnimEnd()
    {
        LogUtil.Log("ShakeAnimEnd");
        hintShakeAnimCount++;
        // The first call sets the count to 1 and replays. The second sets it to 2, stops, resets
        // the count to 0 and waits 8 seconds instead of hintGuideTime.
        if (hintShakeAnimCount >= 2)
        {
            StopHintAnim();
            StartCoroutine(HintAnimCoroutine(8));
        }
        else
        {
            PlayHintAnim();
        }
    }
}
