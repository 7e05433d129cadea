/*
 * Models a sliding block as its ordered list of cell coordinates, built from a start cell, a
 * length and an orientation. A move shifts every cell by the same delta. Equality and hashing use
 * the ID alone, so a clone or a moved block equals the original.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 华容道（Unblock Me）棋盘上的一个滑块，坐标为 (行, 列)
/// 水平的滑块从起点向右（列增加）延伸，垂直的滑块从起点向下（行增加）延伸
/// </summary>
public class Block
{
    public int ID;
    public Orientation orientation;
    public List<Vector2> allPosition = new List<Vector2>();

    public Block(Orientation o, Vector2 startPos, int length, int id)
    {
        orientation = o;
        ID = id;
        Vector2 step = o == Orientation.Horizontal ? Vector2Imp.Right : Vector2Imp.Down;
        for (int i = 0; i < length; i++)
        {
            // Cell i is startPos plus i steps, so allPosition[0] is always the start cell, which
            // clone relies on.
            allPosition.Add(startPos + step * i);
        }
    }

    public Block clone()
    {
        // Rebuilds from the first cell, the cell count and the orientation, giving a new list with
        // the same ID.
        return new Block(orientation, allPosition[0], allPosition.Count, ID);
    }

    public void move(Vector2 delta)
    {
        for (int i = 0; i < allPosition.Count; i++)
        {
            allPosition[i] += delta;
        }
    }

    //水平的滑块只能在行内移动，垂直的滑块只能在列内移动
    public bool isMoveDirectionValid(Vector2 move)
    {
        if (orientation == Orientation.Horizontal)
        {
            // A horizontal block accepts a move only when its rounded first component is zero, a
            // vertical one only when the second is; the other component is not checked, so (0,2)
            // is valid for a horizontal block.
            return move.getIntX() == 0;
        }
        return move.getIntY() == 0;
    }

    public override bool Equals(object obj)
    {
        Block other = obj as Block;
        // Only the ID is compared, so blocks at different positions with the same ID are equal;
        // GetHashCode returns the same ID to stay consistent.
        return other != null && other.ID == ID;
    }

    public override int GetHashCode()
    {
        return ID;
    }
}
