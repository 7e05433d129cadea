/*
 * Plays a looping tutorial hand on a SpriteRenderer using DOTween sequences: a tap, a
 * press-drag-release along a path, and a drag with no press. When a sequence begins, the hand is
 * shown and jumps to its start point, and timed empty tweens swap the finger sprite. When it ends,
 * the hand is hidden; after a one-second coroutine it is shown again and the same sequence
 * restarts. Sequences use SetAutoKill(false) so Restart can replay them, and StopGuideAnim breaks
 * the loop by killing the latest sequence and coroutine held in the fields.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class GuideHand : MonoBehaviour
{
    public Sprite fingerNormal;
    public Sprite fingerClick;

    /// <summary>
    /// Latest sequence and coroutine; StopGuideAnim and the loop act only on these.
    /// </summary>
    private Sequence currentSequence;
    private Coroutine currentCoroutine;

    public void ShowNormal()
    {
        GetComponent<SpriteRenderer>().sprite = this.fingerNormal;
    }

    public void ShowClick()
    {
        GetComponent<SpriteRenderer>().sprite = this.fingerClick;
    }

    /// <summary>
    /// ShowHand runs before Restart because the completed sequence left the hand hidden.
    /// </summary>
    private IEnumerator LoopAnimCoroutine(float delay = 1.0f)
    {
        yield return new WaitForSeconds(delay);
        ShowHand();

        if (currentSequence != null)
        {
            currentSequence.Restart();
        }
    }

    private void StartLoopCoroutine()
    {
        currentCoroutine = StartCoroutine(LoopAnimCoroutine());
    }

    public Sequence StartTapAnim(Vector3 position, float duration = 1.5f)
    {
        Sequence sequence = DOTween.Sequence();
        sequence.OnStart(() => {
            ShowHand();
            transform.position = position;
            ShowNormal();
        });

        // The tap is split into three equal phases, each 0.5 s with the default 1.5 s: hold the
        // normal sprite then switch to click, hold pressed then switch back to normal, then a 0.5
        // s pause before completion.
        duration /= 3;
        Tween tween = EmptyTweenAnim(duration);
        tween.OnComplete(() =>
        {
            ShowClick();
        });
        sequence.Append(tween);

        tween = EmptyTweenAnim(duration);
        tween.OnComplete(() =>
        {
            ShowNormal();
        });
        sequence.Append(tween);

        tween = EmptyTweenAnim(duration);
        sequence.Append(tween);

        sequence.OnComplete(() => {
            HideHand();
            StartLoopCoroutine();
        });
        sequence.SetAutoKill(false);

        currentSequence = sequence;
        return sequence;
    }

    /// <summary>
    /// Tweens a throwaway int from 0 to 1 with a no-op setter, so it only supplies a timed step
    /// whose callbacks can switch sprites.
    /// </summary>
    public static Tweener EmptyTweenAnim(float duration)
    {
        Tweener tweener = DOTween.To(getter: () =>
        {
            return 0;
        },
        setter: (int value) =>
        {
        }, endValue: 1, duration: duration);
        return tweener;
    }

    public void StartTapAnimCoroutine(Vector3 position, float duration = 1.5f, float delay = 1)
    {
        currentCoroutine = StartCoroutine(TapAnimCoroutine(position, duration, delay));
    }

    private IEnumerator TapAnimCoroutine(Vector3 position, float duration = 1.5f, float delay = 1)
    {
        yield return new WaitForSeconds(delay);
        StartTapAnim(position, duration);
    }

    /// <summary>
    /// Path must hold at least one point, since OnStart reads path[0].
    /// </summary>
    public Sequence StartMoveAnim( Vector3[] path, float moveDuration = 0.5f)
    {
        Sequence sequence = DOTween.Sequence();
        sequence.OnStart(() => {
            ShowHand();
            transform.position = path[0];
            ShowNormal();
        });

        // The press and release phases use this fixed 0.5 s whatever moveDuration is, so the whole
        // sequence lasts 2 s plus moveDuration, which is 2.5 s with the default.
        float animDuration = 0.5f;

        Tween tween = EmptyTweenAnim(animDuration);
        sequence.Append(tween);
        tween.OnComplete(() =>
        {
            ShowClick();
        });

        tween = EmptyTweenAnim(animDuration);
        sequence.Append(tween);

        // The hand follows the points in straight segments at constant speed.
        tween = transform.DOPath(path, moveDuration, PathType.Linear, PathMode.Full3D);
        tween.SetEase(Ease.Linear);
        sequence.Append(tween);

        tween = EmptyTweenAnim(animDuration);
        sequence.Append(tween);
        tween.OnComplete(() =>
        {
            ShowNormal();
        });

        tween = EmptyTweenAnim(animDuration);
        sequence.Append(tween);
        
        sequence.OnComplete(() => {
            HideHand();
            StartLoopCoroutine();
        });
        sequence.SetAutoKill(false);

        currentSequence = sequence;
        return sequence;
    }

    public void StartMoveAnimCoroutine(Vector3[] path, float moveDuration = 0.5f, float delay = 1)
    {
        currentCoroutine = StartCoroutine(MoveAnimCoroutine(path, moveDuration, delay));
    }

    private IEnumerator MoveAnimCoroutine(Vector3[] path, float moveDuration, float delay)
    {
        yield return new WaitForSeconds(delay);
        StartMoveAnim(path, moveDuration);
    }

    public void StartMoveOnlyAnimCoroutine(Vector3[] path, float moveDuration = 0.5f, float delay = 1)
    {
        currentCoroutine = StartCoroutine(MoveOnlyAnimCoroutine(path, moveDuration, delay));
    }

    private IEnumerator MoveOnlyAnimCoroutine(Vector3[] path, float moveDuration, float delay)
    {
        yield return new WaitForSeconds(delay);
        StartOnlyMoveAnim(path, moveDuration);
    }

    /// <summary>
    /// Same shape as StartMoveAnim without the click sprite: a 0.5 s wait, the move, then a 0.5 s
    /// wait, so 1 s plus moveDuration.
    /// </summary>
    public Sequence StartOnlyMoveAnim(Vector3[] path, float moveDuration = 0.5f)
    {
        Sequence sequence = DOTween.Sequence();
        sequence.OnStart(() => {
            ShowHand();
            transform.position = path[0];
            ShowNormal();
        });

        float animDuration = 0.5f;

        Tween tween = EmptyTweenAnim(animDuration);
        sequence.Append(tween);
        tween.OnComplete(() =>
        {
            ShowNormal();
        });

        tween = transform.DOPath(path, moveDuration, PathType.Linear, PathMode.Full3D);
        tween.SetEase(Ease.Linear);
        sequence.Append(tween);

        tween = EmptyTweenAnim(animDuration);
        sequence.Append(tween);
        tween.OnComplete(() =>
        {
            ShowNormal();
        });

        sequence.OnComplete(() => {
            HideHand();
            StartLoopCoroutine();
        });
        sequence.SetAutoKill(false);

        currentSequence = sequence;
        return sequence;
    }

    public void StopGuideAnim()
    {
        if (currentSequence != null)
        {
            // Killing without completing skips OnComplete, so the loop does not restart. The
            // coroutine is stopped too, because it may be a pending delayed start or loop restart.
            currentSequence.Kill(false);
        }

        HideHand();

        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }
    }

    public void HideHand()
    {
        // Hiding by colour keeps the GameObject active, so the loop coroutine keeps running.
        gameObject.GetComponent<SpriteRenderer>().color = Color.clear;
    }

    public void ShowHand()
    {
        gameObject.GetComponent<SpriteRenderer>().color = Color.white;
    }

    public bool IsAnimRunning()
    {
        // False during the one-second gap between loops, since the sequence has completed by then.
        return currentSequence != null && currentSequence.IsPlaying();
    }
}
