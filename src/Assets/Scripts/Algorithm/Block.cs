using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Escape (Unblock Me) 棋盘上的一个方块: 从起点沿朝向占 length 个格子, 只能沿朝向移动.
/// 位置 x 为行, y 为列.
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
        Vector2 step = o == Orientation.Horizontal ? new Vector2(0, 1) : new Vector2(1, 0);
        for (int i = 0; i < length; i++)
        {
            allPosition.Add(startPos + step * i);
        }
    }

    private Block()
    {
    }

    public Block clone()
    {
        var result = new Block();
        result.ID = ID;
        result.orientation = orientation;
        result.allPosition = new List<Vector2>(allPosition);
        return result;
    }

    //所有格子一起平移
    public void move(Vector2 move)
    {
        for (int i = 0; i < allPosition.Count; i++)
        {
            allPosition[i] += move;
        }
    }

    //横向方块只能左右(y)移动, 纵向方块只能上下(x)移动
    public bool isMoveDirectionValid(Vector2 move)
    {
        if (orientation == Orientation.Horizontal)
        {
            return move.x == 0 && move.y != 0;
        }
        return move.y == 0 && move.x != 0;
    }

    public override bool Equals(object obj)
    {
        Block other = obj as Block;
        return other != null && other.ID == ID;
    }

    public override int GetHashCode()
    {
        return ID;
    }
}
