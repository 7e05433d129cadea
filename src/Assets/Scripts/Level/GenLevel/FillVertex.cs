/*
 * Models the cells of a one-stroke fill puzzle for a backtracking path search. The search moves
 * forward with connect and backs up with fallBack. Each cell keeps its predecessor, its successor,
 * whether it is filled, and the neighbours already tried during the current visit, so a dead end
 * is never retried from the same cell. reset returns every cell to its starting state before a new
 * search. The subclasses change how a cell may be entered: blocks can't be entered, crosses are
 * crossed twice in a straight line on perpendicular axes, and holes jump to their paired hole.
 * getReachableEdge(true) ignores the path and serves region checks, which look only at filled
 * state.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 一笔填满的格子，position 为 (行, 列)
/// 求解时路径从起点出发，connect 走到下一个格子，fallBack 退回上一个格子
/// </summary>
public class FillVertex
{
    public Vector2 position;
    public bool isStart;
    //相邻的格子，顺序为 上(i-1,j) 右(i,j+1) 下(i+1,j) 左(i,j-1)
    public List<FillVertex> Edges = new List<FillVertex>();
    //路径上的前一个格子
    public FillVertex head;
    /// <summary>
    /// True once the path covers the cell. A cross only becomes filled on its second pass.
    /// </summary>
    public bool filled;
    public bool regionVisited;

    //这次经过时已经试过的下一个格子
    protected List<FillVertex> triedEdges = new List<FillVertex>();
    //路径上的后一个格子，为空时是路径的末端
    protected FillVertex next;

    public virtual void reset()
    {
        // The start cell begins filled, so the path can never enter it again. Every other cell
        // begins open.
        filled = isStart;
        head = null;
        next = null;
        triedEdges.Clear();
        regionVisited = false;
    }

    /// <summary>
    /// forRegion 为 true：没填的相邻格子（检查区域连通）
    /// forRegion 为 false：求解时这次经过还没试过的、可以走进去的下一个格子
    /// </summary>
    public virtual List<FillVertex> getReachableEdge(bool forRegion)
    {
        List<FillVertex> result = new List<FillVertex>();
        foreach (var item in Edges)
        {
            // Example: for a region check, an unfilled neighbour counts even if it was already
            // tried, while a block (always filled) is left out. During solving, the neighbour's
            // own entry rule and this visit's tried list decide.
            if (forRegion ? !item.filled : (item.canEnterFrom(this) && !triedEdges.Contains(item)))
            {
                result.Add(item);
            }
        }
        return result;
    }

    //这个格子能否和相邻的格子连起来：相邻的格子没填，或者是路径的末端
    public bool isReachableFrom(FillVertex neighbour)
    {
        // This check must come first: a block is filled and has no next cell, so the test below
        // would otherwise accept it.
        if (neighbour is FillVertexBlock)
        {
            return false;
        }
        return !neighbour.filled || neighbour.next == null;
    }

    //从 from 能否走进这个格子
    public virtual bool canEnterFrom(FillVertex from)
    {
        // In the base rule, any unfilled cell can be entered from any side.
        return !filled;
    }

    //走到下一个格子，返回新的当前格子
    public FillVertex connect(FillVertex nextVertex)
    {
        // The step is recorded as tried before entering. After the search falls back here from
        // nextVertex, this visit will not offer that same neighbour again.
        triedEdges.Add(nextVertex);
        next = nextVertex;
        nextVertex.enter(this);
        return nextVertex;
    }

    //退出这个格子，返回路径上的前一个格子，起点返回 null
    public FillVertex fallBack()
    {
        // The predecessor is read before leave() clears it. Clearing prev.next then makes prev the
        // end of the path again.
        FillVertex prev = head;
        leave();
        if (prev != null)
        {
            prev.next = null;
        }
        return prev;
    }

    protected virtual void enter(FillVertex from)
    {
        head = from;
        filled = true;
        next = null;
        // A fresh visit starts with nothing tried, so all neighbours can be attempted again.
        triedEdges.Clear();
    }

    protected virtual void leave()
    {
        head = null;
        filled = false;
        next = null;
        triedEdges.Clear();
    }

    public override string ToString()
    {
        return string.Format("{0}({1},{2})", GetType().Name, position.getIntX(), position.getIntY());
    }
}

//不用填的格子
public class FillVertexBlock : FillVertex
{
    public FillVertexBlock()
    {
        filled = true;
    }

    public override void reset()
    {
        base.reset();
        // base.reset sets filled to isStart, so a block has to be marked filled again.
        filled = true;
    }

    public override bool canEnterFrom(FillVertex from)
    {
        return false;
    }
}

//交叉的格子：横竖各经过一次，直线穿过，经过两次才算填满
public class FillVertexCross : FillVertex
{
    //每次经过时的前一个格子
    private List<FillVertex> heads = new List<FillVertex>();

    public override void reset()
    {
        base.reset();
        heads.Clear();
    }

    public override bool canEnterFrom(FillVertex from)
    {
        if (heads.Count == 0)
        {
            return true;
        }
        // Example: for a cross at (2,3), if the first pass came from (1,3), which is vertical, the
        // second pass must come from (2,2) or (2,4).
        return heads.Count == 1 && isVertical(from) != isVertical(heads[0]);
    }

    public override List<FillVertex> getReachableEdge(bool forRegion)
    {
        // Region checks use plain neighbour rules, and so does a cross that has no predecessor
        // yet. Inside the path, the only exit is the cell straight across.
        if (forRegion || head == null)
        {
            return base.getReachableEdge(forRegion);
        }
        List<FillVertex> result = new List<FillVertex>();
        FillVertex exit = getStraightEdge(head);
        if (exit != null && exit.canEnterFrom(this) && !triedEdges.Contains(exit))
        {
            result.Add(exit);
        }
        return result;
    }

    //取出最后一次经过时的前一个格子，用于从终点回溯路径
    public FillVertex popHead()
    {
        // Needs at least one recorded pass. The head moves back to the predecessor of the pass
        // before it, or to null.
        FillVertex result = heads[heads.Count - 1];
        heads.RemoveAt(heads.Count - 1);
        head = heads.Count > 0 ? heads[heads.Count - 1] : null;
        return result;
    }

    protected override void enter(FillVertex from)
    {
        base.enter(from);
        heads.Add(from);
        // After a single pass the cell stays unfilled, so region checks still count it as needing
        // another pass.
        filled = heads.Count >= 2;
    }

    protected override void leave()
    {
        base.leave();
        heads.RemoveAt(heads.Count - 1);
        // If the first pass remains, this restores it: its head, its straight exit as next, and
        // that exit marked tried, because that pass has already continued through it.
        if (heads.Count > 0)
        {
            //回到第一次经过的状态：已经从对面穿出去了
            head = heads[heads.Count - 1];
            next = getStraightEdge(head);
            triedEdges.Add(next);
        }
    }

    private bool isVertical(FillVertex from)
    {
        return from.position.getIntY() == position.getIntY();
    }

    //从 from 进来直线穿出去的格子
    private FillVertex getStraightEdge(FillVertex from)
    {
        // The target is the position mirrored through this cell. Example: for the cross at (2,3)
        // entered from (1,3), the target is (3,3). It is null when no neighbour sits there, as at
        // a border.
        Vector2 target = position * 2 - from.position;
        return Edges.Find(item => item.position.getIntX() == target.getIntX() && item.position.getIntY() == target.getIntY());
    }
}

//虫洞：走进一个虫洞就从配对的虫洞出来
public class FillVertexHole : FillVertex
{
    public FillVertexHole targetHole;

    public override List<FillVertex> getReachableEdge(bool forRegion)
    {
        // Plain neighbour rules apply when there is no pair. They also apply when the path has
        // just come out of the paired hole, so it carries on to adjacent cells.
        if (targetHole == null || (!forRegion && head == targetHole))
        {
            return base.getReachableEdge(forRegion);
        }
        List<FillVertex> result;
        if (forRegion)
        {
            result = base.getReachableEdge(true);
            // For region checks, the paired hole joins the region while it is unfilled.
            if (!targetHole.filled)
            {
                result.Add(targetHole);
            }
            return result;
        }
        //从相邻的格子走进虫洞，只能从配对的虫洞出去
        result = new List<FillVertex>();
        // A path that entered from a neighbour can only leave through the paired hole, and only if
        // that hole's entry rule allows it.
        if (targetHole.canEnterFrom(this) && !triedEdges.Contains(targetHole))
        {
            result.Add(targetHole);
        }
        return result;
    }
}
