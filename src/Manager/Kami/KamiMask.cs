/*
 * Win-effect mask. A background image is stretched over the screen area of the game rectangle, and
 * a coloured circle grows from zero until it covers that area, then hides itself and runs a
 * callback. SetGameRect must run first, because it sets the radius that the zoom scale is derived
 * from.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Kami
{
    public class KamiMask : MonoBehaviour
    {
        public Image bg;
        public Image circle;

       
        public Color CurrentColor { get; set; }
        private Tween tween;

        /// <summary> 是否正在执行动画 </summary>
        public bool IsAnimRunning { get { return tween != null && tween.IsPlaying(); } }

        Vector2 bgSize;
        float bgRadius;
        void SetBgSize(Vector2 size)
        {
            // The size is scaled by 100 and the radius is the diagonal, so a 3 by 4 rectangle
            // gives 300 by 400 and a radius of 500.
            bgSize = size * 100;
            float  width = bgSize.x ;
            float  height = bgSize.y ;
            bgRadius = Mathf.Sqrt(width * width + height * height);
        }

        void SetBgPosition(Vector2 position)
        {
            bg.rectTransform.position = new Vector3(position.x, position.y, 0);
        }

        public void SetGameRect(Rect rect)
        {
            SetBgSize(new Vector2(rect.width , rect.height));
            Vector2 min = new Vector2(rect.x, rect.y);//最小坐标
            Vector2 max = new Vector2(rect.x + rect.width, rect.y + rect.height);//最大坐标

            Vector2 minScreenPos = Camera.main.WorldToScreenPoint(min);
            Vector2 maxScreenPos = Camera.main.WorldToScreenPoint(max);

            float rateMinX = minScreenPos.x/Screen.width;
            float rateMinY = minScreenPos.y / Screen.height;

            float rateMaxX = maxScreenPos.x / Screen.width;
            float rateMaxY = maxScreenPos.y / Screen.height;

            // Corner screen positions divided by the screen size become the anchors; a corner at
            // (100, 200) on a 1000 by 800 screen gives (0.1, 0.25). The zero offsets make the
            // image fill exactly those anchors.
            bg.rectTransform.anchorMin = new Vector2(rateMinX, rateMinY);
            bg.rectTransform.anchorMax = new Vector2 (rateMaxX , rateMaxY );

            bg.rectTransform.offsetMin = Vector2.zero;
            bg.rectTransform.offsetMax = Vector2.zero;
        }

        public void SetCirclePosition(Vector2 position)
        {
            circle.rectTransform.position = position;
        }

        public void SetCircleColor(Color color)
        {
            circle.color = color;
            CurrentColor = color;
        }

        float CalculateCircleScale()
        {
            // Scale at which the circle's width equals twice the radius; a width of 100 with a
            // radius of 500 gives a scale of 10.
            return bgRadius / circle.rectTransform.sizeDelta.x * 2;
        }

        public void StartZoomInCircle(AnimationCurve animationCurve, System.Action completeAction)
        {
            StopAnim();
            circle.rectTransform.localScale = Vector3.zero;
            circle.enabled = true;
            float scaleMax = CalculateCircleScale();
            tween = circle.rectTransform.DOScale(scaleMax, 1).SetEase(animationCurve);
            tween.OnComplete(() =>
            {
                circle.enabled = false;
                //过关动画结束
                if (completeAction != null)
                {
                    completeAction();
                }
            });
        }

        public void StopAnim()
        {
            if (tween != null && tween.IsPlaying())
            {
                // Killing with completion jumps to the end, so the pending OnComplete still hides
                // the circle and runs its callback.
                tween.Kill(true);
            }
        }
    }
}
