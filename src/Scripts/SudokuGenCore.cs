/*
 * Builds a complete 9x9 Sudoku by placing digits one at a time. Each digit from 1 to 9 is placed
 * once in every 3x3 box, in box order 0 to 8, on a random free cell whose row and column do not
 * already hold that digit. result is the stack of placements. When a box has no legal cell, gen
 * pops placements and retries earlier boxes, skipping cells already tried there. After too many
 * rollbacks into an earlier digit, it restarts from an empty board.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

// 数独完整盘面生成
// 绘制结果一定正确
public class SudokuGenCore
{
    /// <summary>
    /// board is shared by gen, genStatus and checkRule and is reused across calls.
    /// </summary>
    private int[,] board = new int[9, 9];
    private List<Status> result = new List<Status>();
    //记录当前空格 的合法方案
    private List<Status> tempValid = new List<Status>();

    //生成
    public int[,] gen()
    {
        while (true)
        {
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    board[i, j] = 0;
                }
            }
            result.Clear();
            int number = 1;
            // Seed placement: digit 1 in box 0.
            Status info = genStatus(0, 1);
            result.Add(info);
            board[info.pos.row, info.pos.column] = info.number;
            int red = 0;
            bool needLoop = false;
            while (result.Count > 0)
            {
                info = result[result.Count - 1];
                // Next box to fill is the last placement's box plus one; a placement at (4,7) is
                // in box 1*3+2=5, so box 6 comes next.
                int index = (info.pos.row / 3 * 3) + (info.pos.column / 3) + 1;
                // Past box 8, the next digit starts again at box 0; once digit 9 has filled box 8,
                // the board is complete.
                if (index >= 9)
                {
                    if (number == 9) { break; }

                    index = 0;
                    number++;
                }
                Status next = genStatus(index, number);
                if (next == null)
                {
                    // Backtracking: pop the newest placement and try another cell in its box; if
                    // none is left, keep popping further back.
                    while (true)
                    {
                        info = result[result.Count - 1];
                        result.RemoveAt(result.Count - 1);
                        board[info.pos.row, info.pos.column] = 0;
                        // On the first pass this steps index from the next box back to the popped
                        // placement's box; falling below 0 wraps to box 8 of the previous digit.
                        index--;
                        if (index < 0)
                        {
                            index = 8;
                            number--;
                            red++;
                        }
                        // red counts wraps into a previous digit; more than 3 abandons this
                        // attempt and the outer loop restarts on a cleared board.
                        if (red > 3)
                        {
                            needLoop = true;
                            break;
                        }
                        Status status = genStatus(index, number, info.usedCache);
                        if (status != null)
                        {
                            // Carries forward the cells already tried in this box, so later
                            // retries skip them too; the new status already lists its own cell.
                            status.usedCache.AddRange(info.usedCache);
                            board[status.pos.row, status.pos.column] = status.number;
                            result.Add(status);
                            break;
                        }
                    }
                    if (needLoop) { break; }
                }
                else
                {
                    board[next.pos.row, next.pos.column] = next.number;
                    result.Add(next);
                }
            }
            if (needLoop)
            {
                continue;
            }
            else
            {
                return board;
            }
        }
    }

    /// <summary>
    /// Overload with no excluded cells.
    /// </summary>
    private Status genStatus(int flag, int number)
    {
        return genStatus(flag, number, null);
    }
    //获取当前格子 合法的数值
    private Status genStatus(int flag, int number, List<Position> usedCache)
    {
        tempValid.Clear();
        for (int i = 0; i < 9; i++)
        {
            // Maps i = 0..8 to a cell of box flag: box 5 with i = 4 gives row 1+3=4 and column
            // 1+6=7.
            Position pos = new Position(i / 3 + (flag / 3 * 3), i % 3 + (flag % 3 * 3));
            // Contains uses Position.Equals, so cells match by row and column, not by reference.
            if (usedCache != null && usedCache.Count != 0 && usedCache.Contains(pos))
            {
                continue;
            }
            if (board[pos.row, pos.column] == 0 && checkRule(pos, number))
            {
                tempValid.Add(new Status(number, pos));
            }
        }
        int count = tempValid.Count;
        if (count == 0)
        {
            return null;
        }
        else
        {
            // Picks one legal cell uniformly at random.
            return tempValid[UnityEngine.Random.Range(0, count)];
        }
    }

    //检查放置的合法性
    private bool checkRule(Position pos, int number)
    {
        // Only the row and column are checked; the box rule holds because each digit is placed
        // once per box.
        for (int i = 0; i < 9; i++)
        {
            if (board[i, pos.column] == number)
                return false;
            if (board[pos.row, i] == number)
                return false;
        }
        return true;
    }

    /// <summary>
    /// One placement: the digit, its cell, and the cells already tried for this digit in the same
    /// box.
    /// </summary>
    private class Status
    {
        public int number;
        public Position pos;
        public List<Position> usedCache;

        public Status(int number, Position pos)
        {
            this.number = number;
            this.pos = pos;
            usedCache = new List<Position>();
            usedCache.Add(pos);
        }
    }

    public class Position : IEquatable<Position>
    {
        public int row;
        public int column;

        public Position()
        {
        }

        public Position(int line, int column)
        {
            this.row = line;
            this.column = column;
        }

        /// <summary>
        /// Hashes the row and column joined as text; equal positions give equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return (row + string.Empty + column).GetHashCode();
        }

        public bool Equals(Position other)
        {
            if (other == null)
            {
                return false;
            }
            return row.Equals(other.row) && column.Equals(other.column);
        }

        public static float distance(Position a, Position b)
        {
            return Mathf.Sqrt((a.row - b.row) * (a.row - b.row) + (a.column - b.column) * (a.column - b.column));
        }
    }
}
