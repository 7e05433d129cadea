/*
 * Extends the base hint arrow with a pulsing text for double-click steps and a guide circle that
 * grows and fades on a loop. The text tween is assigned to the inherited sequence field. The
 * circle uses its own ciecleSequence, which HideGuideCircle kills, and HideAll calls
 * HideGuideCircle.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DotLine
{
    public class DotLineHintArrow : BaseHintArrow
    {

        public Text text;
        public Image guideCircle;
        public Image guideDot;

        private Color GuideColor { get; set; }
        private Sequence ciecleSequence;

        private void SetTextEnable(bool enable)
        {
            text.enabled = enable;
        }

        public void ShowDoubleClickAnim()
        {
            StopAnimAndCoroutine();
            SetArrowEnable(false);
            SetTextEnable(true);
            LoopTextScale();
        }

        /// <summary>
        /// The text shrinks from 1.3 to 0.7 and grows back, 0.6 s each way; -1 loops forever, so
        /// each cycle lasts 1.2 s.
        /// </summary>
        private void LoopTextScale()
        {
            SetTextEnable(true);
            float bigScale = 1.3f;
            float smallScale = 0.7f;
            float duration = 0.6f;
            text.transform.localScale = Vector3.one * bigScale;
            sequence = DOTween.Sequence();
            sequence.Append(text.transform.DOScale(smallScale, duration)
                .SetEase(Ease.OutQuad));
            sequence.Append(text.transform.DOScale(bigScale, duration)
                .SetEase(Ease.OutQuad));
            sequence.SetLoops(-1);
        }

        protected override void HideAll()
        {
            base.HideAll();
            SetTextEnable(false);
            HideGuideCircle();
        }



        public void ShowGuideCircle(Vector2 position, Color color)
        {
            guideCircle.transform.position = position;
            guideDot.transform.position = position;
            guideCircle.color = color;
            guideDot.color = color;
            GuideColor = color;
            ShowGuideCircleAnim();
        }

        /// <summary>
        /// A running circle tween is killed first so two loops never drive the same transform.
        /// </summary>
        public void ShowGuideCircleAnim()
        {
            if(ciecleSequence != null && ciecleSequence.IsPlaying())
            {
                ciecleSequence.Kill();
            }
            guideCircle.enabled = true;
            guideDot.enabled = true;
            float maxScale = 1.2f;
            float time = 1f;
            // Scale and color are reset before the tween, since a killed or finished pass leaves
            // the circle enlarged and faded to alpha 0.
            guideCircle.transform.localScale = Vector3.one * 0.5f;
            ciecleSequence = DOTween.Sequence();
            //x和y一起缩放
            ciecleSequence.Join(guideCircle.transform
                .DOScale(maxScale, time)
                .SetEase(Ease.OutQuad));
            //圆和透明度一起消失
            guideCircle.color = GuideColor;
            ciecleSequence.Join(guideCircle.DOFade(0, time)
                .SetEase(Ease.OutQuad));
            
            //间隔半秒，再重复执行一次
            ciecleSequence.Append(DOTween.To(()=>0,(v)=>{ }, 1, 0.5f));
            // -1 repeats forever; each pass is 1 s of growing and fading plus a 0.5 s tween that
            // changes nothing, acting as a pause.
            ciecleSequence.SetLoops(-1);
        }

        public void HideGuideCircle()
        {
            guideCircle.enabled = false;
            guideDot.enabled = false;
            if (ciecleSequence != null && ciecleSequence.IsPlaying())
            {
                ciecleSequence.Kill();
            }
        }
    }

}
