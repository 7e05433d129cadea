/*
 * Lets a designer page through the levels stored by a NumberLinkLevelHelper on the same object,
 * play each one in NumberLinkGame, delete it, or swap its position with another level.
 * currentLevel is the shared cursor: every change to it goes through UpdateLevel. UpdateLevel
 * loads that level (or null when the list is empty) and refreshes the level label and the
 * quick-jump dropdown. Reordering swaps two entries in the helper's list and saves the file.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace NumberLink
{
    public class NumberLinkPreviewController : MonoBehaviour
    {

        public NumberLinkGame linkGame;
        public Text textLevel;
        public Text textToast;
        public Dropdown quickDropdown;
        public Dropdown orderDropdown;
        public GameObject settingPanel;
        private NumberLinkLevelHelper levelDataHelper;
        private int currentLevel = 0;
        private List<Dropdown.OptionData> levelList = new List<Dropdown.OptionData>();


        // Use this for initialization
        void Start()
        {
            levelDataHelper = GetComponent<NumberLinkLevelHelper>();
            // Deferred so that the helper's Start has loaded the level file before the count is
            // read.
            Invoke("InitLevel", 0.1f);
            InitDropdown();
        }

        void Update()
        {
        }

        void InitDropdown()
        {
            quickDropdown.onValueChanged.AddListener(QuickChangeLevel);
        }

        void QuickChangeLevel(int value)
        {
            currentLevel = value;
            UpdateLevel();
        }

        void InitLevel()
        {
            int count = levelDataHelper.GetLevelCount();
            // Opens the last stored level. With no levels, currentLevel becomes -1 and UpdateLevel
            // takes its empty branch.
            currentLevel = count - 1;
            UpdateLevel();
        }

        void UpdateLevelText()
        {
            int levelCount = levelDataHelper.GetLevelCount();
            if (levelCount > 0)
            {
                textLevel.text = string.Format("Level:{0}/{1}", currentLevel + 1, levelDataHelper.GetLevelCount());
                // The option list is rebuilt only when the level count has changed, such as after
                // a delete; the options read 1 to N for indices 0 to N-1.
                if (levelCount != levelList.Count)
                {
                    levelList.Clear();
                    for (int i = 0; i < levelCount; i++)
                    {
                        levelList.Add(new Dropdown.OptionData((i + 1).ToString()));
                    }
                    quickDropdown.options = levelList;
                }
                // Setting value fires onValueChanged when the value changes, which re-enters
                // QuickChangeLevel with the same index; the second pass finds the value unchanged
                // and stops.
                quickDropdown.value = currentLevel;
                quickDropdown.RefreshShownValue();


            }
            else
            {
                textLevel.text = string.Format("Level:{0}/{1}", 0, 0);
                quickDropdown.ClearOptions();
                orderDropdown.ClearOptions();
            }
        }

        void UpdateLevel()
        {
            // Hides any success toast left from the previous level.
            textToast.enabled = false;
            int count = levelDataHelper.GetLevelCount();
            if (count > 0)
            {
                NumberLinkLevel level = levelDataHelper.GetLevelData(currentLevel);
                linkGame.SetLevelData(level);
            }
            else
            {
                linkGame.SetLevelData(null);
            }
            UpdateLevelText();
        }

        public void PreviewLevel()
        {
            if (currentLevel == 0)
            {
                return;
            }
            currentLevel--;
            UpdateLevel();

        }

        public void NextLevel()
        {
            if (currentLevel + 1 >= levelDataHelper.GetLevelCount())
            {
                return;
            }
            currentLevel++;
            UpdateLevel();
        }

        public void DeleteCurrentLevel()
        {
            int count = levelDataHelper.GetLevelCount();
            if (count > 0)
            {
                int newLevelIndex = currentLevel;
                int maxIndex = count - 1;
                // Picks the index to show after deletion. Deleting a middle level keeps the
                // cursor, so the next level slides into view, while deleting the last one moves
                // back one. With 5 levels and the cursor at 4, the cursor becomes 3; with a single
                // level it becomes -1 and the empty state is shown.
                if (newLevelIndex >= maxIndex)
                {
                    newLevelIndex = maxIndex - 1;
                }
                levelDataHelper.DeleteLevel(currentLevel);
                currentLevel = newLevelIndex;
                UpdateLevel();
            }

        }

        public void ResetLevel()
        {
            UpdateLevel();
        }

        public void ShowLevelHint()
        {
            linkGame.ShowHint();
        }

        public void LevelOrderSetting()
        {
            settingPanel.SetActive(true);
            // Uses the same option list object as the quick dropdown.
            orderDropdown.options = levelList;
            orderDropdown.value = currentLevel;
            orderDropdown.RefreshShownValue();
        }

        public void Back()
        {
            SceneManager.LoadScene("NumberLinkLevelGenerator");
        }

        public void OnGameSuccess()
        {
            textToast.text = "Success";
            textToast.enabled = true;
        }

        public void CloseSetting()
        {
            settingPanel.SetActive(false);
        }

        public void ChangeLevelOrder()
        {
            CloseSetting();
            LevelOrderChanged(orderDropdown.value);
        }

        private void LevelOrderChanged(int value)
        {
            // Swaps rather than moves. With the cursor at 2 and value 5, the levels at 2 and 5
            // trade places and the cursor follows to 5, so the same level stays on screen. The
            // local list is the helper's live list, so SaveLevelData writes the swap.
            if (currentLevel == value)
                return;
            List<NumberLinkLevel> levelList = levelDataHelper.GetLevelList();
            NumberLinkLevel temp = levelList[currentLevel];
            levelList[currentLevel] = levelList[value];
            levelList[value] = temp;
            currentLevel = value;
            UpdateLevel();
            levelDataHelper.SaveLevelData();
        }

    }
}
