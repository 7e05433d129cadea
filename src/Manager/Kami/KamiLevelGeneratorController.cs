/*
 * Editor screen that wires a mode dropdown, a palette dropdown and a row of colour toggles to a
 * KamiLevelGenerator, and turns the finished board into stored level data. Picking a palette
 * recolours the toggles, and the selected toggle sets the generator's current colour. The designer
 * saves the board's colours, which also calls ClearUserStep, and then plays in test mode to record
 * steps. SaveLevel needs both, packs them with the palette index, compresses them and appends them
 * to the level data helper. RestoreColors puts the saved colours back for another attempt.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
namespace Kami
{
    public class KamiLevelGeneratorController : MonoBehaviour
    {
        public ToggleHelper[] toogleHelpers;
        public KamiLevelGenerator levelGenerator;
        public Dropdown dropdownMode;
        public Dropdown dropdownColors;
        public Text textSolveCount;
        public Text toast;
        public KamiLevelDataHelper levelDataHelper;

        /// <summary>
        /// Board colours captured by SaveColors. They stay null until then, which makes
        /// RestoreColors do nothing and SaveLevel refuse to save.
        /// </summary>
        List<Color> itemColors;
        List<Color> toggleColorList = new List<Color>();
        /// <summary>
        /// Index of the selected toggle, kept so that a palette change selects the same slot in the
        /// new palette.
        /// </summary>
        int colorIndex;
        int colorArrayIndex;
        void Start()
        {

            // The toggles must be coloured first, because that sets the generator's current
            // colour, which is used to fill the board.
            InitColorToggle();
            FillKamiWithCurrentColor();
            #region 模式
            dropdownMode.options.Clear();
            dropdownMode.options.Add(new Dropdown.OptionData("编辑模式"));
            dropdownMode.options.Add(new Dropdown.OptionData("测试模式"));

            // The option index is passed straight through as the mode, so option 0 is edit and
            // option 1 is test.
            dropdownMode.onValueChanged.AddListener(OnModeChanged);
            dropdownMode.value = 0;
            dropdownMode.RefreshShownValue();
            levelGenerator.Mode = (int)KamiGenerator_Mode.Edit;
            #endregion

            #region 颜色数组

            dropdownColors.options.Clear();
            var colors = levelGenerator.kamiConfigs.colorArrays;
            for (int i = 0; i < colors.Length; i++)
            {
                // Options are labelled from 1, while the selected value stays zero-based and is
                // used directly as the palette index.
                dropdownColors.options.Add(new Dropdown.OptionData((i + 1).ToString()));
            }
            dropdownColors.onValueChanged.AddListener(OnColorArrayChanged);
            dropdownColors.value = 0;
            dropdownColors.RefreshShownValue();
            #endregion

            ShowSolveCount(0);
            // Keeps the step counter in step with every count the generator reports.
            levelGenerator.usetStepAction += ShowSolveCount;
        }


        void InitColorToggle()
        {
            for (int i = 0; i < toogleHelpers.Length; i++)
            {
                toogleHelpers[i].BindIndex(i);
                toogleHelpers[i].valueAction += OnColorToggleChanged;
            }
            RefreshToggleColor(0);
        }
        /// <summary> 刷新开关颜色 </summary>
        /// <param name="index"></param>
        void RefreshToggleColor(int index)
        {
            // The returned list is indexed by toggle position, so it needs at least one entry per
            // toggle.
            toggleColorList = levelGenerator.kamiConfigs.GetColorListWithHolder(index);
            for (int i = 0; i < toogleHelpers.Length; i++)
            {
                toogleHelpers[i].SetBgColor(toggleColorList[i]);
            }
            // Re-applies the selected slot so that the current colour follows the new palette;
            // with slot 2 selected, the third colour of the new list becomes current.
            OnColorToggleChanged(colorIndex);
        }

        void OnColorToggleChanged(int index)
        {
            colorIndex = index;
            levelGenerator.CurrentColor = toggleColorList[index];
        }

        public void FillKamiWithCurrentColor()
        {
            levelGenerator.FillKamiWithColor(levelGenerator.CurrentColor);
        }

        void OnModeChanged(int index)
        {
            levelGenerator.Mode = index;
        }

        void OnColorArrayChanged(int index)
        {
            colorArrayIndex = index;
            RefreshToggleColor(index);
        }


        /// <summary> 保存颜色 </summary>
        public void SaveColors()
        {
            //保存目前kami上的颜色
            itemColors = levelGenerator.GetItemColors();
            // ClearUserStep runs together with the capture so that any steps recorded earlier are
            // not saved alongside these colours.
            levelGenerator.ClearUserStep();
        }

        public void RestoreColors()
        {
            //恢复保存的颜色
            if (itemColors == null)
            {
                return;
            }
            levelGenerator.SetItemColors(itemColors);
            levelGenerator.ClearUserStep();
        }

        public void SaveLevel()
        {
            //保存kami的状态与步骤
            if (itemColors == null || itemColors.Count == 0)
            {
                ShowToast("请先保存颜色");
                return;
            }
            // A colour capture and at least one step are both required; each missing piece shows
            // its own toast and stops the save.
            List<KamiUserStep> userSteps = levelGenerator.GetUserSteps();
            if (userSteps == null || userSteps.Count == 0)
            {
                ShowToast("请先进行测试");
                return;
            }
            //生成KamiLevel
            KamiLevel kamiLevel = new KamiLevel
            {
                colorArrayIndex = colorArrayIndex,
                userSteps = userSteps,
                itemColors = itemColors
            };
            //压缩KamiLevel
            KamiLevelZip kamiLevelZip = GameUtils.CompressKamiLevel(kamiLevel, levelGenerator);

            //拼接kamiLevel
            levelDataHelper.AppendLevelData(kamiLevelZip);
            ShowToast("保存成功");

        }

        public void PreviewLevel()
        {
            // Loads the preview scene by name; that scene's Back action loads this scene again.
            SceneManager.LoadScene("KamiLevelPreview");
        }


        void ShowToast(string text)
        {
            toast.enabled = true;
            toast.text = text;
            // Each call starts its own timer, which hides the toast 1.5 seconds later.
            StartCoroutine(HideToastCorountine());
        }

        IEnumerator HideToastCorountine()
        {
            yield return new WaitForSeconds(1.5f);
            toast.enabled = false;
        }

        void ShowSolveCount(int count)
        {
            // Rich-text markup colours the count red.
            textSolveCount.text = string.Format("步数:<color=\"#FF0000FF\">{0}</color>", count);
        }
    }
}
