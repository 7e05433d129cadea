/*
 * Level picking screen. It holds the working list of levels and, in selectedIndex, the list
 * positions marked as chosen. Levels come from the generator or from a saved chapter. They can be
 * filtered down to the selection, swapped or moved, opened in the modify panel, and saved as one
 * chapter once exactly 50 positions are chosen. After each change, the loop scroll list's total
 * count is updated or its cells are refilled, so rows redraw from these lists. Because selections
 * are positions, reordering levels leaves the marks on the same positions rather than on the moved
 * levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BlocksLevelSelector : MonoBehaviour
{
    public BlocksLevelGenerator levelGenerator;
    public LoopVerticalScrollRect ScrollList;
    public static BlocksLevelSelector instance;

    public List<BlocksLevelData> levels = new List<BlocksLevelData>();
    public List<int> selectedIndex = new List<int>();
    public GameObject panelSelector;
    public GameObject panelModify;

    public Text chapterCount;
    public Text pieceCount;
    public Text selectedCount;
    public Text toast;
    public Text oriIndexText;
    public Text newIndexText;

    public Text shapeIndex;

    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        refreshSelectedCount();
    }

    public void refreshSelectedCount()
    {
        selectedCount.text = string.Empty + selectedIndex.Count;
    }

    // Update is called once per frame
    void Update()
    {
    }


    void OnDestroy()
    {
        instance = null;
    }


    public void init()
    {
    }

    public void clear()
    {
        levels.Clear();
        selectedIndex.Clear();
        // The scroll list reads its row count from totalCount, so that is set before refilling.
        ScrollList.totalCount = levels.Count;
        ScrollList.RefillCells();
        refreshSelectedCount();
    }

    public void generateNewData()
    {
        var num = int.Parse(pieceCount.text);
        var shapeNum = -1;
        // An empty or unparsable shape field leaves shapeNum at -1.
        if (shapeIndex.text != string.Empty)
        {
            try
            {
                shapeNum = int.Parse(shapeIndex.text);
            }
            catch (Exception)
            {
            }
        }
        // New levels are added after the existing ones rather than replacing them.
        var levels = levelGenerator.generate(num, shapeNum);
        this.levels.AddRange(levels);
        ScrollList.totalCount = this.levels.Count;
        ScrollList.RefillCells();
        refreshSelectedCount();
    }

    public void selectFront50()
    {
        selectedIndex.Clear();
        // Stops at 50 or at the end of the list, whichever comes first.
        for (int i = 0; i < 50 && i < levels.Count; i++)
        {
            selectedIndex.Add(i);
        }
        ScrollList.RefillCells();
        refreshSelectedCount();
    }

    public void loadData()
    {
        // The chapter number comes from the chapterCount field.
        int pieceCount = int.Parse(chapterCount.text);
        //加载已经保存的数据
        var chapterData = BlocksLevelManager.LoadChapterDataFromGenerator(pieceCount);
        if (chapterData != null)
        {
            levels.Clear();
            selectedIndex.Clear();
            levels.AddRange(chapterData.getLevels());
            ScrollList.totalCount = levels.Count;
            ScrollList.RefillCells();
            // Marks positions 0 to 49 as selected, whatever the loaded count.
            for (int i = 0; i < 50; i++)
            {
                selectedIndex.Add(i);
            }
            ScrollList.totalCount = levels.Count;
            ScrollList.RefillCells();
            refreshSelectedCount();
        }
        else
        {
            showToast("本地没有该章节数据");
        }
    }

    public void showOnlySelected()
    {
        // Walks backward so that removals do not shift positions still to be checked; afterwards
        // every remaining level is selected.
        for (int i = levels.Count - 1; i >= 0; i--)
        {
            if (!selectedIndex.Contains(i))
            {
                levels.RemoveAt(i);
            }
        }
        selectedIndex.Clear();
        for (var i = 0; i < levels.Count; i++)
        {
            selectedIndex.Add(i);
        }
        ScrollList.totalCount = levels.Count;
        ScrollList.RefillCells();
        refreshSelectedCount();
    }

    public void save()
    {
        // A chapter needs exactly 50 selected positions.
        if (selectedIndex.Count != 50)
        {
            showToast("请选择50个关卡");
            return;
        }




        int pieceCount = int.Parse(chapterCount.text);
        List<BlocksLevelData> levelsInChapter = new List<BlocksLevelData>();
        for (int i = 0; i < levels.Count; i++)
        {
            // Chosen levels keep their list order, not the order in which they were selected.
            if (selectedIndex.Contains(i))
            {
                levelsInChapter.Add(levels[i]);
            }
        }

        BlocksChapterData chapterData = new BlocksChapterData();
        chapterData.setChapterIndex(pieceCount);
        chapterData.setLevels(levelsInChapter);



        var result = BlocksLevelManager.saveChapterDataToGenerator(chapterData);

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
        // Invoke finds cancelToast by name, so renaming that method stops the message from
        // clearing after 2 seconds.
        this.Invoke("cancelToast", 2);
    }

    public void cancelToast()
    {
        toast.text = string.Empty;
    }

    public void showModifyPanel(int itemIndex)
    {
        panelSelector.SetActive(false);
        panelModify.SetActive(true);
        panelModify.GetComponent<BlocksLevelModify>().refresh(itemIndex);
    }

    public void showListPanel()
    {
        panelSelector.SetActive(true);
        panelModify.SetActive(false);
        ScrollList.RefillCells();
    }

    //交换关卡
    public void exchange()
    {
        var oriIndex = int.Parse(oriIndexText.text);
        var newIndex = int.Parse(newIndexText.text);

        // Swaps the levels at the two entered positions.
        var newLevel = levels[oriIndex];
        levels[oriIndex] = levels[newIndex];
        levels[newIndex] = newLevel;
        ScrollList.RefillCells();
    }

    public void insert()
    {
        var oriIndex = int.Parse(oriIndexText.text);
        var newIndex = int.Parse(newIndexText.text);
        if (oriIndex > newIndex)
        {
            // When moving toward the front, removing first does not affect newIndex: moving
            // position 3 to position 1 in A,B,C,D,E gives A,D,B,C,E.
            var newLevel = levels[oriIndex];
            levels.RemoveAt(oriIndex);
            levels.Insert(newIndex, newLevel);
        }else if (oriIndex < newIndex)
        {
            // When moving toward the back, the level is inserted just past newIndex before the
            // original is removed, so after the shift it lands at newIndex: moving position 1 to
            // position 3 in A,B,C,D,E gives A,C,D,B,E.
            levels.Insert(newIndex + 1, levels[oriIndex]);
            levels.RemoveAt(oriIndex);
        }
        ScrollList.RefillCells();
    }
}
