/*
 * A chapter-building screen that generates or loads levels into a list shown by a recycling
 * vertical scroll list. It lets the user tick, reorder or replace levels, then saves the chosen 50
 * through TangramLevelManager. Selection is held as positions in levels inside selectedIndex, and
 * the static instance lets each list cell read and change that state. After each change to levels
 * or selection, the scroll list is refilled and the counter text refreshed, so the cells redraw
 * from current data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TangramLevelSelector : MonoBehaviour
{
    public TangramLevelGenerator levelGenerator;
    public List<LevelData> levels = new List<LevelData>();

    /// <summary>
    /// Holds positions in levels, not level objects, so reordering levels leaves the ticks on the
    /// same positions.
    /// </summary>
    public List<int> selectedIndex = new List<int>();
    public UnityEngine.UI.LoopVerticalScrollRect ScrollList;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; cells check it for null before use.
    /// </summary>
    public static TangramLevelSelector instance;
    public Text chapterCount;
    public Text pieceCount;
    public Text selectedCount;
    public Text toast;

    public Text oriIndexText;
    public Text newIndexText;
    public GameObject modifyPanel;
    public GameObject selectPanel;

    /// <summary>
    /// Position in levels that modifyComplete overwrites; modifyItem sets it.
    /// </summary>
    public int modifyIndex;

    void Awake()
    {
        instance = this;
    }
    // Use this for initialization
    void Start()
    {
        refreshSelectedCount();
    }

    public void refreshSelectedCount()
    {
        selectedCount.text = "" + selectedIndex.Count;
    }
    // Update is called once per frame
    void Update()
    {

    }

    void OnDestroy()
    {
        instance = null;
    }


    public  void init()
    {

    }

    public void clear()
    {
        levels.Clear();
        selectedIndex.Clear();
        // totalCount tells the scroll list how many cells exist, and RefillCells rebinds the
        // visible ones.
        ScrollList.totalCount = levels.Count;
        ScrollList.RefillCells();
        refreshSelectedCount();

    }

    public void generateNewData()
    {
        // int.Parse throws on non-numeric text. Generated levels are appended, so each press adds
        // 200 more.
        int pieceCount = int.Parse(this.pieceCount.text);
        TangramChapterData tangramChapterData = levelGenerator.generate(pieceCount);
        List<LevelData> levels = tangramChapterData.getLevels();
        this.levels.AddRange(levels);
        ScrollList.totalCount = this.levels.Count;
        ScrollList.RefillCells();

        refreshSelectedCount();
    }

    public void selectFront50()
    {
        selectedIndex.Clear();
        // Selects positions 0 to 49 whether or not that many levels exist; save checks only the
        // count.
        for (int i = 0; i < 50; i++)
        {
            selectedIndex.Add(i);
        }
        ScrollList.RefillCells();
        refreshSelectedCount();
    }


    public void loadData()
    {
        int chapter = int.Parse(chapterCount.text);

        // A null result means there is no stored data for that chapter, and the current list is
        // left unchanged.
        TangramChapterData tangramChapterData = TangramLevelManager.LoadChapterDataFromGenerator(chapter);
        if (tangramChapterData != null)
        {
            this.levels.Clear();
            selectedIndex.Clear();


            List<LevelData> levels = tangramChapterData.getLevels();
            this.levels.AddRange(levels);
            ScrollList.totalCount = this.levels.Count;
            ScrollList.RefillCells();

            for (int i = 0; i < 50; i++)
            {
                selectedIndex.Add(i);
            }

            ScrollList.totalCount = this.levels.Count;
            ScrollList.RefillCells();

            refreshSelectedCount();
        }
        else
        {
            showToast("本地没有该章节数据");
        }
    }

    /// <summary>
    /// Converts every level of the stored chapter in place and saves the whole chapter even when
    /// some levels fail. Failed levels keep their restored vertices, and only their positions are
    /// logged.
    /// </summary>
    public void convertLevelData()
    {
        List<int> errorLevelIndex = new List<int>();
        int chapter = int.Parse(chapterCount.text);

        TangramChapterData tangramChapterData = TangramLevelManager.LoadChapterDataFromGenerator(chapter);
        if (tangramChapterData != null)
        {
            List<LevelData> levels = tangramChapterData.getLevels();
            for (int i = 0; i < levels.Count; i++)
            {
                LogUtil.Log("++++++++++++++++++第几个关卡 " + i);
                LevelData levelData = levels[i];
                bool convertLeveData = TangramLevelGenerator.convertLevelData(levelData);
                if (!convertLeveData)
                {
                    errorLevelIndex.Add(i);
                }
            }

            bool saveResult = TangramLevelManager.saveChapterDataToGenerator(tangramChapterData);

            if (saveResult)
            {
                showToast("保存成功");
            }
            else
            {
                showToast("保存失败");
            }

            for (int i = 0; i < errorLevelIndex.Count; i++)
            {
                LogUtil.Log("转换失败关卡:" + errorLevelIndex[i]);
            }
        }
        else
        {
            showToast("本地没有该章节数据");
        }

    }
    public void showOnlySelected()
    {
        // Walks backwards so that removing an entry does not shift positions still to be checked.
        // Afterwards every remaining level is selected under its new position.
        for (int i = levels.Count - 1; i >= 0; i--)
        {
            if (!selectedIndex.Contains(i))
            {
                levels.RemoveAt(i);
            }
        }

        selectedIndex.Clear();
        for (int i = 0; i < levels.Count; i++)
        {
            selectedIndex.Add(i);
        }

        ScrollList.totalCount = levels.Count;
        ScrollList.RefillCells();
        refreshSelectedCount();
    }




    public void save()
    {
        // Exactly 50 ticks are required. Selected levels are copied in list order, not the order
        // in which they were ticked, and unselected levels are left out of the saved chapter.
        if (selectedIndex.Count != 50)
        {
            showToast("请选择50个关卡");
            return;
        }
        int chapter = int.Parse(chapterCount.text);
        //将选中的关卡放在最前
        List<LevelData> levels = new List<LevelData>();
        for (int i = 0; i < this.levels.Count; i++)
        {
            if (selectedIndex.Contains(i))
            {
                levels.Add(this.levels[i]);
            }
        }


        TangramChapterData tangramChapterData = new TangramChapterData();
        tangramChapterData.setChapterIndex(chapter);
        tangramChapterData.setLevels(levels);

        bool result = TangramLevelManager.saveChapterDataToGenerator(tangramChapterData);

        if (result)
        {
            showToast("保存成功");
        }
        else
        {
            showToast("保存失败");
        }
    }


    public void showToast(string msg)
    {
        toast.text = msg;
        // Invoke finds cancelToast by name, and the text clears two seconds later.
        Invoke("cancelToast", 2);
    }
    public void cancelToast()
    {
        toast.text = string.Empty;
    }



    public void exchange()
    {
        int ori = int.Parse(oriIndexText.text);
        int newIndex = int.Parse(newIndexText.text);
        // Only the levels swap; selectedIndex stays on the same positions.
        LevelData s = levels[ori];
        levels[ori] = levels[newIndex];
        levels[newIndex] = s;

        ScrollList.RefillCells();
    }

    public void insert()
    {
        int ori = int.Parse(oriIndexText.text);
        int newIndex = int.Parse(newIndexText.text);
        if (ori > newIndex)
        {
            LevelData s = levels[ori];
            levels.RemoveAt(ori);
            levels.Insert(newIndex, s);
        }
        else if (ori < newIndex)
        {
            // Inserting the copy first and removing afterwards lands the level at newIndex. Moving
            // 1 to 3 in [A,B,C,D,E] gives [A,B,C,D,B,E], then [A,C,D,B,E].
            levels.Insert(newIndex + 1, levels[ori]);
            levels.RemoveAt(ori);
        }

        ScrollList.RefillCells();
    }


    /// <summary>
    /// Only stores the position and swaps panels. The edit panel later hands back a LevelData
    /// through modifyComplete, or cancels through modifyBack.
    /// </summary>
    public void modifyItem(int index)
    {
        modifyIndex = index;
        selectPanel.SetActive(false);
        modifyPanel.SetActive(true);
    }

    public void modifyComplete( LevelData levelData)
    {
        modifyPanel.SetActive(false);
        selectPanel.SetActive(true);

        // Replaces the level at the stored position and leaves the selection unchanged.
        levels[modifyIndex]=levelData;
        ScrollList.RefillCells();
    }
    public void modifyBack()
    {
        modifyPanel.SetActive(false);
        selectPanel.SetActive(true);
    }
}
