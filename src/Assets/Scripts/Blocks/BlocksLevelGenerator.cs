/*
 * Builds puzzle levels by carving a square grid of cells into numbered pieces, and turns finished
 * grids into per-piece data and outline points. generate lays out a board shape in initCells, with
 * every usable cell starting in piece 1. splitePiece then repeatedly frees the largest piece,
 * regrows part of it from a random border cell under its old index, lets fillCells number the
 * remaining free cells, and has mergeCellsIfPiecesExceed fold those leftovers into one new piece,
 * until currentTakedIndex reaches spliteCount. The instance methods share the cellsStatus grid and
 * the currentTakedIndex counter, so initCells must run before any splitting. The static methods
 * work only on grids passed to them: generatePieceData crops each piece to its bounding box, and
 * the two getSelectColliderPos methods trace the border of the taken cells into point lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlocksLevelGenerator : MonoBehaviour
{
    /// <summary>
    /// Marks a cell outside the board shape; the split, fill and merge steps never assign it to a
    /// piece.
    /// </summary>
    public static int STATUS_NO_CELL = -1;
    /// <summary>
    /// Lowest piece index; any cell value at or above this belongs to a piece, and the whole usable
    /// board starts as this piece.
    /// </summary>
    public static int STATUS_TAKED_START = 1;
    /// <summary>
    /// Marks a cell freed during a split pass; selectCell only claims cells with this value, and
    /// fillCells keeps numbering new pieces until none remain.
    /// </summary>
    public static int STATUS_NOT_TAKED = 0;
    /// <summary>
    /// Temporary markers written only into the grid copy used for collider tracing: one for border
    /// cells not yet walked, one for border cells already walked.
    /// </summary>
    private static int statusEdge = -1000;
    private static int statusSelected = -1001;
    /// <summary>
    /// Step codes used by selectCell and go; BOTTOM moves to row - 1 and TOP to row + 1, so row 0
    /// is the lowest row, matching the bottom-up log printout.
    /// </summary>
    private static int DIRECTION_LEFT = 1;
    private static int DIRECTION_BOTTOM = 2;
    private static int DIRECTION_RIGHT = 3;
    private static int DIRECTION_TOP = 4;

    /// <summary>
    /// The working grid, indexed [row][column]; each value is STATUS_NO_CELL, STATUS_NOT_TAKED or a
    /// piece index, and it is rebuilt by initCells for every level.
    /// </summary>
    private List<List<int>> cellsStatus;

    /// <summary>
    /// Highest piece index currently in use; fillCells raises it for each new region and the merge
    /// step lowers it back to one past the previous count.
    /// </summary>
    private int currentTakedIndex;

    /// <summary>
    /// Requested board shape; -1 makes initCells pick a random shape for each level.
    /// </summary>
    int oriShap;
    /// <summary>
    /// Target for currentTakedIndex; splitePiece keeps recursing while currentTakedIndex is below
    /// it.
    /// </summary>
    private int spliteCount = 4;

    public BlocksLevelGenerator()
    {
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// Produces exactly 50 levels; the shape and split count are stored in fields before the loop
    /// so that every parameterless generate call inside it reads them.
    /// </summary>
    public List<BlocksLevelData> generate(int spliteCount,int shapeIndex)
    {
        oriShap=shapeIndex;
        this.spliteCount = spliteCount;
        List<BlocksLevelData> datas = new List<BlocksLevelData>();
        while (datas.Count < 50)
        {
            datas.Add(generate());
        }
        return datas;
    }

    /// <summary>
    /// Makes one level: resets the grid, restarts piece numbering at 1 and splits until the target
    /// count is met, then wraps the grid in a BlocksLevelData.
    /// </summary>
    public BlocksLevelData generate()
    {
        initCells();
        // Must follow initCells, because the fresh grid holds only piece 1 and
        // getBiggestPieceIndex scans indices from 1 up to this value.
        currentTakedIndex = STATUS_TAKED_START;
        splitePiece();
        BlocksLevelData data = new BlocksLevelData();
        data.setCellsStatus(cellsStatus);
        return data;
    }

    /// <summary>
    /// Fills every cell with piece 1, then carves one of the fixed board outlines by setting cells
    /// to STATUS_NO_CELL; shape 0, or any value with no branch, leaves the full square.
    /// </summary>
    List<List<int>> initCells()
    {
        cellsStatus = new List<List<int>>();
        for (int i = 0; i < BlocksAreaUtils.CELL_COUNT; i++)
        {
            List<int> cellRow = new List<int>();
            for (int j = 0; j < BlocksAreaUtils.CELL_COUNT; j++)
            {
                cellRow.Add(STATUS_TAKED_START);
            }
            cellsStatus.Add(cellRow);
        }
        //原型状态时一定要保证完全占满，否则会死循环
        int shave = oriShap;
        // Unity's integer Random.Range excludes its upper bound, so a random shape is one of 0
        // through 10.
        if (shave==-1)
        {
            shave = Random.Range(0,11);
        }

        // Shape 1 removes only the four corner cells.
        if (shave==1)
        {
            cellsStatus[0][0] = STATUS_NO_CELL;
            cellsStatus[(BlocksAreaUtils.CELL_COUNT - 1)][0] = STATUS_NO_CELL;
            cellsStatus[(BlocksAreaUtils.CELL_COUNT - 1)][(BlocksAreaUtils.CELL_COUNT - 1)] = STATUS_NO_CELL;
            cellsStatus[0][(BlocksAreaUtils.CELL_COUNT - 1)] = STATUS_NO_CELL;
        } else if (shave==2)
        {
            // Shape 2 removes the whole outer ring plus the cell at [4][4]; the fixed indices in
            // this and the later shapes reach 8, so they need CELL_COUNT of at least 9.
            for (int i = 0; i < BlocksAreaUtils.CELL_COUNT; i++)
            {
                cellsStatus[0][i] = STATUS_NO_CELL;
                cellsStatus[(BlocksAreaUtils.CELL_COUNT - 1)][i] = STATUS_NO_CELL;
                cellsStatus[i][0] = STATUS_NO_CELL;
                cellsStatus[i][(BlocksAreaUtils.CELL_COUNT - 1)] = STATUS_NO_CELL;
            }
            cellsStatus[4][4] = STATUS_NO_CELL;
        }
        else if (shave == 3)
        {
            // Shape 3 removes the first and last rows, then the end cells of the second and
            // second-to-last rows.
            for (int i = 0; i < BlocksAreaUtils.CELL_COUNT; i++)
            {
                cellsStatus[0][i] = STATUS_NO_CELL;
                cellsStatus[(BlocksAreaUtils.CELL_COUNT - 1)][i] = STATUS_NO_CELL;
            }
            cellsStatus[1][0] = STATUS_NO_CELL;
            cellsStatus[1][(BlocksAreaUtils.CELL_COUNT - 1)] = STATUS_NO_CELL;
            cellsStatus[BlocksAreaUtils.CELL_COUNT - 2][0] = STATUS_NO_CELL;
            cellsStatus[BlocksAreaUtils.CELL_COUNT - 2][(BlocksAreaUtils.CELL_COUNT - 1)] = STATUS_NO_CELL;
        }
        else if (shave == 4)
        {
            // Shape 4 removes stepped blocks from the outer columns and keeps a narrowing run of
            // columns around column 4 in rows 0 to 3; row 4 is left whole.
            cellsStatus[0][0] = STATUS_NO_CELL;
            cellsStatus[0][1] = STATUS_NO_CELL;
            cellsStatus[0][2] = STATUS_NO_CELL;
            cellsStatus[0][3] = STATUS_NO_CELL;
            cellsStatus[0][5] = STATUS_NO_CELL;
            cellsStatus[0][6] = STATUS_NO_CELL;
            cellsStatus[0][7] = STATUS_NO_CELL;
            cellsStatus[0][8] = STATUS_NO_CELL;

            cellsStatus[1][0] = STATUS_NO_CELL;
            cellsStatus[1][1] = STATUS_NO_CELL;
            cellsStatus[1][2] = STATUS_NO_CELL;
            cellsStatus[1][6] = STATUS_NO_CELL;
            cellsStatus[1][7] = STATUS_NO_CELL;
            cellsStatus[1][8] = STATUS_NO_CELL;

            cellsStatus[2][0] = STATUS_NO_CELL;
            cellsStatus[2][1] = STATUS_NO_CELL;
            cellsStatus[2][7] = STATUS_NO_CELL;
            cellsStatus[2][8] = STATUS_NO_CELL;

            cellsStatus[3][0] = STATUS_NO_CELL;
            cellsStatus[3][8] = STATUS_NO_CELL;

            cellsStatus[5][0] = STATUS_NO_CELL;
            cellsStatus[5][1] = STATUS_NO_CELL;
            cellsStatus[5][7] = STATUS_NO_CELL;
            cellsStatus[5][8] = STATUS_NO_CELL;

            cellsStatus[6][0] = STATUS_NO_CELL;
            cellsStatus[6][1] = STATUS_NO_CELL;
            cellsStatus[6][7] = STATUS_NO_CELL;
            cellsStatus[6][8] = STATUS_NO_CELL;

            cellsStatus[7][0] = STATUS_NO_CELL;
            cellsStatus[7][1] = STATUS_NO_CELL;
            cellsStatus[7][7] = STATUS_NO_CELL;
            cellsStatus[7][8] = STATUS_NO_CELL;

            cellsStatus[8][0] = STATUS_NO_CELL;
            cellsStatus[8][1] = STATUS_NO_CELL;
            cellsStatus[8][7] = STATUS_NO_CELL;
            cellsStatus[8][8] = STATUS_NO_CELL;
        }
        else if (shave == 5)
        {
            // Shape 5 removes the first and last rows, two cells at each end of rows 1 and 7, and
            // two interior pairs at columns 3 and 5 of rows 4 and 5.
            for (int i = 0; i < BlocksAreaUtils.CELL_COUNT; i++)
            {
                cellsStatus[0][i] = STATUS_NO_CELL;
                cellsStatus[(BlocksAreaUtils.CELL_COUNT - 1)][i] = STATUS_NO_CELL;
            }
            cellsStatus[1][0] = STATUS_NO_CELL;
            cellsStatus[1][1] = STATUS_NO_CELL;
            cellsStatus[1][7] = STATUS_NO_CELL;
            cellsStatus[1][8] = STATUS_NO_CELL;

            cellsStatus[7][0] = STATUS_NO_CELL;
            cellsStatus[7][1] = STATUS_NO_CELL;
            cellsStatus[7][7] = STATUS_NO_CELL;
            cellsStatus[7][8] = STATUS_NO_CELL;

            cellsStatus[5][3] = STATUS_NO_CELL;
            cellsStatus[5][5] = STATUS_NO_CELL;

            cellsStatus[4][3] = STATUS_NO_CELL;
            cellsStatus[4][5] = STATUS_NO_CELL;
        }
        else if (shave == 6)
        {
            // Shape 6 trims three cells at each corner and cuts two interior pairs of two cells
            // out of rows 3 and 5.
            cellsStatus[0][0] = STATUS_NO_CELL;
            cellsStatus[0][1] = STATUS_NO_CELL;
            cellsStatus[0][7] = STATUS_NO_CELL;
            cellsStatus[0][8] = STATUS_NO_CELL;

            cellsStatus[1][0] = STATUS_NO_CELL;
            cellsStatus[1][8] = STATUS_NO_CELL;

            cellsStatus[8][0] = STATUS_NO_CELL;
            cellsStatus[8][1] = STATUS_NO_CELL;
            cellsStatus[8][7] = STATUS_NO_CELL;
            cellsStatus[8][8] = STATUS_NO_CELL;

            cellsStatus[7][0] = STATUS_NO_CELL;
            cellsStatus[7][8] = STATUS_NO_CELL;

            cellsStatus[5][2] = STATUS_NO_CELL;
            cellsStatus[5][3] = STATUS_NO_CELL;
            cellsStatus[5][5] = STATUS_NO_CELL;
            cellsStatus[5][6] = STATUS_NO_CELL;

            cellsStatus[3][2] = STATUS_NO_CELL;
            cellsStatus[3][3] = STATUS_NO_CELL;
            cellsStatus[3][5] = STATUS_NO_CELL;
            cellsStatus[3][6] = STATUS_NO_CELL;
        }
        else if (shave == 7)
        {
            // Shape 7 matches shape 5 except that row 1 loses three cells at each end instead of
            // two.
            for (int i = 0; i < BlocksAreaUtils.CELL_COUNT; i++)
            {
                cellsStatus[0][i] = STATUS_NO_CELL;
                cellsStatus[(BlocksAreaUtils.CELL_COUNT - 1)][i] = STATUS_NO_CELL;
            }
            cellsStatus[1][0] = STATUS_NO_CELL;
            cellsStatus[1][1] = STATUS_NO_CELL;
            cellsStatus[1][2] = STATUS_NO_CELL;
            cellsStatus[1][6] = STATUS_NO_CELL;
            cellsStatus[1][7] = STATUS_NO_CELL;
            cellsStatus[1][8] = STATUS_NO_CELL;

            cellsStatus[7][0] = STATUS_NO_CELL;
            cellsStatus[7][1] = STATUS_NO_CELL;
            cellsStatus[7][7] = STATUS_NO_CELL;
            cellsStatus[7][8] = STATUS_NO_CELL;

            cellsStatus[5][3] = STATUS_NO_CELL;
            cellsStatus[5][5] = STATUS_NO_CELL;

            cellsStatus[4][3] = STATUS_NO_CELL;
            cellsStatus[4][5] = STATUS_NO_CELL;
        }
        else if (shave == 8)
        {
            // Shape 8 removes the first and last columns, the next cell in from each end of rows 0
            // and 8, and a 3 by 3 block at rows and columns 3 to 5.
            for (int i = 0; i < BlocksAreaUtils.CELL_COUNT; i++)
            {
                cellsStatus[i][0] = STATUS_NO_CELL;
                cellsStatus[i][(BlocksAreaUtils.CELL_COUNT - 1)] = STATUS_NO_CELL;
            }
            cellsStatus[0][1] = STATUS_NO_CELL;
            cellsStatus[0][7] = STATUS_NO_CELL;

            cellsStatus[8][1] = STATUS_NO_CELL;
            cellsStatus[8][7] = STATUS_NO_CELL;

            cellsStatus[5][3] = STATUS_NO_CELL;
            cellsStatus[5][4] = STATUS_NO_CELL;
            cellsStatus[5][5] = STATUS_NO_CELL;

            cellsStatus[4][3] = STATUS_NO_CELL;
            cellsStatus[4][4] = STATUS_NO_CELL;
            cellsStatus[4][5] = STATUS_NO_CELL;

            cellsStatus[3][3] = STATUS_NO_CELL;
            cellsStatus[3][4] = STATUS_NO_CELL;
            cellsStatus[3][5] = STATUS_NO_CELL;
        }
        else if (shave == 9)
        {
            // Shape 9 removes the outer ring, the center cell, and the cell one step inside the
            // ring at the middle of each side.
            for (int i = 0; i < BlocksAreaUtils.CELL_COUNT; i++)
            {
                cellsStatus[0][i] = STATUS_NO_CELL;
                cellsStatus[(BlocksAreaUtils.CELL_COUNT - 1)][i] = STATUS_NO_CELL;

                cellsStatus[i][0] = STATUS_NO_CELL;
                cellsStatus[i][(BlocksAreaUtils.CELL_COUNT - 1)] = STATUS_NO_CELL;
            }
            cellsStatus[4][4] = STATUS_NO_CELL;

            cellsStatus[1][4] = STATUS_NO_CELL;
            cellsStatus[7][4] = STATUS_NO_CELL;

            cellsStatus[4][1] = STATUS_NO_CELL;
            cellsStatus[4][7] = STATUS_NO_CELL;
        }
        else if (shave == 10)
        {
            // Shape 10 removes the first and last columns, a 2 by 3 block at two opposite corners,
            // and the single cells [2][5] and [6][3].
            for (int i = 0; i < BlocksAreaUtils.CELL_COUNT; i++)
            {
                cellsStatus[i][0] = STATUS_NO_CELL;
                cellsStatus[i][(BlocksAreaUtils.CELL_COUNT - 1)] = STATUS_NO_CELL;
            }
            cellsStatus[0][1] = STATUS_NO_CELL;
            cellsStatus[0][2] = STATUS_NO_CELL;
            cellsStatus[0][3] = STATUS_NO_CELL;

            cellsStatus[1][1] = STATUS_NO_CELL;
            cellsStatus[1][2] = STATUS_NO_CELL;
            cellsStatus[1][3] = STATUS_NO_CELL;

            cellsStatus[8][5] = STATUS_NO_CELL;
            cellsStatus[8][6] = STATUS_NO_CELL;
            cellsStatus[8][7] = STATUS_NO_CELL;

            cellsStatus[7][5] = STATUS_NO_CELL;
            cellsStatus[7][6] = STATUS_NO_CELL;
            cellsStatus[7][7] = STATUS_NO_CELL;

            cellsStatus[2][5] = STATUS_NO_CELL;

            cellsStatus[6][3] = STATUS_NO_CELL;
        }
        return cellsStatus;
    }

    /// <summary>
    /// One split pass, recursing until enough pieces exist. The largest piece is freed to 0; a
    /// connected part of it, grown from a random free cell on its border, gets the old index back.
    /// The rest is numbered into new regions by fillCells, and those regions are merged into one
    /// new piece. Each pass that leaves at least two free regions adds exactly one piece, so the
    /// recursion depth depends on passes that split successfully.
    /// </summary>
    void splitePiece()
    {
        LogUtil.Log("==================normalStart to splite");
        logCurrentCellsStatus();

        // Ties go to the lowest index, because getBiggestPieceIndex only replaces its choice on a
        // strictly larger count.
        int biggestPieceIndex = getBiggestPieceIndex();
        replaceCellNumber(biggestPieceIndex, STATUS_NOT_TAKED);
        LogUtil.Log("==================replace " + biggestPieceIndex + " to 0");
        logCurrentCellsStatus();

        // The start cell is free and touches the grid boundary or a cell that is not free, so the
        // regrown part hugs the freed area's outline.
        Vector2 startPostion = selectOneCellOnEdge(cellsStatus);
        // Right after freeing, the free-cell count equals the size of the freed piece.
        int toSelectCount = getCanSelectedCellsCount();
        if (toSelectCount >= 2)
        {
            // The regrown part takes between 30% and 70% of the freed cells, with at least 2. For
            // 81 free cells: Max(2, 24) = 24 and (int)(56.7) = 56, so splite is drawn from 24 to
            // 55, since the upper bound is excluded.
            int splite = Random.Range(Mathf.Max(2,(int)(toSelectCount * 0.3f)), (int)(toSelectCount * 0.7f));
            LogUtil.Log("==================to split, toSelectCount:" + splite);
            // Passing biggestPieceIndex as the fill number keeps that index alive on the regrown
            // part, so the existing indices 1 to currentTakedIndex stay in use.
            selectCell((int)startPostion.x, (int)startPostion.y, splite, biggestPieceIndex);
        }
        logCurrentCellsStatus();

        // Remembers the last index before fillCells, so the merge step can tell which indices were
        // just created.
        int oriPieceIndex = currentTakedIndex;
        fillCells();
        LogUtil.Log("==================after fillCells ");
        logCurrentCellsStatus();

        // currentTakedIndex now equals the last index fillCells assigned, so the pieces made in
        // this pass span oriPieceIndex + 1 to currentTakedIndex.
        mergeCellsIfPiecesExceed(oriPieceIndex, currentTakedIndex);
        LogUtil.Log("==================after merge ");
        logCurrentCellsStatus();

        if (currentTakedIndex < spliteCount)
        {
            LogUtil.Log("==================currentTakedIndex " + currentTakedIndex + " spliteCount" + spliteCount);
            splitePiece();
        }
        LogUtil.Log("==================result ");
        logCurrentCellsStatus();
    }

    /// <summary>
    /// Relabels every cell holding oriCellNumber across the whole grid; used both to free a piece
    /// (new value 0) and to fold one piece into another.
    /// </summary>
    void replaceCellNumber(int oriCellNumber, int newCellsNumber)
    {
        for (int i = 0; i < cellsStatus.Count; i++)
        {
            List<int> cellRow = cellsStatus[i];
            for (int j = 0; j < cellRow.Count; j++)
            {
                if (cellsStatus[i][j] == oriCellNumber)
                {
                    cellsStatus[i][j] = newCellsNumber;
                }
                else
                {
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// Random connected growth from one cell. A cell is claimed only if it is inside the grid and
    /// still free; it then takes fillNumber and uses up one unit of the budget. From there it picks
    /// a random non-empty subset of the free neighbours, in random order, and recurses into each
    /// while budget remains. The return value is the unused budget, which can stay positive when
    /// the chosen branches dead-end, so fewer cells than requested may be claimed.
    /// </summary>
    int selectCell(int rowIndex, int columnIndex, int toSelectCount, int fillNumber)
    {
        // This check runs on entry rather than when neighbours are listed, because an earlier
        // branch may already have claimed a neighbour listed by the caller.
        if (rowIndex >= 0 && rowIndex < BlocksAreaUtils.CELL_COUNT && columnIndex >= 0 && columnIndex < BlocksAreaUtils.CELL_COUNT && cellsStatus[rowIndex][columnIndex] == STATUS_NOT_TAKED)
        {
            cellsStatus[rowIndex][columnIndex] = fillNumber;
            toSelectCount--;
            List<int> canMoveDirections = getCanMoveDirection(rowIndex, columnIndex);
            if (canMoveDirections.Count > 0)
            {
                // Between 1 and all of the free neighbours are followed; Unity excludes the upper
                // bound, hence the + 1.
                int canMoveCount = Random.Range(1, canMoveDirections.Count + 1);
                List<int> realDirections = new List<int>();
                while (canMoveCount > 0)
                {
                    // Removing each picked direction from the list makes the picks distinct and
                    // their order random.
                    int index = Random.Range(0, canMoveDirections.Count);
                    int realDirection = canMoveDirections[index];
                    realDirections.Add(realDirection);
                    canMoveDirections.RemoveAt(index);
                    canMoveCount--;
                }
                for (int i = 0; i < realDirections.Count; i++)
                {
                    int realDirection = realDirections[i];
                    // The budget is shared across branches through the return value, so once one
                    // branch spends it the remaining directions are skipped.
                    if (toSelectCount > 0)
                    {
                        if (realDirection == DIRECTION_LEFT)
                        {
                            // LEFT and RIGHT change the column; BOTTOM and TOP change the row by
                            // -1 and +1 respectively.
                            toSelectCount = selectCell(rowIndex, columnIndex - 1, toSelectCount, fillNumber);
                        }
                        else if (realDirection == DIRECTION_BOTTOM)
                        {
                            toSelectCount = selectCell(rowIndex - 1, columnIndex, toSelectCount, fillNumber);
                        }
                        else if (realDirection == DIRECTION_RIGHT)
                        {
                            toSelectCount = selectCell(rowIndex, columnIndex + 1, toSelectCount, fillNumber);
                        }
                        else if (realDirection == DIRECTION_TOP)
                        {
                            toSelectCount = selectCell(rowIndex + 1, columnIndex, toSelectCount, fillNumber);
                        }
                    } else
                    {
                        break;
                    }
                }

            }
        }
        return toSelectCount;
    }

    /// <summary>
    /// Numbers every free cell into new pieces. The first free cell in row-major order gets the
    /// next index, and selectCell grows a region from it with a budget of all free cells. Because
    /// growth follows only random branches, a region may not cover its whole free area, so the call
    /// repeats until getOneEmptyCell finds nothing, returning (-1, -1).
    /// </summary>
    void fillCells()
    {
        Vector2 emptyCell = getOneEmptyCell(cellsStatus);
        if (emptyCell.x != -1)
        {
            currentTakedIndex++;
            // A budget equal to the number of free cells lets the region grow as far as its random
            // branches reach.
            int toSelectCount = getCanSelectedCellsCount();
            selectCell((int)emptyCell.x, (int)emptyCell.y, toSelectCount, currentTakedIndex);
            fillCells();
        }
    }

    /// <summary>
    /// Collapses the pieces created in this pass into one. The largest keeps its cells, and each
    /// other piece is relabelled to a random neighbouring piece. The survivor is then renumbered to
    /// oriPieceIndex + 1, and currentTakedIndex is set to that value, so one pass adds one piece
    /// however many regions fillCells produced.
    /// </summary>
    void mergeCellsIfPiecesExceed(int oriPieceIndex, int newPieceEndIndex)
    {
        // Nothing to merge when fillCells created no piece, or exactly one piece.
        if (oriPieceIndex == currentTakedIndex || oriPieceIndex == newPieceEndIndex - 1)
        {
            return;
        }
        int startIndex = oriPieceIndex + 1;
        int noMergeCellIndex = startIndex;
        int maxCellCount = 0;
        // Strict > keeps the lowest index on ties. For new pieces 4, 5 and 6 with 10, 3 and 10
        // cells, piece 4 survives.
        for (int pieceIndex = startIndex; pieceIndex <= newPieceEndIndex; pieceIndex++)
        {
            int cellsCount = getPieceCellsCount(pieceIndex);
            LogUtil.Log("==================index: " + pieceIndex + "cellCount" + cellsCount);
            if (cellsCount > maxCellCount)
            {
                noMergeCellIndex = pieceIndex;
                maxCellCount = cellsCount;
            }
        }
        // Pieces are folded in ascending order. A piece merged into a later new index is carried
        // along when that later one is folded in turn, and an index already folded away no longer
        // appears as a neighbour.
        for (int pieceIndex = startIndex; pieceIndex <= newPieceEndIndex; pieceIndex++)
        {
            if (pieceIndex != noMergeCellIndex)
            {
                // Only orthogonal neighbours count, and board holes, free cells and the piece
                // itself are excluded, so the target is always an existing piece index.
                List<int> nearbyNumbers = getNearbyNumbers(pieceIndex);
                var newNumber = nearbyNumbers[Random.Range(0, nearbyNumbers.Count)];

                replaceCellNumber(pieceIndex, newNumber);
            }
        }
        LogUtil.Log("==================noMergeCellIndex: " + noMergeCellIndex);
        // The survivor takes the lowest new index; by now any other piece that held that index has
        // been folded away.
        replaceCellNumber(noMergeCellIndex, startIndex);
        currentTakedIndex = startIndex;

    }


    /// <summary>
    /// Counts the cells of every index from 1 to currentTakedIndex and returns the index with the
    /// most; if every count is 0 it returns 1.
    /// </summary>
    int getBiggestPieceIndex()
    {
        int biggestIndex = STATUS_TAKED_START;
        int totalCellsCount = 0;
        for (int pieceIndex = STATUS_TAKED_START; pieceIndex <= currentTakedIndex; pieceIndex++)
        {
            int cellsCount = getPieceCellsCount(pieceIndex);
            if (cellsCount > totalCellsCount)
            {
                totalCellsCount = cellsCount;
                biggestIndex = pieceIndex;
            }
        }
        return biggestIndex;
    }

    /// <summary>
    /// Full grid scan, so each call costs CELL_COUNT squared comparisons.
    /// </summary>
    int getPieceCellsCount(int pieceIndex)
    {
        int count = 0;
        for (int i = 0; i < cellsStatus.Count; i++)
        {
            List<int> cellRow = cellsStatus[i];
            for (int j = 0; j < cellRow.Count; j++)
            {
                if (cellsStatus[i][j] == pieceIndex)
                {
                    count++;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Lists the free orthogonal neighbours of a cell, in the order BOTTOM (row - 1), TOP (row +
    /// 1), LEFT, RIGHT; out-of-grid sides are skipped by the bounds checks.
    /// </summary>
    List<int> getCanMoveDirection(int rowIndex, int columnIndex)
    {
        List<int> canMoveDirections = new List<int>();
        if (rowIndex > 0 && cellsStatus[rowIndex - 1][columnIndex] == STATUS_NOT_TAKED)
        {
            canMoveDirections.Add(DIRECTION_BOTTOM);
        }
        if (rowIndex < BlocksAreaUtils.CELL_COUNT - 1 && cellsStatus[rowIndex + 1][columnIndex] == STATUS_NOT_TAKED)
        {
            canMoveDirections.Add(DIRECTION_TOP);
        }
        if (columnIndex > 0 && cellsStatus[rowIndex][columnIndex - 1] == STATUS_NOT_TAKED)
        {
            canMoveDirections.Add(DIRECTION_LEFT);
        }
        if (columnIndex < BlocksAreaUtils.CELL_COUNT - 1 && cellsStatus[rowIndex][columnIndex + 1] == STATUS_NOT_TAKED)
        {
            canMoveDirections.Add(DIRECTION_RIGHT);
        }
        return canMoveDirections;
    }

    /// <summary>
    /// Counts cells equal to STATUS_NOT_TAKED; splitePiece uses it as the freed piece size, and
    /// fillCells as the budget.
    /// </summary>
    int getCanSelectedCellsCount()
    {
        int toSelectCount = 0;
        for (int i = 0; i < cellsStatus.Count; i++)
        {
            List<int> cellRow = cellsStatus[i];
            for (int j = 0; j < cellRow.Count; j++)
            {
                if (cellsStatus[i][j] == STATUS_NOT_TAKED)
                {
                    toSelectCount++;
                }
            }
        }
        return toSelectCount;
    }

    /// <summary>
    /// Collects every free cell that lies on the grid boundary or has a non-free orthogonal
    /// neighbour, then returns one of them at random as (row, column) in a Vector2.
    /// </summary>
    Vector2 selectOneCellOnEdge(List<List<int>> cellsStatus)
    {
        List<Vector2> tilePositons = new List<Vector2>();
        for (int i = 0; i < cellsStatus.Count; i++)
        {
            List<int> cellRow = cellsStatus[i];
            for (int j = 0; j < cellRow.Count; j++)
            {
                if (cellsStatus[i][j] != STATUS_NOT_TAKED)
                {
                    continue;
                }
                // The branches only decide whether to add the cell; each qualifying cell is added
                // once, whichever test matches first.
                if (i == 0 && cellsStatus[i][j] == STATUS_NOT_TAKED)
                {
                    tilePositons.Add(new Vector2(i, j));
                }
                else if (i > 0 && cellsStatus[i - 1][j] != STATUS_NOT_TAKED)
                {
                    tilePositons.Add(new Vector2(i, j));
                }
                else if (i == cellsStatus.Count - 1 && cellsStatus[i][j] == STATUS_NOT_TAKED)
                {
                    tilePositons.Add(new Vector2(i, j));
                }
                else if (i < cellsStatus.Count - 1 && cellsStatus[i + 1][j] != STATUS_NOT_TAKED)
                {
                    tilePositons.Add(new Vector2(i, j));
                }
                else if (j == 0 && cellsStatus[i][j] == STATUS_NOT_TAKED)
                {
                    tilePositons.Add(new Vector2(i, j));
                }
                else if (j > 0 && cellsStatus[i][j - 1] != STATUS_NOT_TAKED)
                {
                    tilePositons.Add(new Vector2(i, j));
                }
                else if (j == cellRow.Count - 1 && cellsStatus[i][j] == STATUS_NOT_TAKED)
                {
                    tilePositons.Add(new Vector2(i, j));
                }
                else if (j < cellRow.Count - 1 && cellsStatus[i][j + 1] != STATUS_NOT_TAKED)
                {
                    tilePositons.Add(new Vector2(i, j));
                }
                else
                {
                    continue;
                }
            }
        }
        // The result is x = row, y = column; callers cast both back to int.
        int selectIndex = Random.Range(0, tilePositons.Count);
        return tilePositons[selectIndex];
    }
    /// <summary>
    /// Row-major scan for the first free cell; (-1, -1) means the grid holds no free cell, and
    /// fillCells checks only x for this.
    /// </summary>
    Vector2 getOneEmptyCell(List<List<int>> cellsStatus)
    {
        for (int i = 0; i < cellsStatus.Count; i++)
        {
            List<int> cellRow = cellsStatus[i];
            for (int j = 0; j < cellRow.Count; j++)
            {
                if (cellsStatus[i][j] == STATUS_NOT_TAKED)
                {
                    return new Vector2(i, j);
                }
            }
        }
        return new Vector2(-1, -1);
    }
    /// <summary>
    /// Gathers the values of the orthogonal neighbours of every cell in the piece. The HashSet
    /// removes duplicates, so a neighbour touching along many cells has the same chance as one
    /// touching along one cell when the caller picks at random.
    /// </summary>
    List<int> getNearbyNumbers(int pieceIndex)
    {
        List<int> numbers = new List<int>();
        HashSet<int> numberDict = new HashSet<int>();
        for (int i = 0; i < cellsStatus.Count; i++)
        {
            List<int> cellRow = cellsStatus[i];
            for (int j = 0; j < cellRow.Count; j++)
            {
                if (cellsStatus[i][j] == pieceIndex)
                {
                    if (i > 0)
                    {
                        numberDict.Add(cellsStatus[i - 1][j]);
                    }
                    if (i < BlocksAreaUtils.CELL_COUNT - 1)
                    {
                        numberDict.Add(cellsStatus[i + 1][j]);
                    }
                    if (j > 0)
                    {
                        numberDict.Add(cellsStatus[i][j - 1]);
                    }
                    if (j < BlocksAreaUtils.CELL_COUNT - 1)
                    {
                        numberDict.Add(cellsStatus[i][j + 1]);
                    }
                }
            }
        }
        // Holes, free cells and the piece's own index are dropped, leaving only other piece
        // indices.
        numberDict.Remove(STATUS_NO_CELL);
        numberDict.Remove(STATUS_NOT_TAKED);
        numberDict.Remove(pieceIndex);
        foreach (var item in numberDict)
        {
            numbers.Add(item);
        }
        return numbers;
    }

    void decreaseOneForCells(int startIndex)
    {
        for (int i = 0; i < cellsStatus.Count; i++)
        {
            List<int> cellRow = cellsStatus[i];
            for (int j = 0; j < cellRow.Count; j++)
            {
                if (cellsStatus[i][j] >= startIndex)
                {
                    cellsStatus[i][j] = cellsStatus[i][j] - 1;
                }
            }
        }
    }

    /// <summary>
    /// Prints the grid from the last row to row 0, so row 0 appears at the bottom, matching BOTTOM
    /// = row - 1.
    /// </summary>
    void logCurrentCellsStatus()
    {
        string str = string.Empty;
        for (int i = cellsStatus.Count - 1; i >= 0; i--)
        {
            List<int> cellRow = cellsStatus[i];
            string row = string.Empty;
            for (int j = 0; j < cellRow.Count; j++)
            {
                row += " " + cellsStatus[i][j];
            }
            str += ("\n" + row);
        }
        LogUtil.Log(str);
    }

    private static void logPieceData(BlocksPieceData pieceData)
    {
        List<List<int>> cellsStatus = pieceData.getCellsStatus();
        string str = string.Empty;
        for (int i = cellsStatus.Count - 1; i >= 0; i--)
        {
            List<int> cellRow = cellsStatus[i];
            string row = string.Empty;
            for (int j = 0; j < cellRow.Count; j++)
            {
                row += " " + cellsStatus[i][j];
            }
            str += ("\n" + row);
        }
    }

    /// <summary>
    /// True for a taken cell (value at least STATUS_TAKED_START) that sits on the grid boundary or
    /// has any of its eight neighbours below STATUS_TAKED_START; free and hole cells return false.
    /// The column count is read from row 0, so the grid is assumed rectangular.
    /// </summary>
    public static bool isCellOnEdge(List<List<int>> cellsStatus, int rowIndex, int columnIndex)
    {
        if (cellsStatus[rowIndex][columnIndex] < STATUS_TAKED_START)
        {
            return false;
        }
        // The four boundary tests and four orthogonal tests come first; the last four check the
        // diagonals, so a cell touching a hole only at a corner still counts as edge.
        if (rowIndex == 0 && cellsStatus[rowIndex][columnIndex] >= STATUS_TAKED_START)
        {
            return true;
        }
        if (rowIndex > 0 && cellsStatus[rowIndex - 1][columnIndex] < STATUS_TAKED_START)
        {
            return true;
        }
        if (rowIndex == cellsStatus.Count - 1 && cellsStatus[rowIndex][columnIndex] >= STATUS_TAKED_START)
        {
            return true;
        }
        if (rowIndex < cellsStatus.Count - 1 && cellsStatus[rowIndex + 1][columnIndex] < STATUS_TAKED_START)
        {
            return true;
        }
        if (columnIndex == 0 && cellsStatus[rowIndex][columnIndex] >= STATUS_TAKED_START)
        {
            return true;
        }
        if (columnIndex > 0 && cellsStatus[rowIndex][columnIndex - 1] < STATUS_TAKED_START)
        {
            return true;
        }
        if (columnIndex == cellsStatus[0].Count - 1 && cellsStatus[rowIndex][columnIndex] >= STATUS_TAKED_START)
        {
            return true;
        }
        if (columnIndex < cellsStatus[0].Count - 1 && cellsStatus[rowIndex][columnIndex + 1] < STATUS_TAKED_START)
        {
            return true;
        }
        if (rowIndex > 0 && columnIndex > 0 && cellsStatus[rowIndex - 1][columnIndex - 1] < STATUS_TAKED_START)
        {
            return true;
        }
        if (rowIndex > 0 && columnIndex < cellsStatus[0].Count - 1 && cellsStatus[rowIndex - 1][columnIndex + 1] < STATUS_TAKED_START)
        {
            return true;
        }
        if (rowIndex < cellsStatus.Count - 1 && columnIndex < cellsStatus[0].Count - 1 && cellsStatus[rowIndex + 1][columnIndex + 1] < STATUS_TAKED_START)
        {
            return true;
        }
        if (rowIndex < cellsStatus.Count - 1 && columnIndex > 0 && cellsStatus[rowIndex + 1][columnIndex - 1] < STATUS_TAKED_START)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Splits a level grid into one BlocksPieceData per piece index. Each piece first gets a
    /// full-size grid of STATUS_NO_CELL with its own index written at its cells. It is then cropped
    /// to its bounding box, with the box's low corner saved through setCorrectRowColumn. The result
    /// is sorted by piece index.
    /// </summary>
    public static List<BlocksPieceData> generatePieceData(BlocksLevelData levelData)
    {
        List<List<int>> cellStatus = levelData.getCellsStatus();
        Dictionary<int, BlocksPieceData> pieceDataDictionary = new Dictionary<int, BlocksPieceData>();
        for (int i = 0; i < BlocksAreaUtils.CELL_COUNT; i++)
        {
            for (int j = 0; j < BlocksAreaUtils.CELL_COUNT; j++)
            {
                // Holes and free cells are skipped, so only real piece indices get an entry.
                if (cellStatus[i][j] >= BlocksLevelGenerator.STATUS_TAKED_START)
                {
                    BlocksPieceData blockPieceData = null;
                    if (pieceDataDictionary.ContainsKey(cellStatus[i][j]))
                    {
                        blockPieceData = pieceDataDictionary[cellStatus[i][j]];
                    } else
                    {
                        blockPieceData = new BlocksPieceData();
                        // The first cell met for an index creates the piece, with a full
                        // CELL_COUNT square mask and full-grid row and column counts, which are
                        // replaced after cropping.
                        blockPieceData.setCellsStatus(getInitCells());
                        blockPieceData.setPieceIndex(cellStatus[i][j]);
                        blockPieceData.setRowCount(BlocksAreaUtils.CELL_COUNT);
                        blockPieceData.setColumnCount(BlocksAreaUtils.CELL_COUNT);
                        pieceDataDictionary[cellStatus[i][j]] = blockPieceData;
                    }

                    blockPieceData.getCellsStatus()[i][j] = cellStatus[i][j];
                }
            }
        }
        foreach (KeyValuePair<int, BlocksPieceData> kv in pieceDataDictionary)
        {
            BlocksPieceData pieceData = kv.Value;
            int minRow = BlocksAreaUtils.CELL_COUNT;
            int minColumn = BlocksAreaUtils.CELL_COUNT;
            int maxRow = 0;
            int maxColumn = 0;

            List<List<int>> pieceCellStatus = pieceData.getCellsStatus();
            for (int i = 0; i < pieceCellStatus.Count; i++)
            {
                for (int j = 0; j < pieceCellStatus[i].Count; j++)
                {
                    // Every value in the mask other than STATUS_NO_CELL is this piece's index, so
                    // this finds the piece's bounding box.
                    if (pieceCellStatus[i][j] != STATUS_NO_CELL)
                    {
                        if (i < minRow)
                        {
                            minRow = i;
                        }
                        if (i > maxRow)
                        {
                            maxRow = i;
                        }
                        if (j < minColumn)
                        {
                            minColumn = j;
                        }
                        if (j > maxColumn)
                        {
                            maxColumn = j;
                        }
                    }
                }
            }
            // The saved (minRow, minColumn) is where the cropped mask sits in the full grid.
            pieceData.setCorrectRowColumn(minRow, minColumn);

            // Trailing rows and columns are removed before leading ones, so the loop bounds still
            // refer to original positions. Example: a piece in rows 2 to 4 and columns 3 to 5
            // loses the rows after 4 and the columns after 5, then row 0 twice and column 0 three
            // times, leaving a 3 by 3 mask.
            for (int i = pieceCellStatus.Count - 1; i > maxRow; i--)
            {
                pieceCellStatus.RemoveAt(i);
            }
            for (int i = 0; i < pieceCellStatus.Count; i++)
            {
                for (int j = pieceCellStatus[i].Count - 1; j > maxColumn; j--)
                {
                    pieceCellStatus[i].RemoveAt(j);
                }
            }
            // Each RemoveAt(0) shifts the list, so removing the first row minRow times drops rows
            // 0 to minRow - 1.
            for (int i = 0; i < minRow; i++)
            {
                pieceCellStatus.RemoveAt(0);
            }
            for (int i = 0; i < pieceCellStatus.Count; i++)
            {
                for (int j = 0; j < minColumn; j++)
                {
                    pieceCellStatus[i].RemoveAt(0);
                }
            }
            pieceData.setRowCount(maxRow - minRow + 1);
            pieceData.setColumnCount(maxColumn - minColumn + 1);
        }

        List<BlocksPieceData> piecesData = new List<BlocksPieceData>();
        foreach (KeyValuePair<int, BlocksPieceData> kv in pieceDataDictionary)
        {
            BlocksPieceData pieceData = kv.Value;
            logPieceData(pieceData);
            piecesData.Add(pieceData);
        }
        // Dictionary enumeration order is not defined, so the sort gives callers pieces in
        // ascending index order.
        piecesData.Sort((BlocksPieceData x, BlocksPieceData y) =>
        {
            return x.getPieceIndex().CompareTo(y.getPieceIndex());
        });
        return piecesData;

    }

    static List<List<int>> getInitCells()
    {
        List<List<int>> cellsStatus = new List<List<int>>();
        for (int i = 0; i < BlocksAreaUtils.CELL_COUNT; i++)
        {
            List<int> cellRow = new List<int>();
            for (int j = 0; j < BlocksAreaUtils.CELL_COUNT; j++)
            {
                cellRow.Add(BlocksLevelGenerator.STATUS_NO_CELL);
            }
            cellsStatus.Add(cellRow);
        }
        return cellsStatus;
    }

    /// <summary>
    /// Builds one outline for the taken cells of a grid as a list of point pairs, one pair per
    /// border segment. It works on a copy, so the caller's grid is not changed by the markers. Edge
    /// cells are marked statusEdge, and findEdgeCollider walks them starting from the first edge
    /// cell in row-major order.
    /// </summary>
    public static List<Vector3> getSelectColliderPos(List<List<int>> cellStatus)
    {
        List<List<int>> cellStatusCopy = new List<List<int>>();
        for (int i = 0; i < cellStatus.Count; i++)
        {
            List<int> cellRow = cellStatus[i];
            List<int> rowItem = new List<int>();
            for (int j = 0; j < cellRow.Count; j++)
            {
                rowItem.Add(cellStatus[i][j]);
            }
            cellStatusCopy.Add(rowItem);
        }
        LogUtil.Log("==========寻找边缘前");
        logCellStatus(cellStatusCopy);
        List<int> edgeIndex = new List<int>();
        Vector2 firstEdgeRowColumn = new Vector2(-1000, -1000);
        // Edge cells are collected first and marked afterwards, because isCellOnEdge reads the
        // neighbours, and marking during the scan would turn later tests on statusEdge values,
        // which are below STATUS_TAKED_START.
        for (int i = 0; i < cellStatusCopy.Count; i++)
        {
            List<int> cellRow = cellStatusCopy[i];
            for (int j = 0; j < cellRow.Count; j++)
            {
                if (isCellOnEdge(cellStatusCopy, i, j))
                {
                    // Packs (row, column) into one int as row * CELL_COUNT + column. For example,
                    // with CELL_COUNT 9, row 2 column 3 gives 21, and the loop below decodes it
                    // back with / and %.
                    edgeIndex.Add(i * BlocksAreaUtils.CELL_COUNT + j);
                    if (firstEdgeRowColumn.x == -1000 && firstEdgeRowColumn.y == -1000)
                    {
                        firstEdgeRowColumn = new Vector2(i, j);
                    }
                }
            }
        }
        for (int i = 0; i < edgeIndex.Count; i++)
        {
            int rowValue = edgeIndex[i] / BlocksAreaUtils.CELL_COUNT;
            int columnValue = edgeIndex[i] % BlocksAreaUtils.CELL_COUNT;
            cellStatusCopy[rowValue][columnValue] = statusEdge;
        }
        LogUtil.Log("==========寻找边缘后");
        logCellStatus(cellStatusCopy);
        List<Vector3> edgeColliderPositions = new List<Vector3>();
        int rowIndex = (int)firstEdgeRowColumn.x;
        int columnIndex = (int)firstEdgeRowColumn.y;
        // The walk starts from the lowest-row, lowest-column edge cell, which is still marked
        // statusEdge, so the walk can later step back onto it.
        findEdgeCollider((int)firstEdgeRowColumn.x, (int)firstEdgeRowColumn.y, cellStatusCopy, edgeColliderPositions);
        return edgeColliderPositions;
    }

    /// <summary>
    /// Walks unvisited edge cells one step at a time, trying right, then up (row + 1), then left,
    /// then down. Each visited cell is marked statusSelected so it is not revisited. Each step
    /// appends a start and end point for one side of the cell stepped into, using x = column and y
    /// = row. The walk ends when no neighbouring cell is still statusEdge.
    /// </summary>
    static void findEdgeCollider(int rowIndex, int columnIndex, List<List<int>> cellStatusCopy, List<Vector3> edgeColliderPositions)
    {
        int targetRow = rowIndex;
        int targetColumn = columnIndex;
        if (columnIndex < cellStatusCopy[0].Count - 1 && cellStatusCopy[rowIndex][columnIndex + 1] == statusEdge)
        {
            targetRow = rowIndex;
            targetColumn = columnIndex + 1;
            cellStatusCopy[targetRow][targetColumn] = statusSelected;
            // Stepping right adds the lower side of the new cell. For example, at cell (row 2,
            // column 3) it adds (3, 2) to (4, 2), times the cell scale, times 100.
            Vector2 start = new Vector2(targetColumn, targetRow) * BlocksAreaUtils.instance.getGameAreaCellScale();
            Vector2 end = new Vector2(targetColumn + 1, targetRow) * BlocksAreaUtils.instance.getGameAreaCellScale();
            edgeColliderPositions.Add(start * 100);
            edgeColliderPositions.Add(end * 100);
            findEdgeCollider( targetRow, targetColumn, cellStatusCopy, edgeColliderPositions);
        }
        else if (rowIndex < cellStatusCopy.Count - 1 && cellStatusCopy[rowIndex + 1][columnIndex] == statusEdge)
        {
            targetRow = rowIndex + 1;
            targetColumn = columnIndex;
            cellStatusCopy[targetRow][targetColumn] = statusSelected;
            // Stepping up adds the right side of the new cell, from (column + 1, row) to (column +
            // 1, row + 1).
            Vector2 start = new Vector2(targetColumn + 1, targetRow) * BlocksAreaUtils.instance.getGameAreaCellScale();
            Vector2 end = new Vector2(targetColumn + 1, targetRow + 1) * BlocksAreaUtils.instance.getGameAreaCellScale();
            edgeColliderPositions.Add(start * 100);
            edgeColliderPositions.Add(end * 100);
            findEdgeCollider( targetRow, targetColumn, cellStatusCopy, edgeColliderPositions);
        }
        else if (columnIndex > 0 && cellStatusCopy[rowIndex][columnIndex - 1] == statusEdge)
        {
            targetRow = rowIndex;
            targetColumn = columnIndex - 1;
            cellStatusCopy[targetRow][targetColumn] = statusSelected;
            // Stepping left adds the upper side of the new cell, from (column + 1, row + 1) to
            // (column, row + 1).
            Vector2 start = new Vector2(targetColumn + 1, targetRow + 1) * BlocksAreaUtils.instance.getGameAreaCellScale();
            Vector2 end = new Vector2(targetColumn, targetRow + 1) * BlocksAreaUtils.instance.getGameAreaCellScale();
            edgeColliderPositions.Add(start * 100);
            edgeColliderPositions.Add(end * 100);
            findEdgeCollider( targetRow, targetColumn, cellStatusCopy, edgeColliderPositions);
        }
        else if (rowIndex > 0 && cellStatusCopy[rowIndex - 1][columnIndex] == statusEdge)
        {
            targetRow = rowIndex - 1;
            targetColumn = columnIndex;
            cellStatusCopy[targetRow][targetColumn] = statusSelected;
            // Stepping down adds the left side of the new cell, from (column, row + 1) to (column,
            // row).
            Vector2 start = new Vector2(targetColumn, targetRow + 1) * BlocksAreaUtils.instance.getGameAreaCellScale();
            Vector2 end = new Vector2(targetColumn, targetRow) * BlocksAreaUtils.instance.getGameAreaCellScale();
            edgeColliderPositions.Add(start * 100);
            edgeColliderPositions.Add(end * 100);
            findEdgeCollider( targetRow, targetColumn, cellStatusCopy, edgeColliderPositions);
        }
    }
    /// <summary>
    /// Traces the outlines of the taken cells along grid lines, returning one closed point list per
    /// outline. Corners of the grid form a lattice of (CELL_COUNT + 1) squared vertices. First
    /// every vertex on a boundary between taken and non-taken cells is gathered; then go traces a
    /// loop from the first remaining vertex, and the traced vertices are removed, until none are
    /// left.
    /// </summary>
    public static List<List<Vector3>> getSelectColliderPos1(List<List<int>> cellStatus)
    {
        List<List<int>> cellStatusCopy = new List<List<int>>();
        for (int i = 0; i < cellStatus.Count; i++)
        {
            List<int> cellRow = cellStatus[i];
            List<int> rowItem = new List<int>();
            for (int j = 0; j < cellRow.Count; j++)
            {
                rowItem.Add(cellStatus[i][j]);
            }
            cellStatusCopy.Add(rowItem);
        }
        List<int> edgeIndex = new List<int>();
        for (int i = 0; i < BlocksAreaUtils.CELL_COUNT + 1; i++)
        {
            for (int j = 0; j < BlocksAreaUtils.CELL_COUNT + 1; j++)
            {
                // Vertex index is row * (width + 1) + column on the corner lattice, one wider than
                // the cell grid in each direction.
                int cursor = i * (cellStatusCopy.Count + 1) + j;
                if (j < cellStatusCopy.Count)
                {
                    // The horizontal segment from vertex (i, j) to (i, j + 1) lies below cell (i,
                    // j). It counts as border when that cell is taken and on row 0, or when
                    // exactly one of cells (i, j) and (i - 1, j) is taken; short-circuiting means
                    // row i - 1 is read only when i > 0 or the cell is taken.
                    if (((i == 0 && (cellStatusCopy[i][j] >= STATUS_TAKED_START)))
                        || (i < cellStatusCopy.Count && i > 0 && cellStatusCopy[i][j] < STATUS_TAKED_START && cellStatusCopy[i - 1][j] >= STATUS_TAKED_START)
                        || (i < cellStatusCopy.Count && cellStatusCopy[i][j] >= STATUS_TAKED_START && cellStatusCopy[i - 1][j] < STATUS_TAKED_START)
                        )
                    {
                        if (!edgeIndex.Contains(cursor))
                        {
                            edgeIndex.Add(cursor);
                        }
                        // Both ends of the segment are recorded, and Contains keeps each vertex
                        // once.
                        int cursor1 = cursor + 1;
                        if (!edgeIndex.Contains(cursor1))
                        {
                            edgeIndex.Add(cursor1);
                        }
                    }
                }
                if (i < cellStatusCopy.Count)
                {
                    // The same test for the vertical segment from (i, j) to (i + 1, j), between
                    // cells (i, j - 1) and (i, j); its other end lies one lattice row up, so it is
                    // CELL_COUNT + 1 further on.
                    if (((j == 0 && (cellStatusCopy[i][j] >= STATUS_TAKED_START)))
                        || (j < cellStatusCopy.Count && j > 0 && cellStatusCopy[i][j] < STATUS_TAKED_START && cellStatusCopy[i][j - 1] >= STATUS_TAKED_START)
                        || (j < cellStatusCopy.Count && cellStatusCopy[i][j] >= STATUS_TAKED_START && cellStatusCopy[i][j - 1] < STATUS_TAKED_START)
                        )
                    {
                        if (!edgeIndex.Contains(cursor))
                        {
                            edgeIndex.Add(cursor);
                        }
                        int cursor1 = cursor + BlocksAreaUtils.CELL_COUNT + 1;
                        if (!edgeIndex.Contains(cursor1))
                        {
                            edgeIndex.Add(cursor1);
                        }
                    }
                }
            }
        }
        List<List<Vector3>> totalPoisition = new List<List<Vector3>>();
        // Each pass removes at least the start vertex, because position always holds it, so the
        // loop ends. A grid with a hole or several separate regions yields more than one list.
        while (edgeIndex.Count > 0)
        {
            List<Vector3> posistions = new List<Vector3>();
            totalPoisition.Add(posistions);
            int rowIndex = edgeIndex[0] / (BlocksAreaUtils.CELL_COUNT + 1);
            int columnIndex = edgeIndex[0] % (BlocksAreaUtils.CELL_COUNT + 1);
            List<int> position = new List<int>();
            position.Add(edgeIndex[0]);
            // -1 matches no direction, so the first step from the start vertex may go any way.
            go(cellStatusCopy, rowIndex, columnIndex, -1, position);
            for (int i = 0; i < position.Count; i++)
            {
                int rowValue = position[i] / (BlocksAreaUtils.CELL_COUNT + 1);
                int columnValue = position[i] % (BlocksAreaUtils.CELL_COUNT + 1);
                // Lattice vertex to world point with x = column and y = row; for example, with
                // CELL_COUNT 9, vertex 23 is row 2, column 3, giving (3, 2, 0) times
                // CELL_ORI_WIDTH_PIXEL times the cell scale.
                Vector3 pos = new Vector3(columnValue, rowValue, 0) * BlocksAreaUtils.CELL_ORI_WIDTH_PIXEL * BlocksAreaUtils.instance.getGameAreaCellScale();
                posistions.Add(pos);
                // Removing the traced vertices stops them from seeding another loop; a closed loop
                // lists its start twice, and the second Remove finds nothing.
                edgeIndex.Remove(position[i]);
            }
        }
        return totalPoisition;
    }

    /// <summary>
    /// Follows border segments from vertex to vertex, trying right, up, left, then down. It never
    /// reverses the previous step, and skips targets that hasGone rejects. Each reached vertex is
    /// appended, and the walk stops as soon as it lands back on the first vertex, so a closed
    /// outline ends with its starting point repeated. At a vertex where two cells touch only
    /// diagonally, this fixed order decides which way the trace turns.
    /// </summary>
    static void go(List<List<int>> cellStatus, int rowIndex, int columnIndex, int lastDirection, List<int> positionIndex)
    {
        if (lastDirection != DIRECTION_LEFT && canGoRight(cellStatus, rowIndex, columnIndex)
            && !hasGone(positionIndex, rowIndex * (BlocksAreaUtils.CELL_COUNT + 1) + (columnIndex + 1))
            )
        {
            columnIndex = columnIndex + 1;
            int rightPos = rowIndex * (BlocksAreaUtils.CELL_COUNT + 1) + columnIndex;
            positionIndex.Add(rightPos);
            // Closure test: the vertex just added equals the start, so the loop is complete.
            if (positionIndex[positionIndex.Count - 1] == positionIndex[0])
            {
                return;
            }
            go(cellStatus, rowIndex, columnIndex, DIRECTION_RIGHT, positionIndex);
        }
        else if (lastDirection != DIRECTION_BOTTOM && canGoUp(cellStatus, rowIndex, columnIndex)
            && !hasGone(positionIndex, (rowIndex + 1) * (BlocksAreaUtils.CELL_COUNT + 1) + columnIndex)
            )
        {
            rowIndex = rowIndex + 1;
            int topPos = rowIndex * (BlocksAreaUtils.CELL_COUNT + 1) + columnIndex;
            positionIndex.Add(topPos);
            if (positionIndex[positionIndex.Count - 1] == positionIndex[0])
            {
                return;
            }
            go(cellStatus, rowIndex, columnIndex, DIRECTION_TOP, positionIndex);
        }
        else if (lastDirection != DIRECTION_RIGHT && canGoLeft(cellStatus, rowIndex, columnIndex)
             && !hasGone(positionIndex, rowIndex * (BlocksAreaUtils.CELL_COUNT + 1) + (columnIndex - 1))
            )
        {
            columnIndex = columnIndex - 1;
            int leftPos = rowIndex * (BlocksAreaUtils.CELL_COUNT + 1) + columnIndex;
            positionIndex.Add(leftPos);
            if (positionIndex[positionIndex.Count - 1] == positionIndex[0])
            {
                return;
            }
            go(cellStatus, rowIndex, columnIndex, DIRECTION_LEFT, positionIndex);
        }
        else if (lastDirection != DIRECTION_TOP && canGoBottom(cellStatus, rowIndex, columnIndex)
             && !hasGone(positionIndex, (rowIndex - 1) * (BlocksAreaUtils.CELL_COUNT + 1) + columnIndex)
            )
        {
            rowIndex = rowIndex - 1;
            int bottomPos = rowIndex * (BlocksAreaUtils.CELL_COUNT + 1) + columnIndex;
            positionIndex.Add(bottomPos);
            if (positionIndex[positionIndex.Count - 1] == positionIndex[0])
            {
                return;
            }
            go(cellStatus, rowIndex, columnIndex, DIRECTION_BOTTOM, positionIndex);
        }
    }

    /// <summary>
    /// Blocks a step only when the target vertex is already listed and the current vertex (the last
    /// entry) already appears at least twice. Example: for path [5, 6, 16, 15], stepping to 5 is
    /// allowed because 15 appears once, which lets the walk return to its start and close the loop.
    /// </summary>
    static bool hasGone(List<int> positionIndex, int index)
    {
        bool has = false;
        if (positionIndex.Contains(index) && positionIndex.Count > 1)
        {
            List<int> cache = positionIndex.FindAll(x => x == positionIndex[positionIndex.Count - 1]);
            if (cache != null && cache.Count >= 2)
            {
                has = true;
            }
        }
        return has;
    }

    /// <summary>
    /// Whether the segment from vertex (row, column) to (row, column + 1) is border. It lies
    /// between cell (row, column) above and cell (row - 1, column) below. On the lowest or highest
    /// lattice row, only the single cell inside the grid is tested. At the right edge of the
    /// lattice there is no segment.
    /// </summary>
    private static bool canGoRight(List<List<int>> cellStatus, int rowIndex, int columnIndex)
    {
        if (columnIndex == BlocksAreaUtils.CELL_COUNT)
        {
            return false;
        }
        if (rowIndex == 0 && cellStatus[rowIndex][columnIndex] >= STATUS_TAKED_START)
        {
            return true;
        }
        if (rowIndex == BlocksAreaUtils.CELL_COUNT && cellStatus[rowIndex - 1][columnIndex] >= STATUS_TAKED_START)
        {
            return true;
        }
        // Inside the grid the segment is border when exactly one of the two cells it separates is
        // taken.
        if (rowIndex > 0
            && rowIndex < BlocksAreaUtils.CELL_COUNT
            && cellStatus[rowIndex][columnIndex] < STATUS_TAKED_START
            && cellStatus[rowIndex - 1][columnIndex] >= STATUS_TAKED_START
            )
        {
            return true;
        }
        if (rowIndex > 0
            && rowIndex < BlocksAreaUtils.CELL_COUNT
            && cellStatus[rowIndex][columnIndex] >= STATUS_TAKED_START
            && cellStatus[rowIndex - 1][columnIndex] < STATUS_TAKED_START
            )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Whether the segment from vertex (row, column) to (row + 1, column) is border. It lies
    /// between cell (row, column - 1) on the left and cell (row, column) on the right, with the
    /// same boundary and exactly-one-taken rules as canGoRight.
    /// </summary>
    private static bool canGoUp(List<List<int>> cellStatus, int rowIndex, int columnIndex)
    {
        if (rowIndex == BlocksAreaUtils.CELL_COUNT)
        {
            return false;
        }
        if (columnIndex == 0 && cellStatus[rowIndex][columnIndex] >= STATUS_TAKED_START)
        {
            return true;
        }
        if (columnIndex == BlocksAreaUtils.CELL_COUNT && cellStatus[rowIndex][columnIndex - 1] >= STATUS_TAKED_START)
        {
            return true;
        }
        if (columnIndex > 0
            && columnIndex < BlocksAreaUtils.CELL_COUNT
            && cellStatus[rowIndex][columnIndex] < STATUS_TAKED_START
            && cellStatus[rowIndex][columnIndex - 1] >= STATUS_TAKED_START
            )
        {
            return true;
        }
        if (columnIndex > 0
            && columnIndex < BlocksAreaUtils.CELL_COUNT
            && cellStatus[rowIndex][columnIndex] >= STATUS_TAKED_START
            && cellStatus[rowIndex][columnIndex - 1] < STATUS_TAKED_START
            )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Whether the segment from vertex (row, column) to (row, column - 1) is border. It lies
    /// between cell (row, column - 1) above and cell (row - 1, column - 1) below.
    /// </summary>
    private static bool canGoLeft(List<List<int>> cellStatus, int rowIndex, int columnIndex)
    {
        if (columnIndex == 0)
        {
            return false;
        }
        if (rowIndex == 0 && cellStatus[rowIndex][columnIndex - 1] >= STATUS_TAKED_START)
        {
            return true;
        }
        if (rowIndex == BlocksAreaUtils.CELL_COUNT && cellStatus[rowIndex - 1][columnIndex - 1] >= STATUS_TAKED_START)
        {
            return true;
        }
        if (rowIndex > 0
            && rowIndex < BlocksAreaUtils.CELL_COUNT
            && cellStatus[rowIndex][columnIndex - 1] < STATUS_TAKED_START
            && cellStatus[rowIndex - 1][columnIndex - 1] >= STATUS_TAKED_START
            )
        {
            return true;
        }
        if (rowIndex > 0
            && rowIndex < BlocksAreaUtils.CELL_COUNT
            && cellStatus[rowIndex][columnIndex - 1] >= STATUS_TAKED_START
            && cellStatus[rowIndex - 1][columnIndex - 1] < STATUS_TAKED_START
            )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Whether the segment from vertex (row, column) to (row - 1, column) is border. It lies
    /// between cell (row - 1, column - 1) on the left and cell (row - 1, column) on the right.
    /// </summary>
    private static bool canGoBottom(List<List<int>> cellStatus, int rowIndex, int columnIndex)
    {
        if (rowIndex == 0)
        {
            return false;
        }
        if (columnIndex == 0 && cellStatus[rowIndex - 1][columnIndex] >= STATUS_TAKED_START)
        {
            return true;
        }
        if (columnIndex == BlocksAreaUtils.CELL_COUNT && cellStatus[rowIndex - 1][columnIndex - 1] >= STATUS_TAKED_START)
        {
            return true;
        }
        if (columnIndex > 0
            && columnIndex < BlocksAreaUtils.CELL_COUNT
            && cellStatus[rowIndex - 1][columnIndex] < STATUS_TAKED_START
            && cellStatus[rowIndex - 1][columnIndex - 1] >= STATUS_TAKED_START
            )
        {
            return true;
        }
        if (columnIndex > 0
            && columnIndex < BlocksAreaUtils.CELL_COUNT
            && cellStatus[rowIndex - 1][columnIndex] >= STATUS_TAKED_START
            && cellStatus[rowIndex - 1][columnIndex - 1] < STATUS_TAKED_START
            )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same bottom-up printout as logCurrentCellsStatus, for any grid passed in, such as the marked
    /// collider copy.
    /// </summary>
    private static void logCellStatus(List<List<int>> cellsStatus)
    {
        string str = string.Empty;
        for (int i = cellsStatus.Count - 1; i >= 0; i--)
        {
            List<int> cellRow = cellsStatus[i];
            string row = string.Empty;
            for (int j = 0; j < cellRow.Count; j++)
            {
                row += " " + cellsStatus[i][j];
            }
            str += ("\n" + row);
        }
        LogUtil.Log(str);
    }
}
