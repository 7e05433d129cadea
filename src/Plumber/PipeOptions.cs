/*
 * Keeps the pipe palette in step with a toggle group. The first digit in the active toggle's name
 * is read, cast to EColor and stored in static fields that other code can read. Every listed
 * PipeColor is then recolored, and items are shown or hidden by that number. This runs on Start
 * and again on each toggle change.
 */
namespace Plumber
{
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using UnityEngine;
    using UnityEngine.UI;


    public class PipeOptions : MonoBehaviour
    {
        public ToggleGroup toggleGroup;
        public List<PipeColor> listPipeColor;
        public static Color SelectedColor;
        public static EColor SelectedEColor;

        private void Start()
        {
            SetOptionPipeColor();
        }

        void SetOptionPipeColor()
        {
            var toggle = GetActiveToggle();
            // Only the first digit is taken, so a toggle named with the digits 1 and 2 yields 1.
            Regex regex = new Regex(@"\d");
            var numberS = regex.Match(toggle.name).Value;
            var number = System.Convert.ToInt32(numberS);
            var eColor = (EColor)number;
            SelectedEColor = eColor;
            SelectedColor = PipeColor.GetColor(eColor);
            foreach (var item in listPipeColor)
            {
                // For numbers above 2, only items whose ViewPipeNode type is Last stay visible; 0
                // to 2 show every item.
                if (number > 2)
                {
                    item.gameObject.SetActive(item.GetComponent<ViewPipeNode>().ePipeType == EPipeType.Last);
                }
                else
                {
                    item.gameObject.SetActive(true);
                }
                item.SetColor(eColor);
            }
        }

        /// <summary>
        /// Returns the first active toggle that is on, or null when none is.
        /// </summary>
        public Toggle GetActiveToggle()
        {
            var toggles = toggleGroup.ActiveToggles();
            foreach (var toggle in toggles)
            {
                if (toggle.isOn)
                {
                    return toggle;
                }
            }
            return null;
        }


        public void OnToggleValueChanged(bool value)
        {
            SetOptionPipeColor();
        }

    }
}
