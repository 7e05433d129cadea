/*
 * Animates a UI arrow between two world points in an endless loop. The body image grows from the
 * start point while the head fills in, then after a one-second pause the body shrinks toward the
 * head while the head empties, and after another pause the cycle repeats. SetPositions must run
 * before StartAnimAndShow, because the tweens read the sizes and positions it stores. Start scales
 * the whole panel to the screen so that pixel distances can be converted into the panel's units.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Hawk;
using System.Collections;

public class BaseHintArrow : MonoBehaviour
{
    public Image head;
    public Image body;
    public RectTransform panelTransform;
    protected Sequence sequence;

    private float ANIM_EMPTY_WAIT = 1.0f;
    private float ANIM_BODY_DURATION = 0.6f;
    private float ANIM_HEAD_DURATION = 0.15f;
    private float ANIM_OUT_DELAY_DURATION = 0.02f;
    private float ANIM_IN_DELAY_DURATION = 0.04f;

    private float scale = 1L;
    private Vector2 bodySize;
    private Vector2 bodySizeZero;
    private Vector2 bodyStartPosition;
    private Vector2 bodyEndPosition;

    private void Start()
    {
        CalculateSize();
    }

    private void CalculateSize()
    {
        // Averages the width and height ratios against 1080x1920; a 1080x2340 screen gives 1 and
        // 1.21875, so the scale is about 1.109.
        float x = Screen.width / 1080f;
        float y = Screen.height / 1920f;
        scale = Mathf.Lerp(x, y, 0.5f);
        panelTransform.localScale = Vector3.one * scale;
    }

    /// <summary>
    /// Returns the point lying extra units back from endPosition along the given angle in degrees.
    /// </summary>
    private Vector2 CalculateBodyPosition(Vector2 endPosition, float degree, float extra)
    {
        float degree_radian = Mathf.PI / 180 * degree;
        float x = extra * Mathf.Cos(degree_radian);
        float y = extra * Mathf.Sin(degree_radian);
        return new Vector2(endPosition.x - x, endPosition.y - y);
    }

    public void SetPositions(Vector3 startPosition, Vector3 endPosition)
    {
        float degree = GameUtils.CalculateDegree(startPosition, endPosition);
        
        head.transform.position = endPosition;
        head.transform.localEulerAngles = new Vector3(0, 0, degree);

        // The screen distance is divided by scale so the body, sized inside the scaled panel,
        // spans the two points on screen; 540 px at scale 1.5 gives a width of 360.
        Vector2 s = UnityEngine.Camera.main.WorldToScreenPoint(startPosition);
        Vector2 e = UnityEngine.Camera.main.WorldToScreenPoint(endPosition);
        float distance = Vector2.Distance(s, e);
        distance /= scale;
        bodySize = new Vector2(distance, body.rectTransform.sizeDelta.y);
        body.rectTransform.sizeDelta = bodySize;

        body.rectTransform.pivot = new Vector2(1, 0.5f);
        bodySizeZero = new Vector2(0, body.rectTransform.sizeDelta.y);

        bodyStartPosition = startPosition;
        bodyEndPosition = endPosition;
    }

    private void AnimIn()
    {
        body.rectTransform.sizeDelta = bodySizeZero;
        // A left pivot at the start point makes the growing width extend toward the end point.
        body.rectTransform.pivot = new Vector2(0.0f, 0.5f);
        body.rectTransform.position = bodyStartPosition;

        this.sequence = DOTween.Sequence();

        Tweener tweener = body.rectTransform.DOSizeDelta(bodySize, ANIM_BODY_DURATION).SetEase(Ease.InQuart);
        sequence.Join(tweener);

        head.fillOrigin = (int)Image.OriginVertical.Bottom;
        head.fillAmount = 0;
        // Joined tweens run together; the delay starts the head 0.04 s before the body finishes,
        // at 0.56 s.
        tweener = head.DOFillAmount(1, ANIM_HEAD_DURATION).SetEase(Ease.OutQuart).SetDelay(ANIM_BODY_DURATION - ANIM_IN_DELAY_DURATION);
        sequence.Join(tweener);

        sequence.OnComplete(() =>
        {
            StartCoroutine(AnimOutCoroutine(ANIM_EMPTY_WAIT));
        });
    }

    private IEnumerator AnimOutCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        AnimOut();
    }

    private void AnimOut()
    {
        body.rectTransform.sizeDelta = bodySize;
        // A right pivot at the end point makes the shrinking width retract toward the head.
        body.rectTransform.pivot = new Vector2(1.0f, 0.5f);
        body.rectTransform.position = bodyEndPosition;

        this.sequence = DOTween.Sequence();

        Tweener tweener = body.rectTransform.DOSizeDelta(bodySizeZero, ANIM_BODY_DURATION).SetEase(Ease.InQuart);
        sequence.Join(tweener);

        head.fillOrigin = (int)Image.OriginVertical.Top;
        head.fillAmount = 1;
        tweener = head.DOFillAmount(0, ANIM_HEAD_DURATION).SetEase(Ease.OutQuart).SetDelay(ANIM_BODY_DURATION - ANIM_OUT_DELAY_DURATION);
        sequence.Join(tweener);

        sequence.OnComplete(() =>
        {
            StartCoroutine(AnimInCoroutine(ANIM_EMPTY_WAIT));
        });
    }

    private IEnumerator AnimInCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        AnimIn();
    }

    public void StopAnimAndHide()
    {
        StopAnimAndCoroutine();
        HideAll();
    }

    protected void StopAnimAndCoroutine()
    {
        // Kill(false) skips OnComplete and StopAllCoroutines drops any pending pause, so neither
        // can restart the loop.
        if (this.sequence != null && this.sequence.IsPlaying())
        {
            this.sequence.Kill(false);
        }

        StopAllCoroutines();
    }

    public void StartAnimAndShow()
    {
        // Stopping first keeps repeated calls from running two loops at once.
        StopAnimAndHide();
        SetArrowEnable(true);
        AnimIn();
    }

    protected void SetArrowEnable(bool enable)
    {
        body.enabled = enable;
        head.enabled = enable;
    }

    protected virtual void HideAll()
    {
        SetArrowEnable(false);
    }
}
