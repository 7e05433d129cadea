/*
 * Edits the cell statuses of one level chosen in BlocksLevelSelector. refresh loads that level
 * into a working 9 by 9 copy and builds one clickable grid item per cell. It also builds a palette
 * with one toggle for each status found, plus one for the no-cell status. Clicking a grid item
 * writes the palette's current status into the copy, and only save hands the copy to the level, so
 * leaving through back without saving leaves the level as it was. clear empties the copy and
 * rebuilds both views, using the palette range found by the last init.
 */
using System.Collections.Generic;
using BezierSolution;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BlocksLevelModify : MonoBehaviour
{
    public GameObject pieceColors;
    public GameObject grid;
    public GameObject colorPrefab;
    public GameObject cellPrefab;

    private List<List<int>> oriCellsStatus = null;
    private List<List<int>> copyedCellsStatus = null;
    public static BlocksLevelModify instance;
    private int itemIndex;
    /// <summary>
    /// Highest status number seen in the loaded level; it sets how many numbered palette entries
    /// are made.
    /// </summary>
    private int maxCellStatus = 0;
    /// <summary>
    /// Status that clicked grid cells receive. The palette's toggles update it, and init resets it
    /// to 1 to match the toggle that starts checked.
    /// </summary>
    public int currenModifyCellStatus = 1;
    void Awake()
    {
        instance = this;
    }

    // Update is called once per frame
    void Update()
    {
    }
    void Start()
    {
    }

    void OnDestroy()
    {
        instance = null; 
    }


    public void refresh(int itemIndex)
    {
        this.itemIndex = itemIndex;
        init();
    }

    private void init()
    {
        currenModifyCellStatus = 1;
        BlocksLevelData levelData = BlocksLevelSelector.instance.levels[itemIndex];
        oriCellsStatus = levelData.getCellsStatus();
        initCopyedCellStatus();
        // Old children are destroyed before new ones are built; Destroy takes effect at the end of
        // the frame.
        foreach (Transform item in grid.transform)
        {
            Destroy(item.gameObject);
        }
        foreach (Transform item in pieceColors.transform)
        {
            Destroy(item.gameObject);
        }
        maxCellStatus = 0;
        for (int i = 0; i < BlocksAreaUtils.CELL_COUNT; i++)
        {
            for (int j = 0; j < BlocksAreaUtils.CELL_COUNT; j++)
            {
                var go = GameObject.Instantiate(cellPrefab);
                go.transform.SetParent(grid.transform);
                go.transform.localScale = Vector3.one;

                var item = go.GetComponent<BlocksLevelModifyCellStatusItem>();
                // Each grid item gets a flat row-major index, row times 9 plus column, which
                // changeCellStatusToCurrentModify splits back into row and column.
                item.setStatus(i * BlocksAreaUtils.CELL_COUNT + j , copyedCellsStatus[i][j]);

                if (copyedCellsStatus[i][j] > maxCellStatus)
                {
                    maxCellStatus = copyedCellsStatus[i][j];
                }

            }
        }

        // Palette entries are statuses 1 to maxCellStatus in order, so a level that uses statuses
        // up to 5 gets five numbered toggles.
        for (int i = 0; i < maxCellStatus; i++)
        {
            var go = GameObject.Instantiate(colorPrefab);
            go.transform.SetParent(pieceColors.transform);
            go.transform.localScale = Vector3.one;

            var item = go.GetComponent<BlocksLevelModifyColorItem>();
            item.setInfo(i + 1, pieceColors.GetComponent<ToggleGroup>());
        }

        {
            // This extra block adds the entry for the no-cell status after the numbered ones.
            var go = GameObject.Instantiate(colorPrefab);
            go.transform.SetParent(pieceColors.transform);
            go.transform.localScale = Vector3.one;

            var item = go.GetComponent<BlocksLevelModifyColorItem>();
            item.setInfo(BlocksLevelGenerator.STATUS_NO_CELL, pieceColors.GetComponent<ToggleGroup>());
        }
    }

    private void initCopyedCellStatus()
    {
        // Builds new row lists holding the same ints, so edits to the copy do not reach
        // oriCellsStatus.
        copyedCellsStatus = new List<List<int>>();
        for (int i = 0; i < BlocksAreaUtils.CELL_COUNT; i++)
        {
            var lineStatus = new List<int>();
            for (int j = 0; j < BlocksAreaUtils.CELL_COUNT; j++)
            {
                lineStatus.Add(oriCellsStatus[i][j]);
            }

            copyedCellsStatus.Add(lineStatus);
        }
    }

    public void changeCellStatusToCurrentModify(int index)
    {
        var row = index / BlocksAreaUtils.CELL_COUNT;
        // For example, index 20 with 9 cells per row gives row 2, column 2.
        var column = index % BlocksAreaUtils.CELL_COUNT;
        this.copyedCellsStatus[row][column] = this.currenModifyCellStatus;
    }

    public void save()
    {
        // The level at itemIndex receives the working copy; this is the only step here that
        // changes the level.
        BlocksLevelSelector.instance.levels[itemIndex].setCellsStatus(copyedCellsStatus);
    }

    public void back()
    {
        BlocksLevelSelector.instance.showListPanel();
    }

    public void clear()
    {
        foreach (Transform item in grid.transform)
        {
            Destroy(item.gameObject);
        }
        foreach (Transform item in pieceColors.transform)
        {
            Destroy(item.gameObject);
        }
        for (int i = 0; i < BlocksAreaUtils.CELL_COUNT; i++)
        {
            for (int j = 0; j < BlocksAreaUtils.CELL_COUNT; j++)
            {
                // Every cell becomes no-cell in the copy only; the level stays as it was until
                // save.
                this.copyedCellsStatus[i][j] = BlocksLevelGenerator.STATUS_NO_CELL;
            }
        }


        for (int i = 0; i < BlocksAreaUtils.CELL_COUNT; i++)
        {
            for (int j = 0; j < BlocksAreaUtils.CELL_COUNT; j++)
            {
                var go = GameObject.Instantiate(cellPrefab);
                go.transform.SetParent(grid.transform);
                go.transform.localScale = Vector3.one;

                var item = go.GetComponent<BlocksLevelModifyCellStatusItem>();
                item.setStatus(i * BlocksAreaUtils.CELL_COUNT + j, copyedCellsStatus[i][j]);
            }
        }

        // Uses maxCellStatus from the last init, so the palette keeps offering the same statuses
        // even though the grid is now empty.
        for (int i = 0; i < maxCellStatus; i++)
        {
            var go = GameObject.Instantiate(colorPrefab);
            go.transform.SetParent(pieceColors.transform);
            go.transform.localScale = Vector3.one;

            var item = go.GetComponent<BlocksLevelModifyColorItem>();
            item.setInfo(i + 1, pieceColors.GetComponent<ToggleGroup>());
        }

        {
            var go = GameObject.Instantiate(colorPrefab);
            go.transform.SetParent(pieceColors.transform);
            go.transform.localScale = Vector3.one;

            var item = go.GetComponent<BlocksLevelModifyColorItem>();
            item.setInfo(BlocksLevelGenerator.STATUS_NO_CELL, pieceColors.GetComponent<ToggleGroup>());
        }
    }
}
