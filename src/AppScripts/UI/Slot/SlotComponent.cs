/*
 * Drives one slot reel. InitUI loads the reward strings into the scroll view, and the reward's
 * index there is what AutoScroll's targetIndex refers to. AutoScroll records the target and
 * callback and starts spinning. BeginOver, called at once or later, runs Over: it waits overTime,
 * stops the spin, scrolls to the target over overTime, waits again, then clears spinning, stops
 * the loop sound and reports the index. A stop takes about twice overTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FancyScrollView;
using UnityEngine;

/// <summary>
/// 老虎机的一个转轮: 显示奖励列表, 转动后停在指定奖励上
/// </summary>
public class SlotComponent : MonoBehaviour
{
    [SerializeField]
    private SlotScrollView scrollView;
    [SerializeField]
    private ScrollPositionController scrollPositionController;
    /// <summary>开始减速到停下的时间</summary>
    [SerializeField]
    private float overTime = 1f;

    /// <summary>转动时循环的滑动音效</summary>
    private AudioSource slideAudio;
    private bool spinning;
    private int targetIndex;
    private Action<int> onStopped;

    public void InitUI(List<TimeRewardItem> rewards)
    {
        scrollView.UpdateData(rewards.Select(r => new SlotScrollData { RewardStr = r.rewardStr }).ToList());
    }

    /// <summary>
    /// 开始转动; autoOver 为 true 时随即开始停下, 否则等 BeginOver; useAudio 时转动中循环播放滑动音效
    /// </summary>
    public void AutoScroll(int targetIndex, Action<int> onStopped, bool autoOver, bool useAudio)
    {
        this.targetIndex = targetIndex;
        this.onStopped = onStopped;
        spinning = true;
        scrollView.BeginSpin(true);
        SetUseAudio(useAudio);
        if (autoOver)
        {
            BeginOver();
        }
    }

    public void BeginOver()
    {
        // BeginOver does nothing unless AutoScroll has started a spin that has not finished.
        if (spinning)
        {
            StartCoroutine(Over());
        }
    }

    public void SetUseAudio(bool useAudio)
    {
        // The loop starts only while spinning and only once. Turning audio off stops and forgets
        // it at any time.
        if (useAudio && spinning && slideAudio == null)
        {
            slideAudio = AudioManager.PlayLoop(eAudioId.audio_Slide);
        }
        else if (!useAudio && slideAudio != null)
        {
            AudioManager.Stop(slideAudio);
            slideAudio = null;
        }
    }

    private IEnumerator Over()
    {
        yield return new WaitForSeconds(overTime);
        scrollView.BeginSpin(false);
        scrollPositionController.ScrollTo(targetIndex, overTime);
        yield return new WaitForSeconds(overTime);
        // The spin state is cleared before the callback, so the callback may start a new spin.
        spinning = false;
        SetUseAudio(false);
        if (onStopped != null)
        {
            onStopped(targetIndex);
        }
    }
}
