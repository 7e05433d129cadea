/*
 * Places and drives the color picker beside the game board. SetGameRect converts the board's world
 * rectangle to screen points, LimitMenuArea anchors the toggle panel to them, and the panel height
 * is then split evenly among the toggles. SetColors fills the toggles from a palette, and each
 * toggle's check is relayed through colorChanged. ShowLevelGuide reuses the rectangle and
 * ToggleCenterY saved by SetGameRect, so SetGameRect has to run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Kami
{
    public class KamiColorMenu : MonoBehaviour
    {
        public RectTransform toggleRectTransform;
        public Text textSolveCount;
        public KamiColorToggle[] toggles;
        public VerticalLayoutGroup layoutGroup;
        public RectTransform canvasTransform;
        public Action<Color> colorChanged;

        private void Start()
        {
            for (int i = 0; i < toggles.Length; i++)
            {
                toggles[i].colorAction += OnColorChanged;
            }
        }

        public void SetSolveCount(int count)
        {
            textSolveCount.text = count.ToString();
        }

        /// <summary>
        /// colors needs at least one entry, since colors[0] is read; with 3 colors and 5 toggles
        /// the first 3 are shown and 2 are hidden.
        /// </summary>
        public void SetColors(List<Color> colors)
        {
            toggles[0].SetChecked();
            for (int i = 0; i < toggles.Length; ++i)
            {
                if (i < colors.Count)
                {
                    toggles[i].SetColor(colors[i]);
                    toggles[i].SetActive(true);
                }
                else
                {
                    toggles[i].SetActive(false);
                }
            }
            // Reports colors[0] directly, so listeners always get the new first color whatever
            // event checking toggle 0 raised.
            OnColorChanged(colors[0]);
        }

        private void OnColorChanged(Color color)
        {
            if (colorChanged != null)
            {
                colorChanged(color);
            }
        }

        public RectTransform titleRectTransform;
        public float itemMaxWidth;

        /// <summary>
        /// Vertical anchor fractions set by LimitMenuArea and reused by SetGameRect to size the
        /// toggles.
        /// </summary>
        private float anchorMinY;
        private float anchorMaxY;

        public Image imageCenter;
        public Image imageBottom;
        public Image imageTop;
        public float guideHeightOffset;

        private Vector2 rectLeftTop;
        private Vector2 rectRightBottom;

        public void SetGameRect(Rect rect)
        {
            rectLeftTop = new Vector2(rect.x, rect.y + rect.height);
            rectRightBottom = new Vector2(rect.x + rect.width, rect.y);

            Vector2 screenLeftTop = Camera.main.WorldToScreenPoint(rectLeftTop);
            Vector2 screenRightBottom = Camera.main.WorldToScreenPoint(rectRightBottom);
            LimitMenuArea(screenLeftTop.x, screenLeftTop.y, screenRightBottom.x, screenRightBottom.y);

            float titleHeight = titleRectTransform.sizeDelta.y;
            float spacing = layoutGroup.spacing;
            // Example: canvas height 1920 with anchors 0.2 and 0.8 gives 384 and 1536; with title
            // 100, spacing 10 and 5 toggles, 1536 - 384 - 100 - 50 = 1002, so each toggle gets
            // 200.4.
            float maximumHeight = canvasTransform.sizeDelta.y * anchorMaxY;
            float minimumHeight;
            minimumHeight = canvasTransform.sizeDelta.y * anchorMinY;

            float eachItemMaxHeight = maximumHeight - minimumHeight - titleHeight - spacing * toggles.Length;
            float finalItemHeight = eachItemMaxHeight / toggles.Length;
            for (int i = 0; i < toggles.Length; i++)
            {
                toggles[i].SetToggleHeight(finalItemHeight);
            }

            // Midpoint between the top below the title and the bottom: (1426 + 384) / 2 = 905 with
            // the numbers above.
            maximumHeight = maximumHeight - titleHeight - spacing;
            ToggleCenterY = Mathf.Lerp(maximumHeight, minimumHeight, 0.5f);
        }

        private void LimitMenuArea(float left, float top, float right, float bottom)
        {
            float leftMargin = right / Screen.width;
            float rightMargin = 1.0f - leftMargin;
            // If the room right of the board exceeds itemMaxWidth / 1080, half the surplus becomes
            // margin on each side: a right edge at 0.6 of the width and itemMaxWidth 216 give
            // barMargin 0.1, so the panel spans 0.7 to 0.9.
            float barMinMargin = itemMaxWidth / 1080;
            float barMargin = 0;
            if (rightMargin > barMinMargin)
            {
                barMargin = (rightMargin - barMinMargin) / 2;
            }
            leftMargin += barMargin;
            float rightPercent = 1 - barMargin;

            // Clamped by the current anchors, so the panel only shrinks vertically and repeated
            // calls narrow it further.
            anchorMinY = bottom / Screen.height;
            anchorMinY = Mathf.Max(toggleRectTransform.anchorMin.y, anchorMinY);
            anchorMaxY = top / Screen.height;
            anchorMaxY = Mathf.Min(toggleRectTransform.anchorMax.y, anchorMaxY);

            toggleRectTransform.anchorMin = new Vector2(leftMargin, anchorMinY);
            toggleRectTransform.anchorMax = new Vector2(rightPercent, anchorMaxY);
            toggleRectTransform.offsetMin = Vector2.zero;
            toggleRectTransform.offsetMax = Vector2.zero;
        }

        /// <summary>
        /// Returns the first visible toggle whose stored color is exactly equal, or the zero vector
        /// if none matches.
        /// </summary>
        public Vector2 GetColorPosition(Color color)
        {
            for (int i = 0; i < toggles.Length; i++)
            {
                if (toggles[i].gameObject.activeSelf && toggles[i].Color == color)
                {
                    return toggles[i].gameObject.transform.position;
                }
            }
            return Vector2.zero;
        }

        /// <summary>
        /// Takes world coordinates. The top image goes guideHeightOffset below the board top at its
        /// horizontal middle, and the bottom image goes guideHeightOffset above the bottom, keeping
        /// its x. The center image is anchored at the panel's left anchor and at ToggleCenterY as a
        /// fraction of canvas height.
        /// </summary>
        private void LimitGuideArea(float left, float top,float right,float bottom)
        {
            float x = Mathf.Lerp(left, right, 0.5f);
            float topY = top - guideHeightOffset;
            imageTop.transform.position = new Vector3(x, topY, 0);

            float bottomY = bottom + guideHeightOffset;
            imageBottom.transform.position = new Vector3(imageBottom.transform.position.x, bottomY);

            float centerX = toggleRectTransform.anchorMin.x;
            float centerY = ToggleCenterY / canvasTransform.sizeDelta.y;
            SetImageAnchor(imageCenter, new Vector2(centerX, centerY));
        }

        private float GetImageHeight(Image image)
        {
            return image.rectTransform.sizeDelta.y;
        }

        private static void SetImageAnchor(Image image, Vector2 anchor)
        {
            image.rectTransform.anchorMin = anchor;
            image.rectTransform.anchorMax = anchor;
            image.rectTransform.offsetMin = Vector2.zero;
            image.rectTransform.offsetMax = Vector2.zero;
        }

        private float ToggleCenterY { get; set; }

        /// <summary>
        /// The center and bottom images show first; five seconds later the coroutine swaps them for
        /// the top image, unless HideLevelGuide ran in the meantime.
        /// </summary>
        public void ShowLevelGuide()
        {
            IsLevelGuide = true;
            LimitGuideArea(rectLeftTop.x, rectLeftTop.y, rectRightBottom.x, rectRightBottom.y);
            imageCenter.gameObject.SetActive(true);
            imageBottom.gameObject.SetActive(true);
            imageTop.gameObject.SetActive(false);
            guideCoroutine = StartCoroutine(GuideConrotinue(5));
        }

        public void HideLevelGuide()
        {
            IsLevelGuide = false;
            if (guideCoroutine != null)
            {
                StopCoroutine(guideCoroutine);
            }
            imageCenter.gameObject.SetActive(false);
            imageBottom.gameObject.SetActive(false);
            imageTop.gameObject.SetActive(false);
        }

        private bool IsLevelGuide { get; set; }

        private Coroutine guideCoroutine;

        private IEnumerator GuideConrotinue(float delay)
        {
            yield return new WaitForSeconds(delay);
            if (IsLevelGuide)
            {
                imageCenter.gameObject.SetActive(false);
                imageBottom.gameObject.SetActive(false);
                imageTop.gameObject.SetActive(true);
            }

        }
    }
}
