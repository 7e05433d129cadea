/*
 * DOTween helpers that animate an integer shown in a Text or a Slider value. Each sets the start
 * value at once and returns the tween.
 */
using System;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// 界面数值的缓动
/// </summary>
public static class TweenExtension
{
    /// <summary>
    /// 文本中的整数从 from 滚动到 to
    /// </summary>
    public static Tween DoIntValueTween(this Text text, int from, int to, float duration = 0.5f)
    {
        // The getter reads this captured local rather than parsing the text, and each step writes
        // the int into both the local and the text.
        int value = from;
        text.text = from.ToString();
        return DOTween.To(() => value, v =>
        {
            value = v;
            text.text = v.ToString();
        }, to, duration);
    }

    /// <summary>
    /// 进度条从 from 缓动到 to, 完成后回调
    /// </summary>
    public static Tween DoSliderValueTween(this Slider slider, float from, float to, float duration, Action onComplete)
    {
        // Setting from first makes the tween start there instead of at the slider's current value.
        slider.value = from;
        return DOTween.To(() => slider.value, v => slider.value = v, to, duration).OnComplete(() =>
        {
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }
}
