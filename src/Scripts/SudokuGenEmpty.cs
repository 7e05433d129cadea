/*
 * Turns a complete board into a puzzle by blanking random filled cells one at a time, keeping each
 * blank only if the puzzle still has a single solution. isSingleResult first fills every cell that
 * has exactly one candidate, repeating until none are forced. It then enumerates every combination
 * of the remaining candidates like an odometer and stops as soon as a second valid filling
 * appears.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

//空白盘面生成
public class SudokuGenEmpty
{
    //完整数独
    public SudokuGenEmpty(int[,] Board)
    {
        org = Board;
        time = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// org is the complete board, only read; board is the working puzzle that empty returns.
    /// </summary>
    private int[,] org;
    private int[,] board = new int[9, 9];
    private float time;
    //指定空格数量
    public int[,] empty(int emptyCount)
    {
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                board[i, j] = org[i, j];
            }
        }
        List<SudokuGenCore.Position> canEmpty = new List<SudokuGenCore.Position>();
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                // Only non-zero cells can be blanked.
                if (board[i, j] != 0)
                {
                    canEmpty.Add(new SudokuGenCore.Position(i, j));
                }
            }
        }
        int needCount = emptyCount;
        // Stops when enough blanks are made or every cell has been tried. A rejected cell is not
        // retried, so the result can have fewer blanks than requested.
        while (needCount > 0 && canEmpty.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, canEmpty.Count);
            SudokuGenCore.Position pos = canEmpty[index];
            canEmpty.RemoveAt(index);
            board[pos.row, pos.column] = 0;

            if (isSingleResult())
            {
                needCount--;
            }
            else
            {
                // Restores the answer because this blank would allow more than one solution.
                board[pos.row, pos.column] = org[pos.row, pos.column];
            }
        }
        return board;
    }

    //检查空白盘面 是否只有唯一一个解
    private bool isSingleResult()
    {
        // Works on a copy so the working board is left unchanged by the check.
        int[,] boardTemp = new int[9, 9];
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                boardTemp[i, j] = board[i, j];
            }
        }
        List<SudokuGenCore.Position> poss = new List<SudokuGenCore.Position>();
        List<List<int>> nums = new List<List<int>>();

        // Each pass collects the blanks and their candidates, fills every blank that has a single
        // candidate, and repeats. If no blanks remain, the puzzle is solved uniquely.
        while (true)
        {
            poss.Clear();
            nums.Clear();
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    if (boardTemp[i, j] == 0)
                    {
                        poss.Add(new SudokuGenCore.Position(i, j));
                        nums.Add(getPossibleNumber(i, j, boardTemp));
                    }
                }
            }
            int countTemp = poss.Count;
            bool replace = false;
            // Iterates backwards so RemoveAt does not shift entries that have not been visited
            // yet.
            for (int i = countTemp - 1; i >= 0; i--)
            {
                if (nums[i].Count == 1)
                {
                    replace = true;
                    SudokuGenCore.Position pos2 = poss[i];
                    boardTemp[pos2.row, pos2.column] = nums[i][0];
                    nums.RemoveAt(i);
                    poss.RemoveAt(i);
                }
            }
            if (poss.Count == 0) { return true; }
            if (!replace) { break; }
        }
        // indexs holds the chosen candidate index for each remaining blank, starting at the first
        // candidate.
        int[] indexs = new int[poss.Count];
        for (int i = 0; i < indexs.Length; i++)
        {
            indexs[i] = 0;
        }

        int valid = 0;
        while (true)
        {
            List<int> numberTemps = new List<int>();
            for (int i = 0; i < indexs.Length; i++)
            {
                numberTemps.Add(nums[i][indexs[i]]);
            }
            int[,] boardTempTemp = new int[9, 9];
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    boardTempTemp[i, j] = boardTemp[i, j];
                }
            }
            for (int i = 0; i < poss.Count; i++)
            {
                boardTempTemp[poss[i].row, poss[i].column] = numberTemps[i];
            }
            bool isValid = true;
            for (int i = 0; i < poss.Count; i++)
            {
                // Clears the cell before checking so its own value does not count as a conflict.
                boardTempTemp[poss[i].row, poss[i].column] = 0;
                if (isValidNumber(poss[i].row, poss[i].column, numberTemps[i], boardTempTemp))
                {
                    boardTempTemp[poss[i].row, poss[i].column] = numberTemps[i];
                }
                else
                {
                    isValid = false;
                    break;
                }
            }
            if (isValid)
            {
                valid++;
                // A second valid filling means the solution is not unique.
                if (valid >= 2)
                {
                    return false;
                }
            }
            // When every index is at its last candidate, all combinations have been tried with at
            // most one valid, so the result is unique.
            bool ok = true;
            for (int i = 0; i < indexs.Length; i++)
            {
                if (indexs[i] != nums[i].Count - 1)
                {
                    ok = false;
                    break;
                }
            }
            if (ok)
            {
                return true;
            }
            // Advances indexs like a mixed-radix counter, first position fastest: with candidate
            // counts [2,3] it goes [0,0], [1,0], [0,1], [1,1], [0,2]. The check above ensures some
            // position can still advance before the loop runs past the array.
            for (int i = 0; i < 99999; i++)
            {
                if (indexs[i] < nums[i].Count - 1)
                {
                    indexs[i] = indexs[i] + 1;
                    break;
                }
                else
                {
                    indexs[i] = 0;
                }
            }
        }
    }
    //获取指定位置的格子的 可用数值
    private List<int> getPossibleNumber(int row, int column, int[,] boardTemp)
    {
        // Collects every digit from 1 to 9 that fits the cell under the row, column and box rules.
        List<int> numTemps = new List<int>();
        for (int i = 1; i < 10; i++)
        {
            if (isValidNumber(row, column, i, boardTemp))
            {
                numTemps.Add(i);
            }
        }
        return numTemps;
    }
    //合法性检查
    private bool isValidNumber(int row, int column, int number, int[,] boardTemp)
    {
        for (int i = 0; i < 9; i++)
        {
            if (boardTemp[row, i] == number)
            {
                return false;
            }
            if (boardTemp[i, column] == number)
            {
                return false;
            }
            // Box index of the cell: (4,7) gives 1*3+2=5, and i then walks that box's nine cells.
            int nineIndex = (row / 3 * 3) + (column / 3);
            if (boardTemp[i / 3 + nineIndex / 3 * 3, i % 3 + nineIndex % 3 * 3] == number)
            {
                return false;
            }
        }
        return true;
    }
}
