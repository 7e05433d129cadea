/*
 * Holds a square grid of FillVertex cells and searches for one path from the start vertex that
 * leaves every vertex filled, by depth-first search with backtracking. sovle repeatedly asks
 * getNextVertex for a neighbour, connects to it, and keeps the move only if checkStatus still
 * accepts the remaining unfilled cells; dead ends fall back to the previous vertex. The path found
 * is rebuilt by following head links back from the last vertex. moveCurrent is shared between
 * sovle and checkStatus as the seed of the region search, so checkStatus is meaningful only right
 * after a connect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class FillGraph
{
    /// <summary>
    /// Indexed [row, column] as filled by FillGraphBuilder; length is the side of the square.
    /// </summary>
    public FillVertex[,] allVertex;
    public int length;
    public FillVertex start;
    /// <summary>
    /// Solved path from start to end, set by the editor after drawing or by Build from saved data.
    /// </summary>
    public List<FillVertex> answer;

    /// <summary>
    /// Vertex connected last in sovle, read by checkStatus as the start of its flood fill.
    /// </summary>
    private FillVertex moveCurrent;

    public List<FillVertex> sovle()
    {
        // Clears state left by an earlier solve before searching from start.
        this.reset();

        FillVertex current = start;
        bool result = false;

        float startTime = Time.realtimeSinceStartup;

        // The loop ends either when every vertex is filled or when current becomes null, and the
        // latter gives an empty result.
        while (current != null)
        {
            FillVertex nextVertex = getNextVertex(current);
            if (nextVertex == null)
            {
                if (isComplete())
                {
                    result = true;
                    break;
                }
                else
                {
                    current = current.fallBack();
                }
            }
            else
            {
                // connect returns the vertex to continue from, which becomes both current and
                // moveCurrent.
                current = current.connect(nextVertex);
                moveCurrent = current;

                // A move that leaves the unfilled cells in a shape checkStatus rejects is undone
                // at once.
                if (!checkStatus())
                {
                    current = current.fallBack();
                }
            }
            
        }

        List<FillVertex> result1 = new List<FillVertex>();
        if (!result)
        {
            return result1;
        }
        result1.Add(current);
        // Walks the head links back to start, inserting at the front so the list runs from start
        // to the last vertex; cross vertices give their link through popHead instead of head.
        while (current.head != null)
        {
            if (current is FillVertexCross)
            {
                current = (current as FillVertexCross).popHead();
            }
            else
            {
                current = current.head;
            }

            result1.Insert(0, current);
        }

        //结果显示后要重置图
        this.reset();

        return result1;

    }

    public void reset()
    {
        for (int i = 0; i < length; i++)
        {
            for (int j = 0; j < length; j++)
            {
                allVertex[i, j].reset();
            }
        }
    }

    /// <summary>
    /// Prunes the search in two stages. First it counts unfilled cells with fewer than two
    /// reachable neighbours by both getReachableEdge(true) and isReachableFrom, and three such
    /// cells fail the check. Then it floods from moveCurrent through getReachableEdge(true) and
    /// fails if any unfilled cell was not reached.
    /// </summary>
    private bool checkStatus()
    {
        int errorNum = 0;
        for(int i = 0;i< length; i++)
        {
            for (int j = 0; j < length; j++)
            {
                // regionVisited is cleared for each cell during this scan, before the flood fill
                // below reads it.
                allVertex[i, j].regionVisited = false;
                if (!allVertex[i, j].filled)
                {
                    if (allVertex[i, j].getReachableEdge(true).Count > 1)
                    {
                        continue;
                    }
                    bool isEnd = true;
                    int connectCount = 0;
                    foreach (var item in allVertex[i, j].Edges)
                    {
                        if (allVertex[i, j].isReachableFrom(item))
                        {
                            connectCount++;
                            if (connectCount >= 2)
                            {
                                isEnd = false;
                                break;
                            }
                        }
                    }
                    if (isEnd)
                    {
                        errorNum++;
                        if (errorNum == 3)
                        {
                            return false;
                        }
                    }
                }

            }
            
        }

        // regionNum counts flood fills: the first starts at moveCurrent, and finding any unfilled,
        // unvisited cell afterwards raises it to 2, which means the open cells are split, so the
        // check fails.
        int regionNum = 1;
        FillVertex first = moveCurrent;

        //找起点
        while(true)
        {
            if (first == null)
            {
                bool foundFirst = false;
                for (int i = 0; i < length; i++)
                {
                    for (int j = 0; j < length; j++)
                    {
                        if (!allVertex[i, j].filled && !allVertex[i, j].regionVisited)
                        {
                            first = allVertex[i, j];
                            foundFirst = true;
                            regionNum++;
                            break;
                        }
                    }
                    if (foundFirst) break;
                }
            }

            if(regionNum == 2)
            {
                return false;
            }

            if (first == null) break;

            // Iterative depth-first flood: the top vertex pushes its first unvisited reachable
            // neighbour, or is popped when it has none.
            List<FillVertex> stack = new List<FillVertex>();
            stack.Add(first);
            first.regionVisited = true;
            FillVertex nextVertex = null;
            while (stack.Count != 0)
            {
                FillVertex vertex = stack[stack.Count - 1];
                bool isEnd = false;
                foreach (var item in vertex.getReachableEdge(true))
                {
                    if (!item.regionVisited)
                    {
                        item.regionVisited = true;
                        nextVertex = item;
                        isEnd = true;
                        break;
                    }
                }
                if(!isEnd)
                {
                    nextVertex = null;
                }
                if (nextVertex != null)
                {
                    stack.Add(nextVertex);
                }
                else
                {
                    stack.RemoveAt(stack.Count - 1);
                }
                
            }
            first = null;
        }

        return true;
    }

    static System.Predicate<FillVertex> isCrossPredicate = (FillVertex x) => { return x is FillVertexCross; };
    static System.Predicate<FillVertex> isEndPredicate = (FillVertex x) => { return x.getReachableEdge(false).Count == 1; };


    /// <summary>
    /// Picks the next vertex from getReachableEdge(false): no candidate gives null and a single one
    /// is returned as is. A non-cross vertex with two or more cross candidates gives null, and with
    /// exactly one it goes there. Otherwise a candidate that itself has exactly one reachable edge
    /// is preferred, and failing that the first candidate.
    /// </summary>
    private FillVertex getNextVertex(FillVertex vertex)
    {
        List<FillVertex> connectVertexs = vertex.getReachableEdge(false);
        if (connectVertexs.Count == 0)
        {
            return null;
        }
        else if (connectVertexs.Count == 1)
        {
            return connectVertexs[0];
        }

        int crossNum = 0;
        foreach (var item in connectVertexs)
        {
            if (item is FillVertexCross)
            {
                crossNum++;
            }
        }
        if (!(vertex is FillVertexCross) && crossNum >= 2)
        {
            return null;
        }

        if (!(vertex is FillVertexCross))
        {
            var crossVertext = connectVertexs.Find(isCrossPredicate);
            if (crossVertext != null)
            {
                return crossVertext;
            }
        }

        var endVertex = connectVertexs.Find(isEndPredicate);
        if (endVertex != null)
        {
            return endVertex;
        }


        return connectVertexs[0];
    }

    /// <summary>
    /// True only when every vertex in the grid reports filled.
    /// </summary>
    private bool isComplete()
    {
        for (int i = 0; i < length; i++)
        {
            for (int j = 0; j < length; j++)
            {
                if (!allVertex[i, j].filled)
                {
                    return false;
                }
            }
        }

        return true;
    }
}
