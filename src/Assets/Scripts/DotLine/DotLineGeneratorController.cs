/*
 * Authors levels in a tool scene. Dropdowns set the game mode and mouse option on a
 * DotLineLevelGenerator. SaveDotLine snapshots the current lines as the level's starting lines and
 * clears the recorded steps, so only moves made after it become hints. SaveLevel joins that
 * snapshot with the drawn graph, the recorded steps as hints and the mode into a DotLineLevel and
 * appends it through levelDataHelper. Failed checks and success are reported with a toast that
 * hides after 1.5 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace DotLine
{

    public class DotLineGeneratorController : MonoBehaviour
    {

        public DotLineLevelGenerator levelGenerator;
        public Dropdown dropdownDot;
        public Dropdown dropdownMode;
        public Text toast;

        public DotLineLevelDataHelper levelDataHelper;
        /// <summary>
        /// Null until SaveDotLine succeeds and again after ClearLevel; RestoreDotLine and SaveLevel
        /// refuse to run without it.
        /// </summary>
        private int[] linePoints;
        private int[] extraLinePoints;

        // Use this for initialization
        void Start()
        {
            // The selected index goes straight to GameUtils.ParseGameMode, so the order of these
            // options matters.
            dropdownDot.options.Add(new Dropdown.OptionData("经典"));
            dropdownDot.options.Add(new Dropdown.OptionData("镜像"));
            dropdownDot.options.Add(new Dropdown.OptionData("拼图"));
            dropdownDot.onValueChanged.AddListener(OnDotValueChanged);
            dropdownDot.value = 0;
            dropdownDot.RefreshShownValue();

            dropdownMode.options.Add(new Dropdown.OptionData("添加线"));
            dropdownMode.onValueChanged.AddListener(OnModeChanged);
            dropdownMode.value = 0;
            dropdownMode.RefreshShownValue();
        }

        private void OnDotValueChanged(int value)
        {
            levelGenerator.SetGameMode(GameUtils.ParseGameMode(value));
            levelGenerator.ClearDotLine();
        }


        private void OnModeChanged(int value)
        {
            // The dropdown index is cast directly to MouseROption, so option order must follow the
            // enum's values.
            levelGenerator.optionMode = (MouseROption)System.Enum.ToObject(typeof(MouseROption), value);
        }

        public void ClearLevel()
        {
            linePoints = null;
            extraLinePoints = null;
            levelGenerator.ClearDotLine();
            levelGenerator.RandomLineColor();
        }

        public void Undo()
        {
            levelGenerator.Undo();
        }

        public void SaveDotLine()
        {
            if (levelGenerator.IsDotLineWrong())
            {
                ShowToast("不能有交叉或者重叠的线", true);
                return;
            }
            int[] lines = levelGenerator.GetGameDotLines();
            if (lines == null || lines.Length == 0)
            {
                ShowToast("没有点线数据", true);
                return;
            }
            // The step record is cleared after the lines are checked, so moves made from here on
            // are what GetUserStepAsHint returns.
            levelGenerator.ClearDotLineStep();
            extraLinePoints = levelGenerator.GetExtraGameDotLines();
            linePoints = lines;
        }

        public void RestoreDotLine()
        {
            if (linePoints == null || linePoints.Length == 0)
            {
                ShowToast("没有点线数据", true);
                return;
            }
            levelGenerator.SetGameDotLines(linePoints, extraLinePoints);
        }

        public void SaveLevel()
        {
            if (levelGenerator.IsDotLineWrong())
            {
                ShowToast("不能有交叉或者重叠的线", true);
                return;
            }
            if (linePoints == null || linePoints.Length == 0)
            {
                ShowToast("没有点线数据", true);
                return;
            }
            int[] graphPoints = levelGenerator.GetGraphPoints();
            if (graphPoints == null || graphPoints.Length == 0)
            {
                ShowToast("没有图形数据", true);
                return;
            }
            // The recorded moves become the level's hints; a level with none is refused.
            DotLineHint[] steps = levelGenerator.GetUserStepAsHint();
            if (steps == null || steps.Length == 0)
            {
                ShowToast("没有提示数据", true);
                return;
            }
            DotLineLevel levelData = new DotLineLevel()
            {
                graphs = graphPoints,
                lines = linePoints,
                extras = extraLinePoints,
                hints = steps,
                m = (int)levelGenerator.GetGameMode(),
            };
            levelDataHelper.AppendLevelData(levelData);
            ShowToast("保存成功", true);
        }

        public void PreviewLevel()
        {
            SceneManager.LoadScene("DotLineLevelPreview");
        }





        /// <summary>
        /// With autoHide, the toast is disabled 1.5 s after this call through HideToastCoroutine.
        /// </summary>
        public void ShowToast(string text, bool autoHide = true)
        {
            toast.enabled = true;
            toast.text = text;
            if (autoHide)
            {
                StartCoroutine(HideToastCoroutine(1.5f));
            }
        }

        void HideToast()
        {
            toast.enabled = false;
        }

        IEnumerator HideToastCoroutine(float delay = 1.5f)
        {
            yield return new WaitForSeconds(delay);
            HideToast();
        }
    }
}
