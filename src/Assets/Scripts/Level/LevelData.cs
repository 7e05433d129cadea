/*
 * Holds serializable level data for a block puzzle. A chapter owns an ordered list of levels, and
 * each level stores a square grid of integer cell states. Only the SerializeField fields are
 * persisted, so a level keeps its grid as a flat row-major list and rebuilds the nested form when
 * asked. BlocksPieceData is a plain, unserialized record of one piece's shape, size, index, and
 * correct row and column.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BlocksChapterData {
    [SerializeField]
    private int chapterIndex;
    [SerializeField]
    private List<BlocksLevelData> levels;

    public List<BlocksLevelData> getLevels() {
        return levels;
    }

    public void setLevels(List<BlocksLevelData> levels) {
        this.levels = levels;
    }

    public int getChapterIndex() {
        return chapterIndex;
    }

    public void setChapterIndex(int chapterIndex) {
        this.chapterIndex = chapterIndex;
    }
}

[Serializable]
public class BlocksLevelData {

    [SerializeField]
    private List<int> cellsStatusArray;

    /// <summary>
    /// This field is not serialized, so after loading it stays null until getCellsStatus rebuilds
    /// it.
    /// </summary>
    private List<List<int>> cellsStatus;
    public void setCellsStatus(List<List<int>> cellsStatus) {
        this.cellsStatus = cellsStatus;
        // The grid is flattened row by row, and rows of unequal length are copied as they are,
        // with no padding.
        cellsStatusArray = new List<int>();
        for (int i = 0; i < cellsStatus.Count;i++) {
            for (int  j= 0; j <cellsStatus[i].Count; j++) {
                cellsStatusArray.Add(cellsStatus[i][j]);
            }
        }
    }

    public List<List<int>> getCellsStatus() {
        // The rebuild reads CELL_COUNT squared values in row-major order. For example, with
        // CELL_COUNT 5, row 2 column 3 comes from flat index 2*5+3 = 13.
        if (cellsStatus == null) {
            cellsStatus = new List<List<int>>();
            for (int i = 0; i < BlocksAreaUtils.CELL_COUNT;i++) {
                List<int> rows = new List<int>();
                for (int j = 0; j < BlocksAreaUtils.CELL_COUNT;j++) {
                    rows.Add(cellsStatusArray[i * BlocksAreaUtils.CELL_COUNT + j]);
                }
                cellsStatus.Add(rows);
            }
        }
        return cellsStatus;
    }
}

public class BlocksPieceData
{
    private List<List<int>> cellsStatus;
    private int rowCount;
    private int columnCount;
    private int pieceIndex;
    private int correctRow;
    private int correctColumn;
    

    public void setCellsStatus(List<List<int>> cellsStatus) {
        this.cellsStatus = cellsStatus;
    }

    public List<List<int>> getCellsStatus() {
        return cellsStatus;
    }

    public void setRowCount(int rowCount) {
        this.rowCount = rowCount;
    }
    public int getRowCount() {
        return this.rowCount;
    }
    public void setColumnCount(int columnCount) {
        this.columnCount = columnCount;
    }
    public int getColumnCount() {
        return this.columnCount;
    }

    public void setPieceIndex(int pieceIndex) {
        this.pieceIndex = pieceIndex;
    }

    public int getPieceIndex() {
        return pieceIndex;
    }

    public void setCorrectRowColumn(int correctRow,int correctColumn) {
        this.correctRow = correctRow;
        this.correctColumn = correctColumn;
    }

    public int getCorrectRow() {
        return correctRow;
    }
    public int getCorrectColumn() {
        return correctColumn;
    }
}
