/*
 * Draws the hint arrow. SetPositions rotates the arrow, places it at the start point and stores
 * the length needed to reach the end point. StartAnimAndShow grows it from nothing to its authored
 * size, then stretches it to that length.
 */
using DG.Tweening;
using UnityEngine;

namespace Kami
{
    public class KamiHintArrow : MonoBehaviour
    {

        public SpriteRenderer spriteRenderer;
        
        private Vector2 originalSize;
        private float targetWidth;
        private Sequence sequence;

        private void Start()
        {
            // The authored size is captured here, so StartAnimAndShow relies on Start having run.
            originalSize = spriteRenderer.size;
        }

        public void SetPositions(Vector3 startPosition, Vector3 endPosition, float widthLimit)
        {
            float angle = global::GameUtils.CalculateDegree(startPosition, endPosition);
            transform.localEulerAngles = new Vector3(0, 0, angle);
            transform.position = startPosition;

            targetWidth = Vector2.Distance(startPosition, endPosition) - widthLimit;
        }

        private void StopAnim()
        {
            if (sequence != null && sequence.IsPlaying())
            {
                 sequence.Kill();
            }
        }

        public void StopAnimAndHide()
        {
            StopAnim();
            spriteRenderer.enabled = false;
        }

        /// <summary>
        /// Two chained tweens: 0.1 s from zero to the authored size, then 0.5 s widening from the
        /// authored width to targetWidth with the height fixed; size only reshapes the sprite in
        /// sliced or tiled draw mode.
        /// </summary>
        public void StartAnimAndShow()
        {
            StopAnim();
            spriteRenderer.enabled = true;
            spriteRenderer.size = Vector2.zero;

            sequence = DOTween.Sequence();
            Tween tween = DOTween.To(() => Vector2.zero, (newSize) =>
            {
                spriteRenderer.size = newSize;
            }, originalSize, 0.1f);
            tween.SetEase(Ease.OutCubic);
            sequence.Append(tween);
            Tween tween2 = DOTween.To(() => originalSize.x, (newWidth) =>
            {
                spriteRenderer.size = new Vector2(newWidth, originalSize.y);
            }, targetWidth, 0.5f);
            tween2.SetEase(Ease.OutCubic);
            sequence.Append(tween2);
        }
    }
}
