/*
 * One row of the level picking list. It shows a level's position, its selected state and a 9 by 9
 * color preview, and keeps BlocksLevelSelector.selectedIndex in step with its toggle. The static
 * getColor maps cell statuses to colors, both for this preview and for the cell editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BlocksLevelSelectorItem : MonoBehaviour
{
    private BlocksLevelData levelData;
    public Toggle toggle;

    public Text index;

    public List<Image> cellImages;
    private int idx;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void ScrollCellIndex(int idx)
    {
        this.idx = idx;
        // idx is stored before the checks, so the toggle and modify actions still use it when the
        // row shows no level.
        if (BlocksLevelSelector.instance == null || BlocksLevelSelector.instance.levels == null || idx >= BlocksLevelSelector.instance.levels.Count)
        {
            return;
        }
        index.text = string.Empty + idx;
        if (BlocksLevelSelector.instance.selectedIndex.Contains(idx))
        {
            toggle.isOn = true;
        }
        else
        {
            toggle.isOn = false;
        }
        levelData = BlocksLevelSelector.instance.levels[idx];
        List<List<int>> cellsStatus = levelData.getCellsStatus();
        for (int y = 0; y < BlocksAreaUtils.CELL_COUNT; y++)
        {
            for (int x = 0; x < BlocksAreaUtils.CELL_COUNT; x++)
            {
                // Images are row-major, row times 9 plus column, matching
                // cellsStatus[row][column].
                cellImages[y * BlocksAreaUtils.CELL_COUNT + x].color = getColor(cellsStatus[y][x]);
            }
        }
    }

    public static Color getColor(int cellStatus)
    {
        if (cellStatus == BlocksLevelGenerator.STATUS_NO_CELL)
        {
            return new Color(0f, 0f, 0f);
        }
        if (colors.Count == 0)
        {
            // Builds a ramp of 12 colors once. j steps by 0.25 from 0.25 to 3 and fills red first,
            // then green, then blue: i 0 gives (0.25,0,0), i 5 gives (1,0.5,0) and i 11 gives
            // white.
            for (int i = 0; i < COLORS_COUNT; i++)
            {
                float j = 3f / COLORS_COUNT * (i + 1);
                var R = j > 1 ? 1f : j;
                var G = j > 2 ? 1f : j > 1 ? j - 1 : 0;
                var B = j > 2 ? j - 2 : 0;
                Color color = new Color(R, G, B);
                colors.Add(color);
            }
        }
        // Status s uses entry s minus 1, so statuses 1 to 12 map to colors.
        return colors[cellStatus - 1];
    }

    static List<Color> colors = new List<Color>();
 
    static int COLORS_COUNT = 12;


    public void onChecked(bool selected)
    {
        if (selected)
        {
            // The Contains check keeps a position from being listed twice.
            if (!BlocksLevelSelector.instance.selectedIndex.Contains(idx))
            {
                BlocksLevelSelector.instance.selectedIndex.Add(idx);
            }
        }
        else
        {
            BlocksLevelSelector.instance.selectedIndex.Remove(idx);
        }
        LogUtil.Log("=======" + BlocksLevelSelector.instance.selectedIndex);
        BlocksLevelSelector.instance.refreshSelectedCount();
    }

    public void modifyItem()
    {
        BlocksLevelSelector.instance.showModifyPanel(idx);
    }
}
