/*
 * Models a square sliding-block grid: value holds each cell's block ID with 0 for empty, and every
 * change to blocks goes through valueBoard, which rebuilds the grid and then recomputes cost and
 * nextClearStepCount. blocks[0] is the target: cost counts occupied cells to its right in its row,
 * and isGoal is true once that count is zero. nextClearStepCount is a recursive estimate of the
 * moves needed to clear those cells, and CompareTo orders boards by search depth (parent chain
 * length) plus that estimate. Equality and hashing use only the grid, and toString and fromString
 * turn a board into one text line and back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

public class Board : IEquatable<Board>, IComparable<Board>
{
    /// <summary>
    /// Order matters: blocks[0] is the block whose row path decides cost and isGoal.
    /// </summary>
    public List<Block> blocks = new List<Block>();
    public int length;
    public Board parent;

    /// <summary>
    /// Indexed [x, y] with x as the row and y as the column, since Vector2Imp's Right adds to y;
    /// each cell holds the occupying block's ID or 0, and only valueBoard writes it.
    /// </summary>
    int[,] value;
    int cost;
    int nextClearStepCount;

    /// <summary>
    /// Cells already visited during one estimate chain; cleared before each blocked cell so the
    /// recursion can detect a cycle.
    /// </summary>
    List<Vector2> stepCache = new List<Vector2>();

    public Board()
    {
    }

    /// <summary>
    /// Leaves blocks empty and never calls valueBoard, so cost stays 0 and isGoal is true until a
    /// block is added.
    /// </summary>
    public Board(int length)
    {
        this.length = length;
        this.value = new int[length, length];
    }

    /// <summary>
    /// Stores the given list itself, so later edits to that list change this board's blocks without
    /// rebuilding value.
    /// </summary>
    public static Board build(int length, List<Block> blocks)
    {
        var board = new Board();
        board.length = length;
        board.blocks = blocks;
        board.value = new int[length, length];
        board.valueBoard();
        return board;
    }

    /// <summary>
    /// Deep-copies blocks and the grid so moves on the copy leave this board untouched, and carries
    /// over cost and the estimate so no rebuild is needed; parent is the same reference, which the
    /// solver then replaces with the board it expanded.
    /// </summary>
    public Board clone()
    {
        var result = new Board();
        result.length = length;
        result.parent = parent;
        foreach(var block in blocks)
        {
            result.blocks.Add(block.clone());
        }

        result.value = new int[length, length];
        for (int i = 0; i < length; i++)
        {
            for (int j = 0; j < length; j++)
            {
                result.value[i, j] = value[i, j];
            }
        }

        result.cost = cost;
        result.nextClearStepCount = nextClearStepCount;
        return result;
    }
 
    /// <summary>
    /// Rejects the block if any of its cells is off the board or already taken, leaving the board
    /// unchanged; index 0 makes the new block the target.
    /// </summary>
    public bool addBlock(Block block, int index = -1)
    {
        foreach(var position in block.allPosition)
        {
            if(!posInBoard(position))
            {
                return false;
            }

            if(value[(int)position.getIntX(), (int)position.getIntY()] != 0)
            {
                return false;
            }
        }

        if(index >= 0)
        {
            blocks.Insert(index, block);
        }
        else
        {
            blocks.Add(block);
        }
        valueBoard();
        return true;
    }

    /// <summary>
    /// Removes only the first block that Equals the argument, and rebuilds the grid only when one
    /// was found.
    /// </summary>
    public void removeBlock(Block block)
    {
        int removeIndex = -1;
        for(int i = 0; i < blocks.Count; i++)
        {
            if(blocks[i].Equals(block))
            {
                removeIndex = i;
                break;
            }
        }
        if(removeIndex != -1)
        {
            blocks.RemoveAt(removeIndex);
            valueBoard();
        }
    }

    /// <summary>
    /// Counts empty cells behind the block's first cell and ahead of its last along its own axis
    /// and returns the move toward the side with fewer free cells, preferring backward on a tie. A
    /// side's move is filled in only when an occupied cell ends its scan; if the scan reaches the
    /// edge, that move stays zero. Example: a horizontal block with 1 free cell then a block on the
    /// left and 3 free cells then a block on the right returns (0, -1).
    /// </summary>
    public Vector2 getNearestFarMove(Block block)
    {
        if(block.orientation == Orientation.Horizontal)
        {
            int leftCell = 0;
            Vector2 leftMove = Vector2.zero;
            for(int i = (int)block.allPosition[0].getIntY() - 1; i >= 0; i--)
            {
                if (value[(int)block.allPosition[0].getIntX(), i] == 0)
                {
                    leftCell++;
                }
                else
                {
                    leftMove -= new Vector2(0, leftCell);
                    break;
                }
            }


            int rightCell = 0;
            Vector2 rightMove = Vector2.zero;
            for (int i = (int)block.allPosition[block.allPosition.Count - 1].getIntY() + 1; i < length; i++)
            {
                if (value[(int)block.allPosition[0].getIntX(), i] == 0)
                {
                    rightCell++;
                }
                else
                {
                    rightMove += new Vector2(0, rightCell);
                    break;
                }
            }
            return leftCell <= rightCell ? leftMove : rightMove;
        }
        else
        {
            int leftCell = 0;
            Vector2 leftMove = Vector2.zero;
            for (int i = (int)block.allPosition[0].getIntX() - 1; i >= 0; i--)
            {
                if (value[i, (int)block.allPosition[0].getIntY()] == 0)
                {
                    leftCell++;
                }
                else
                {
                    leftMove -= new Vector2(leftCell, 0);
                    break;
                }
            }


            int rightCell = 0;
            Vector2 rightMove = Vector2.zero;
            for (int i = (int)block.allPosition[block.allPosition.Count - 1].getIntX() + 1; i < length; i++)
            {
                if (value[i, (int)block.allPosition[0].getIntY()] == 0)
                {
                    rightCell++;
                }
                else
                {
                    rightMove += new Vector2(rightCell, 0);
                    break;
                }
            }
            return leftCell <= rightCell ? leftMove : rightMove;
        }
        
    }

    /// <summary>
    /// block must be the instance held in this board's blocks list; valueBoard rebuilds from that
    /// list, so moving a block taken from another board, such as the one this was cloned from,
    /// leaves value unchanged.
    /// </summary>
    public void move(Block block, Vector2 move)
    {
        block.move(move);
        valueBoard();
    }

    /// <summary>
    /// Tests the move one cell at a time by shifting the block itself and checking that each of its
    /// cells is on the board and either empty or its own; the grid still shows the block's old
    /// cells, which is why its own ID counts as free. Example: move (0, 3) becomes three steps of
    /// (0, 1), and the result is false as soon as any step lands on another block or off the board.
    /// </summary>
    public bool canMove(Block block, Vector2 move)
    {
        if (!block.isMoveDirectionValid(move))
        {
            return false;
        }

        // Moves are whole cells along one axis, so the rounded length is the number of unit steps.
        int count = Mathf.RoundToInt(move.magnitude);

        bool canMoveFurther = false;
        int moveTimes = 0;

        move.Normalize();
        for (int i = 0; i < count; i++)
        {
            block.move(move);
            moveTimes++;
            foreach(var position in block.allPosition)
            {
                if(!posInBoard(position))
                {
                    canMoveFurther = true;
                    break;
                }

                int intX = position.getIntX();
                int intY = position.getIntY();
                int value = this.value[intX, intY];
                if (value != 0 && value != block.ID)
                {
                    canMoveFurther = true;
                    break;
                }
            }
            if(canMoveFurther)
            {
                break;
            }
        }

        // Undo exactly the steps taken, including the one that failed, so the caller sees the
        // block where it started.
        for (int i = 0;  i < moveTimes; i++)
        {
            block.move(move * -1);
        }

        if (canMoveFurther)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns (backRange, forwardRange): the free cells before allPosition[0] and after the last
    /// entry along the block's axis, stopping at the first occupied cell or the edge. Example: a
    /// horizontal block in columns 2-3 of a 6-wide row, with columns 0-1 empty and column 5 filled,
    /// gives (2, 1).
    /// </summary>
    public Vector2 getBlockMoveRange(Block block)
    {
        if (block.orientation == Orientation.Horizontal)
        {
            int rightmostX = (int)block.allPosition[block.allPosition.Count - 1].getIntY();
            int leftmostX = (int)block.allPosition[0].getIntY();
            int y = (int)block.allPosition[0].getIntX();
            int forwardRange = 0;
            for (int i = rightmostX + 1; i < length; i++ )
            {
                if(value[y, i] == 0)
                {
                    forwardRange++;
                }
                else
                {
                    break;
                }
            }

            int backRange = 0;
            for (int i = leftmostX - 1; i >= 0; i--)
            {
                if (value[y, i] == 0)
                {
                    backRange++;
                }
                else
                {
                    break;
                }
            }

            return new Vector2(backRange, forwardRange);
        }
        else
        {
            int rightmostY = (int)block.allPosition[block.allPosition.Count - 1].getIntX();
            int leftmostY = (int)block.allPosition[0].getIntX();
            int x = (int)block.allPosition[0].getIntY();
            int forwardRange = 0;
            for (int i = rightmostY + 1; i < length; i++)
            {
                if (value[i, x] == 0)
                {
                    forwardRange++;
                }
                else
                {
                    break;
                }
            }

            int backRange = 0;
            for (int i = leftmostY - 1; i >= 0; i--)
            {
                if (value[i, x] == 0)
                {
                    backRange++;
                }
                else
                {
                    break;
                }
            }

            return new Vector2(backRange, forwardRange);
        }
    }

    /// <summary>
    /// The target's last cell; the path to clear starts one column after it.
    /// </summary>
    Vector2 getTargetRight()
    {
        return blocks[0].allPosition[blocks[0].allPosition.Count - 1];
    }

    int getCurrentCost()
    {
        return getAllBlockPosOnPath().Count;
    }

    /// <summary>
    /// Collects every occupied cell in the target's row from the column after its last cell to the
    /// right edge. Example: a target ending at column 2 on a 6-wide board with blocks at columns 3
    /// and 5 gives two cells, so cost is 2.
    /// </summary>
    List<Vector2> getAllBlockPosOnPath()
    {
        List<Vector2> result = new List<Vector2>();
        Vector2 pos = getTargetRight() + Vector2Imp.Right;
        for(int i = pos.getIntY(); i < length; i++)
        {
            if(value[pos.getIntX(), i] != 0)
            {
                result.Add(new Vector2(pos.getIntX(), i));
            }
        }
        return result;
    }

    bool inRange(int value, int start, int end)
    {
        return value >= start && value <= end;
    }

    /// <summary>
    /// Rebuilds the grid from blocks, then refreshes cost and nextClearStepCount; any change to
    /// blocks must be followed by this call. With no blocks it stops after clearing the grid, and
    /// the previous cost and estimate are kept.
    /// </summary>
    int[,] valueBoard()
    {
        //part 1
        for (int i = 0; i < length; i++)
        {
            for (int j = 0; j < length; j++)
            {
                value[i, j] = 0;
            }
        }

        foreach (Block block in blocks)
        {
            foreach (Vector2 position in block.allPosition)
            {
                this.value[position.getIntX(), position.getIntY()] = block.ID;
            }
        }

        if(blocks.Count == 0)
        {
            return this.value;
        }

        //part2
        cost = getCurrentCost();

        //part3
        List<Vector2> allPositions = getAllBlockPosOnPath();
        if (allPositions.Count == 0)
        {
            nextClearStepCount = 0;
        }
        else
        {
            nextClearStepCount = 0;
            // Sums the cheapest estimate for each blocking cell; stepCache is cleared per cell so
            // a cell reached from two separate chains is not taken for a cycle.
            foreach (var pos in allPositions)
            {
                stepCache.Clear();
                int current = getStepCountToMakeCellClear(pos);
                nextClearStepCount += current;
            }
        }

        return this.value;
    }

    /// <summary>
    /// Estimates moves to empty pos: 0 if already empty, -1 if pos was already visited in this
    /// chain. Otherwise the owning block is pushed just far enough forward or back along its axis
    /// to stop covering pos, each direction priced by getBlockMoveStepCount, and the cheaper wins;
    /// a direction that leaves the board (-1) is dropped, and if both leave the board -1 is
    /// returned.
    /// </summary>
    int getStepCountToMakeCellClear(Vector2 pos)
    {
        if(stepCache.Contains(pos))
        {
            //cycle dependency
            return -1;
        }
        stepCache.Add(pos);

        Block block = getBlockByPosition(pos);
        if(block == null)
        {
            return 0;
        }
        int positionIndex = 0;
        for (int i = 0; i < block.allPosition.Count; i++)
        {
            if (block.allPosition[i].getIntX() == pos.getIntX() && block.allPosition[i].getIntY() == pos.getIntY())
            {
                positionIndex = i;
                break;
            }
        }

        Vector2 forwardMove = Vector2.zero;
        Vector2 backMove = Vector2.zero;
        if (block.orientation == Orientation.Horizontal)
        {
            // For the cell at index k of an n-cell block, moving k+1 forward puts the first cell
            // past it and moving k-n back puts the last cell just before it. Example: a block in
            // columns 2-4 with pos in column 3 (k=1, n=3) tries +2 (to columns 4-6) and -2 (to
            // columns 0-2).
            forwardMove = new Vector2(0, positionIndex + 1);
            backMove = new Vector2(0, positionIndex - block.allPosition.Count);
        }
        else
        {
            forwardMove = new Vector2(positionIndex + 1, 0);
            backMove = new Vector2(positionIndex - block.allPosition.Count, 0);
        }

        int forwardStepCount = getBlockMoveStepCount(block, forwardMove);
        int backStepCount = getBlockMoveStepCount(block, backMove);


        if(forwardStepCount == -1)
        {
            return backStepCount;
        }
        if(backStepCount == -1)
        {
            return forwardStepCount;
        }

        return Math.Min(forwardStepCount, backStepCount);
    }

    /// <summary>
    /// Prices one push of block by move: -1 if any destination cell is off the board, otherwise the
    /// move length plus the recursive cost of clearing each destination cell held by another block.
    /// The cells checked are those the block would occupy after the move, and a cycle anywhere
    /// below makes the whole move cost a flat 10.
    /// </summary>
    int getBlockMoveStepCount(Block block, Vector2 move)
    {
        List<Vector2> blockingPositions = new List<Vector2>();
        for(int i = 0; i < block.allPosition.Count; i ++)
        {
            if(!posInBoard(block.allPosition[i] + move))
            {
                return -1;
            }
            Vector2 newPosition = block.allPosition[i] + move;
            int x = newPosition.getIntX();
            int y = newPosition.getIntY();
            int value = this.value[x, y];
            if (value != 0 && value != block.ID)
            {
                blockingPositions.Add(newPosition);
            }
        }

        int stepCount = 0;
        foreach (var position in blockingPositions)
        {
            int current = getStepCountToMakeCellClear(position);
            if (current == -1)
            {
                return 10;
            }
            stepCount += current;
        }

        stepCount += Mathf.RoundToInt(move.magnitude);

        return stepCount;
    }

    /// <summary>
    /// Matches by the ID stored in the grid; an empty cell holds 0, so it matches no block unless
    /// one has ID 0.
    /// </summary>
    Block getBlockByPosition(Vector2 pos)
    {
        foreach (Block block in blocks)
        {
            if(block.ID == value[pos.getIntX(), pos.getIntY()])
            {
                return block;
            }
        }

        return null;
    }

    bool posInBoard(Vector2 pos)
    {
        var x = pos.getIntX();
        var y = pos.getIntY();
        if (!inRange(x, 0, length - 1) || !inRange(y, 0, length - 1))
        {
            return false;
        }
        return true;

    }
    
    /// <summary>
    /// True once no cell to the right of the target in its row is occupied.
    /// </summary>
    public bool isGoal()
    {
        return cost == 0;
    }

    /// <summary>
    /// Counts ancestors by walking the parent chain, so the root gives 0 and each call costs one
    /// step per level.
    /// </summary>
    public int getParentCount()
    {
        Board p = this;
        int result = 0;
        while (p.parent != null)
        {
            p = p.parent;
            result++;
        }
        return result;
    }

    /// <summary>
    /// Scores each board as depth plus estimate and negates the comparison, so the lower score
    /// compares as greater; equal scores are split by cost, also negated. Example: this board at
    /// depth 2 with estimate 3 (score 5) against one scoring 4 returns -1.
    /// </summary>
    public int CompareTo(Board other)
    {
        int remote = getParentCount() + nextClearStepCount;
        int otherRemote = other.getParentCount() + other.nextClearStepCount;

        var result = remote.CompareTo(otherRemote) * -1;
        if(result == 0)
        {
            result = cost.CompareTo(other.cost) * -1;
        }
        return result;
    }

    /// <summary>
    /// Boards are equal when their grids hold the same IDs in every cell; parent, blocks and scores
    /// are ignored, so the solver's explored list treats the same layout reached by different paths
    /// as one.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;

        Board objAsBoard = obj as Board;
        if (objAsBoard == null)
            return false;
        else
            return value.deepEqual(objAsBoard.value);
    }

    /// <summary>
    /// Joining digits without separators lets different grids share a string (cells 1,12 and 11,2
    /// both give 112), but equal grids always hash the same, which is what Equals needs.
    /// </summary>
    public override int GetHashCode()
    {
        var sb = new StringBuilder();
        for (int i = 0; i < length; i++)
            for (int j = 0; j < length; j++)
                sb.Append(value[i, j].ToString());
        return sb.ToString().GetHashCode();
    }

    public bool Equals(Board other)
    {
        if (other == null)
            return false;
        return value.deepEqual(other.value);
    }

    /// <summary>
    /// Logs the parent chain first, so output runs from the root down to this board; each cell is
    /// padded to a fixed width, so ID 3 prints as 03 after two spaces, and the estimate follows
    /// each grid.
    /// </summary>
    public void print()
    {
        if (parent != null)
        {
            parent.print();
        }

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < length; i++)
        {
            for (int j = 0; j < length; j++)
            {
                if(value[i, j] < 10)
                {
                    sb.Append("  0" + value[i, j]);
                }
                else
                {
                    sb.Append("  " + value[i, j]);
                }
                
            }
            sb.Append("\n");
        }
        sb.Append(nextClearStepCount);
        sb.Append("\n");
        LogUtil.Log(sb.ToString());
    }

    /// <summary>
    /// Opens the file in append mode, so each call adds one ASCII line and repeated saves build a
    /// list with one board per line.
    /// </summary>
    public void save(string file = null)
    {
        TextWriter tw = new StreamWriter(file == null ? "Assets/Resources/umlevel.txt" : file, true, Encoding.ASCII);
        tw.Write(toString() + "\n");
        tw.Flush();
        tw.Close();
    }

    /// <summary>
    /// Writes the length, then for each block its orientation (0 horizontal, 1 vertical), first
    /// cell x, first cell y and cell count joined by |, all separated by commas. Example: a 6-wide
    /// board with one horizontal 2-cell block starting at (2, 0) gives 6,0|2|0|2. Block IDs are not
    /// written.
    /// </summary>
    string toString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(length + ",");
        foreach (Block block in blocks)
        {
            sb.Append(block.orientation == Orientation.Horizontal ? "0" : "1");
            sb.Append("|");
            sb.Append(block.allPosition[0].getIntX());
            sb.Append("|");
            sb.Append(block.allPosition[0].getIntY());
            sb.Append("|");
            sb.Append(block.allPosition.Count);
            sb.Append(",");
        }

        // Drops the trailing comma; with no blocks it drops the one after the length, leaving just
        // the length.
        sb.Remove(sb.Length - 1, 1);

        return sb.ToString();
    }

    /// <summary>
    /// Rebuilds blocks in text order with IDs 1, 2 and so on, so the first entry becomes the target
    /// and no block gets 0, the grid's empty value. The grid is built last because valueBoard needs
    /// length and blocks set first.
    /// </summary>
    public static Board fromString(string boardStr)
    {
        string[] items = boardStr.Split(',');
        Board result = new Board();
        result.length = int.Parse(items[0]);
        for(int i = 1; i < items.Length; i++)
        {
            string[] blockRes = items[i].Split('|');
            Orientation o = (blockRes[0] == "0" ? Orientation.Horizontal : Orientation.Vertical);
            Vector2 startPos = new Vector2(int.Parse(blockRes[1]), int.Parse(blockRes[2]));
            int length = int.Parse(blockRes[3]);
            result.blocks.Add(new Block(o, startPos, length, i));
        }

        result.value = new int[result.length, result.length];
        result.valueBoard();
        return result;
    }
}
