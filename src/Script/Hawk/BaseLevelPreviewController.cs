/*
 * Drives a level-browsing screen that keeps a zero-based current level index and moves it forward
 * or back, jumps through a dropdown, deletes the level, or swaps it with another. Each change goes
 * through UpdateLevel, which hides the toast, raises levelDataChangeEvent with the index, and
 * refreshes the label and dropdown. Level count, deletion and reordering go through
 * levelDataHelper, which must be set before the delayed InitLevel runs. The reorder panel is built
 * from a prefab on first use and reused after that. The back, hint and undo buttons only call
 * their optional callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace Hawk
{
    public class BaseLevelPreviewController : MonoBehaviour
    {
        public Text textLevel;
        public Text textToast;
        public Dropdown quickDropdown;
        public GameObject levelOrderSettingPrefab;
        private GameObject settingPanel;
        private LevelOrderSetting levelOrderSetting;
        int currentLevel ;
        public System.Action backEvent;
        public System.Action levelHintEvent;
        public Action levelUndoEvent;
        public Action<int> levelDataChangeEvent;
        //关卡数据
        public ILevelDataHelper levelDataHelper;
        /// <summary>
        /// Holds the 1-based option entries that are shown in both the quick dropdown and the
        /// reorder dropdown.
        /// </summary>
        List<Dropdown.OptionData> levelList = new List<Dropdown.OptionData>();
        // Use this for initialization
        protected virtual void Start()
        {
            // InitLevel runs 0.1 seconds later rather than now, so the level count is read after
            // that delay, and the view opens on the last level.
            Invoke("InitLevel", 0.1f);
            InitDropdown();
        }

        void InitDropdown(){
            quickDropdown.onValueChanged.AddListener(QuickChangeLevel);
        }

        void QuickChangeLevel(int value){
            // Setting quickDropdown.value in UpdateLevelText fires onValueChanged again; this
            // guard stops that echo from redoing the update.
            if ( currentLevel == value)
            {
                return;
            }

            currentLevel = value;
            UpdateLevel();
        }

        void InitLevel()
        {
            int levelCount = levelDataHelper.GetLevelCount();
            // With zero levels this becomes -1. SetLevelData then passes -1, and UpdateLevelText
            // takes its empty branch.
            currentLevel = levelCount - 1;
            UpdateLevel();
        }

        void UpdateLevelText()
        {
            int levelCount = levelDataHelper.GetLevelCount();
            if (levelCount > 0) {
                textLevel.text = string.Format("Level:{0}/{1}", currentLevel + 1, levelDataHelper.GetLevelCount());
                // The options are rebuilt only when the count changes, for example from 5 to 4
                // after a deletion.
                if (levelCount != levelList.Count)
                {
                    levelList.Clear();
                    for (int i = 0; i < levelCount; i++)
                    {
                        levelList.Add(new Dropdown.OptionData((i + 1).ToString()));
                    }
                    quickDropdown.options = levelList;
                }
                quickDropdown.value = currentLevel;
                quickDropdown.RefreshShownValue();
            } else {
                textLevel.text = string.Format("Level:{0}/{1}", 0, 0);
                quickDropdown.ClearOptions();
                // levelOrderSetting is still null until the reorder panel has been opened once.
                if (levelOrderSetting != null)
                {
                    levelOrderSetting.orderDropdown.ClearOptions();
                }
            }

        }

        void UpdateLevel()
        {
            textToast.enabled = false;
            SetLevelData(currentLevel);
            UpdateLevelText();
        }

        public void PreviewLevel()
        {
            if (currentLevel == 0)
            {
                return;
            }

            currentLevel -= 1;
            UpdateLevel();
        }

        public void NextLevel()
        {

            // For example, with 3 levels and currentLevel 2, the check is 3 >= 3, so nothing
            // moves.
            if (currentLevel + 1 >= levelDataHelper.GetLevelCount())
            {
                return;
            }

            currentLevel += 1;
            UpdateLevel();

        }

        /// <summary>
        /// 删除当前关卡
        /// </summary>
        public void DeleteCurrentLevel()
        {
            int count = levelDataHelper.GetLevelCount();
            if (count > 0)
            {
                var nextLevel = currentLevel;
                var lastIndex = count - 1;
                // For example, with 5 levels, deleting index 4 lands on 3, while deleting index 2
                // stays on 2, which then holds the former level 3. With a single level the index
                // becomes -1.
                if (nextLevel >= lastIndex)
                {
                    nextLevel = lastIndex -1;
                }
                //删除关卡数据
                levelDataHelper.DeleteLevel(currentLevel);
                currentLevel = nextLevel;

                UpdateLevel();
            }
        }

        public void ResetLevel()
        {
            UpdateLevel();
        }

        public void ShowLevelHint()
        {
            if (null != levelHintEvent)
            {
                levelHintEvent();
            }
        }

        /// <summary>
        /// 关卡排序
        /// </summary>
        public void LevelOrderSetting()
        {
            // This must run first because it creates levelOrderSetting on first use.
            ShowLevelOrderSetting();
            // The reorder dropdown shares the same option list as the quick dropdown.
            levelOrderSetting.orderDropdown.options = levelList;
            levelOrderSetting.orderDropdown.value = currentLevel;
            levelOrderSetting.orderDropdown.RefreshShownValue();
        }

        public void Back()
        {
            if(null != backEvent){
                backEvent();
            }
        }

        public void LevelUndo()
        {
            if (null != levelUndoEvent){
                levelUndoEvent();
            }
        }


        public void ShowToast(string text)
        {
            textToast.text = text;
            textToast.enabled = true;
            // By default the toast is hidden again after 1.5 seconds.
            StartCoroutine(HideToastConrotinue());
        }

        void HideToast()
        {
            textToast.enabled = false;
        }

        System.Collections.IEnumerator HideToastConrotinue(float delay = 1.5f)
        {
            yield return new WaitForSeconds(delay);
            HideToast();
        }

        /// <summary>
        /// 关闭关卡排序
        /// </summary>
        void CloseSetting()
        {
            settingPanel.SetActive(false);
        }

        void ChangeLevelOrder()
        {
            CloseSetting();
            // The panel is hidden before the swap, and the dropdown choice is read as the target
            // index.
            LevelOrderChanged(levelOrderSetting.orderDropdown.value);
        }

        void LevelOrderChanged(int value){
            if (currentLevel == value)
            {
                return;
            }
            // The helper reorders the data first, then the view follows the level to its new
            // index.
            levelDataHelper.ChangeLevelOrder(currentLevel, value);
            currentLevel = value;
            UpdateLevel();
        }

        //关卡数据改变
        void SetLevelData(int index){
            if (null != levelDataChangeEvent)
            {
                levelDataChangeEvent(index);
            }
        }

        /// <summary>
        /// 弹出关卡排序面板
        /// </summary>
        void ShowLevelOrderSetting()
        {
            // The panel is created and subscribed once; later calls only show it again, which
            // avoids stacking duplicate handlers.
            if (settingPanel == null)
            {
                settingPanel = Instantiate(levelOrderSettingPrefab);
                levelOrderSetting = settingPanel.GetComponent<LevelOrderSetting>();
                levelOrderSetting.onCancelEvent += CloseSetting;
                levelOrderSetting.onPositiveEvent += ChangeLevelOrder;
            }
            settingPanel.SetActive(true);
        }
    }
}
