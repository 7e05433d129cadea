/*
 * One palette entry in the color menu: it shows a color, shows its cover while checked, and raises
 * colorAction with its color when checked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Kami
{
    public class KamiColorToggle : MonoBehaviour
    {
        public Image bg;
        public Image checkmark;
        public GameObject cover;
        
        
        /// <summary>
        /// Set by SetColor and compared exactly by KamiColorMenu.GetColorPosition.
        /// </summary>
        public Color Color { get; set; }
        
        public Action<Color> colorAction;



        public void SetColor(Color color)
        {
            bg.color = color;
            checkmark.color = color;

            Color = color;
        }

        /// <summary>
        /// Unchecking hides the cover without raising colorAction.
        /// </summary>
        public void OnItemChecked(bool isChecked)
        {
            cover.SetActive(isChecked);
            if (isChecked && colorAction != null)
            {
                colorAction(Color);
            }
        }

        public void SetActive(bool isActive)
        {
            gameObject.SetActive(isActive);
        }

        public void SetChecked()
        {
            GetComponent<Toggle>().isOn = true;

        }

        /// <summary>
        /// Changes only the height and keeps the width.
        /// </summary>
        public void SetToggleHeight(float height)
        {
            RectTransform selfTransform = GetComponent<RectTransform>();
            selfTransform.sizeDelta = new Vector2(selfTransform.sizeDelta.x, height);
        }
    }
}
