/*
 * Drives the visual state of one dot: the dot sprite, its shadow, a halo (dotWapper) and a ring
 * (dotCircle), each animated with DOTween scale and fade tweens. isActive picks the sorting order
 * of all four sprites through GameUtils, and the shadow shows only when the dot sprite is enabled
 * and the dot is active. The colour is kept in dotColor so later animations can restore faded
 * sprites to it.
 */
using DG.Tweening;
using UnityEngine;

namespace DotLine
{
    public class DotItem : MonoBehaviour
    {
        public GameObject dot;
        public GameObject shadow;
        public GameObject dotCircle;
        public GameObject dotWapper;

        /// <summary>
        /// Alpha applied to the halo whenever its colour is set.
        /// </summary>
        public float dotWapperColorAlpha;

        public int activeSortingOrder;

        private Tween dotWapperWween;
        private Tween dotCircleTween;
        private Tween dotCircleScaleOut;
        private Color dotColor;

        private const float SCALE_ZOOM_IN = 1.4f;
        private const float DURATION = 0.4f;

        [HideInInspector]
        public bool isActive;

        public void SetItemColor(Color color) {
            GetComponent<SpriteRenderer>().color = color;
        }

        public void SetDotEnable(bool enable)
        {
            dot.SetActive(enable);
            // HasLine simply follows whether the dot sprite is enabled.
            HasLine = enable;
            RefreshShadow();
        }

        public void ResetDot() {
			dotWapper.transform.localScale = Vector3.zero;
            dotCircle.transform.localScale = Vector3.zero;
            SetDotEnable (false);
            SetDotActive (false);
        }

        public void SetDotColor(Color color) {
            dotColor = color;
            dot.GetComponent<SpriteRenderer>().color = color;
            dotWapper.GetComponent<SpriteRenderer>().color = new Color (color.r, color.g, color.b, dotWapperColorAlpha);
            dotCircle.GetComponent<SpriteRenderer> ().color = color;
        }

        public void OverrideDotColor(bool isActive, Color color) {
            // An active dot ignores a request to become inactive and also keeps its colour.
            if (this.isActive && !isActive) {// 已经是点亮状态
                return;
            }
            SetDotActive(isActive);
            dotColor = color;
            dot.GetComponent<SpriteRenderer>().color = color;
            dotWapper.GetComponent<SpriteRenderer>().color = new Color (color.r, color.g, color.b, dotWapperColorAlpha);
            dotCircle.GetComponent<SpriteRenderer> ().color = color;
        }

        public void ShowDotCircle() {
            // A ring still tweening is not restarted; a pending scale-out is killed so it stops
            // shrinking the new ring.
            if (dotCircleTween != null && dotCircleTween.IsPlaying()) {
                return;
            }
            if (dotCircleScaleOut != null) {
                dotCircleScaleOut.Kill();
            } 
            float scale = SCALE_ZOOM_IN;
            dotCircle.transform.localScale = new Vector3 (scale, scale, scale);
            dotCircleTween = dotCircle.transform.DOScale (1, DURATION);

            SpriteRenderer spr = dotCircle.GetComponent<SpriteRenderer> ();
            spr.color = dotColor;
        }

        public void HideDotCircle() {
            // Does nothing unless ShowDotCircle started a tween; otherwise the ring shrinks to
            // zero over DURATION, and that tween is kept so the next show can kill it.
            if (dotCircleTween == null) {
                return;
            }
            if (dotCircleTween != null) {
                dotCircleTween.Kill ();
                dotCircleTween = null;
            }
            dotCircleScaleOut = dotCircle.transform.DOScale (0, DURATION);
        }

        private static void ZoomInAnim(GameObject obj) {
            float time = DURATION;
            // Grows the object to 1.4 while fading it out over 0.4 s, then collapses it to zero
            // scale; its alpha stays 0 until a later call sets its colour again.
            obj.transform.DOScale (SCALE_ZOOM_IN, time);
            SpriteRenderer spr = obj.GetComponent<SpriteRenderer> ();
            spr.DOFade (0, time).OnComplete(delegate {
                obj.transform.localScale = Vector3.zero;
            });
        }

        public void ZoomInDotCircle() {
            ZoomInAnim (dotCircle); 
        }

        public void ShowDotWapper() {
            if (dotWapperWween != null&&dotWapperWween.IsPlaying()) {
                dotWapperWween.Kill ();
            }
            // Enables the dot sprite and scales the halo up to 1 over 0.2 s, after killing any
            // halo tween still running.
            dot.SetActive (true);
            dotWapperWween = dotWapper.transform.DOScale (1, 0.2f);
        }

        public void ZoomInDotWapper() {
            ZoomInAnim (dotWapper);
        }

        public void HideDotWapper() {
            // Without a halo tween there is nothing to hide; otherwise the halo snaps to zero
            // scale at once.
            if (dotWapperWween == null) {
                return;
            }
            if (dotWapperWween != null) {
                dotWapperWween.Kill ();
                dotWapperWween = null;
            }
            dotWapper.transform.localScale=Vector3.zero;
        }

        public void HideDotAndWapper() {
            HideDotWapper ();
            SetDotEnable (false);
            SetDotActive (false);
        }
     
        public bool HasLine
        {
            get;
            set;
        }

        public void SetDotActive(bool isActive)
        {
            SetSortingOrder(GameUtils.GetSortingOrder(isActive, activeSortingOrder));
            this.isActive = isActive;
            RefreshShadow();
        }

        private void SetSortingOrder(int sortingOrder)
        {
            dot.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
            dotWapper.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
            dotCircle.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
            // The shadow gets its own order derived from the dot's.
            shadow.GetComponent<SpriteRenderer>().sortingOrder = GameUtils.GetShadowSortingOrder(sortingOrder);
        }

        public void ShowSuccessAnim(float duration) {
            Sequence seq = DOTween.Sequence ();
            // The halo grows from 0 to 2 while fading from dotWapperColorAlpha to 0, both joined
            // so they run together for duration.
            dotWapper.transform.localScale = Vector3.zero;
            Tween tw = dotWapper.transform.DOScale (2, duration);
            seq.Join (tw);
            SpriteRenderer spr = dotWapper.GetComponent<SpriteRenderer> ();
            spr.color= new Color (dotColor.r, dotColor.g, dotColor.b, dotWapperColorAlpha);
            tw = spr.DOFade (0, duration);
            seq.Join (tw);
        }

        public void ZoomDotAnim() {
            dot.transform.localScale = Vector3.one;
            // Pulses the dot to 1.2 and back, 0.15 s each way, 0.3 s in total.
            float time = 0.15f;
            Sequence seq = DOTween.Sequence ();
            Tween tw= dot.transform.DOScale (1.2f,time);
            seq.Append (tw);
            tw = dot.transform.DOScale (1,time);
            seq.Append (tw);
        }

        private void RefreshShadow()
        {
            // activeSelf is the dot sprite's own flag, so the shadow follows SetDotEnable and
            // SetDotActive together.
            bool shadowActive = dot.activeSelf && isActive;
            shadow.SetActive(shadowActive);
        }
    }
}
