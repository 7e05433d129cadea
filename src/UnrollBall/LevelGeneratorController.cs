/*
 * Connects the editor UI to LevelGenerator. Four dropdowns set grid size, empty cell count, path
 * length and distraction count, and button handlers forward each generation step. SaveLevel turns
 * the current grid into an UnrollBallLevel, refuses it when GameUtils.IsSameLevel reports it
 * matches the previous save, and otherwise appends it through the LevelDataHelper on the same
 * GameObject. Toasts report the outcome and hide themselves after a delay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace UnrollBall
{
    public class LevelGeneratorController : MonoBehaviour
    {
        public LevelGenerator levelGenerator;
        public Text toast;

        public Dropdown cellDropdown;
        public Dropdown blankDropdown;
        public Dropdown pathPointDropdown;
        public Dropdown distractionDropdown;

        private LevelDataHelper levelDataHelper;
        /// <summary>
        /// Holds only the most recent saved level, so the duplicate check compares against the last
        /// save, not against earlier ones.
        /// </summary>
        private UnrollBallLevel lastLevelData;

        private void Start ()
        {
            InitDropdown ();
            levelDataHelper = GetComponent<LevelDataHelper> ();
        }

        private void Update ()
        {
            
        }

        private void InitDropdown ()
        {
            // Option index maps to size by adding 4: index 0 is 4x4 and index 4 is 8x8, matching
            // CellSizeChanged.
            var cellSizeArray = new string[]{ "4x4", "5x5", "6x6", "7x7", "8x8" };
            cellDropdown.ClearOptions ();
            cellDropdown.AddOptions (new List<string> (cellSizeArray));
            cellDropdown.onValueChanged.AddListener (CellSizeChanged);

            List<string> options = new List<string> ();
            // Options run 2 to 20, so EmptyCellCountChanged adds 2 to the index.
            for (int i = 2; i < 21; i++) {
                options.Add (i.ToString ());
            }
            blankDropdown.ClearOptions ();
            blankDropdown.AddOptions (options);
            blankDropdown.onValueChanged.AddListener (EmptyCellCountChanged);

            List<string> pathpoints = new List<string> ();
            // Options run 4 to 40, hence the +4 in PathPointCountChanged.
            for (int i = 4; i < 41; i++) {
                pathpoints.Add (i.ToString ());
            }
            pathPointDropdown.ClearOptions ();
            pathPointDropdown.AddOptions (pathpoints);
            pathPointDropdown.onValueChanged.AddListener (PathPointCountChanged);

            List<string> distraction = new List<string> ();
            // Options start at 0, so the index is the count itself.
            for (int i = 0; i < 21; i++) {
                distraction.Add (i.ToString ());
            }
            distractionDropdown.ClearOptions ();
            distractionDropdown.AddOptions (distraction);
            distractionDropdown.onValueChanged.AddListener (DistractionCountChanged);

        }

        private void CellSizeChanged (int value)
        {
            // Changing size clears the board, so a new start point must be generated.
            levelGenerator.SetCellSize (value + 4);
        }

        private void EmptyCellCountChanged (int value)
        {
            levelGenerator.emptyCellCount = value + 2;
        }

        private void PathPointCountChanged (int value)
        {
            levelGenerator.pathPointCount = value + 4;
        }

        private void DistractionCountChanged (int value)
        {
            levelGenerator.distractionCount = value;
        }

        public void GenerateLevel ()
        {
            levelGenerator.GeneratePoint ();
        }

        public void FindPath ()
        {
            levelGenerator.FindPath ();
        }

        public void FillEmptyCell ()
        {
            levelGenerator.FillEmptyCell ();
        }

        public void ShufflePointsOnPath ()
        {
            levelGenerator.ShufflePointsOnPath ();
        }

        public void SaveLevel ()
        {
            UnrollBallLevel level;
            var result = levelGenerator.GenerateLevelData (out level);
            if (result) {
                var equals = GameUtils.IsSameLevel(level,lastLevelData);
                if (equals) {
                    ShowToast ("关卡数据重复");
                    return;
                }
                // lastLevelData is only updated after an append, so a refused duplicate leaves it
                // untouched.
                levelDataHelper.AppendLevelData (level);
                lastLevelData = level;
                ShowToast ("保存成功");
            } else {
                ShowToast ("无效关卡数据");
            }
        }

        public void PreviewLevel ()
        {
            // Loads the preview scene by name; Unity requires that scene to be in the build
            // settings.
            SceneManager.LoadScene ("UnrollBallLevelPreview");
        }

        private void ShowToast (string text, float duration = 1f)
        {
            toast.text = text;
            toast.gameObject.SetActive (true);
            Invoke ("HideToast", duration);
        }

        private void HideToast ()
        {
            toast.gameObject.SetActive (false);
        }
    }
}
