/*
 * Rebuilds the board's background tiles for a level. Every earlier tile is destroyed first. Then
 * one tile prefab is placed under bgCellParent for each cell whose status counts as taken, scaled
 * to the board's cell size and colored in a two-tone checkerboard. Cells without a taken status
 * get no tile.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlocksBackgroundManager : MonoBehaviour
{
    public GameObject cellPrefab;
    private List<GameObject> cells = new List<GameObject>();
    public GameObject bgCellParent;
    private Color color1;
    private Color color2;

    void Start()
    {

    }

    void Update()
    {

    }

    public void setLevelData(BlocksLevelData levelData)
    {
        //重新生成背景
        for (int i = 0; i < cells.Count; i++)
        {
            // Tiles from the previous level are removed first, so repeated calls do not stack
            // tiles on top of each other.
            Destroy(cells[i]);
        }
        cells.Clear();
        //这里直接取颜色，而不是取alpha0，是因为，在棋盘上的时候有new刚放置的格子变颜色的动画，使颜色更亮
        Color color1 = ColorUtils.parseColorStr("#41495bff");
        Color color2 = ColorUtils.parseColorStr("#535b6eff");
        float cellWidth = BlocksAreaUtils.instance.getGameAreaWidth() / BlocksAreaUtils.CELL_COUNT;
        var cellsStatus = levelData.getCellsStatus();
        //以背景girdtable左下角的点为起始点
        for (int i = 0; i < BlocksAreaUtils.CELL_COUNT; i++)
        {
            var statuses = new List<int>();
            for (int j = 0; j < BlocksAreaUtils.CELL_COUNT; j++)
            {
                // The outer index i is the row and moves along y, and the inner index j is the
                // column and moves along x.
                if (cellsStatus[i][j] >= BlocksLevelGenerator.STATUS_TAKED_START)
                {
                    // Each tile is placed at its cell's start corner, with no half-cell shift,
                    // measured from the board start in bgCellParent's local space.
                    Vector3 pos = new Vector3(BlocksAreaUtils.instance.getGameAreaStartPos().x + j * cellWidth, BlocksAreaUtils.instance.getGameAreaStartPos().y + i * cellWidth, 0);
                    var cellItem = GameObject.Instantiate(cellPrefab, bgCellParent.transform);
                    cells.Add(cellItem);
                    cellItem.name = "bg" + i + "-" + j;

                    cellItem.transform.localPosition = pos;
                    cellItem.transform.localScale = Vector3.one * BlocksAreaUtils.instance.getGameAreaCellScale();
                    // The colors below alternate so that cells whose row plus column is even get
                    // color1 and the rest get color2; for example (0,0) and (1,1) both get color1.
                    var cellController = cellItem.GetComponent<BlocksCellController>();

                    //设置颜色
                    if (i % 2 == 0)
                    {
                        if (j % 2 == 0)
                        {
                            cellController.setColor(color1);
                        }
                        else
                        {
                            cellController.setColor(color2);

                        }
                    }
                    else
                    {
                        if (j % 2 != 0)
                        {
                            cellController.setColor(color1);
                        }
                        else
                        {
                            cellController.setColor(color2);

                        }
                    }

                }
            }
        }
    }
}
