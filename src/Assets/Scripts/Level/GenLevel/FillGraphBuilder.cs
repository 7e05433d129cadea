/*
 * Serializable description of a puzzle grid, used to create a FillGraph and to store one as JSON.
 * Cells are named by row-major index, row * length + column; the lists hold the indices of
 * blocked, cross and hole cells and of the solved path, and start is the start index. Build turns
 * the description into linked vertices with their grid edges and hole pairs, and toString does the
 * reverse through JsonUtility.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FillGraphBuilder
{
    /// <summary>
    /// Side of the square grid; indices run from 0 to length * length - 1.
    /// </summary>
    public int length;
    /// <summary>
    /// Index of the start cell, or -1 while the editor has none chosen.
    /// </summary>
    public int start;

    /// <summary>
    /// A cell listed in more than one of these lists is typed by the first match in the order
    /// unfill, cross, hole.
    /// </summary>
    public List<int> unfill = new List<int>();
    public List<int> cross = new List<int>();
    public List<int> hole = new List<int>();
    /// <summary>
    /// Solved path as indices, from start to end.
    /// </summary>
    public List<int> answer = new List<int>();

    /// <summary>
    /// Parses JSON in the form toString writes and builds the graph from it.
    /// </summary>
    public static FillGraph Build(string value)
    {
        FillGraphBuilder builder = JsonUtility.FromJson<FillGraphBuilder>(value);
        return Build(builder);
    }

    public static FillGraph Build(FillGraphBuilder builder)
    {
        FillGraph graph = new FillGraph();
        graph.length = builder.length;
        graph.allVertex = new FillVertex[builder.length, builder.length];

        for (int i = 0; i < builder.length; i++)
        {
            for (int j = 0; j < builder.length; j++)
            {
                // Row-major index: with length 5, index 17 is row 3, column 2.
                int index = i * builder.length + j;
                if (builder.unfill.Contains(index))
                {
                    graph.allVertex[i, j] = new FillVertexBlock();
                }
                else if (builder.cross.Contains(index))
                {
                    graph.allVertex[i, j] = new FillVertexCross();
                }
                else if (builder.hole.Contains(index))
                {
                    graph.allVertex[i, j] = new FillVertexHole();
                }
                else
                {
                    graph.allVertex[i, j] = new FillVertex();
                }

                graph.allVertex[i, j].position = new Vector2(i, j);
                if (index == builder.start)
                {
                    graph.allVertex[i, j].isStart = true;
                    graph.start = graph.allVertex[i, j];
                }
            }
        }

        // Second pass links each non-block vertex to those of its up, right, down and left
        // neighbours that exist; blocks get no edges, though their neighbours still list them.
        for (int i = 0; i < builder.length; i++)
        {
            for (int j = 0; j < builder.length; j++)
            {
                if (graph.allVertex[i, j] is FillVertexBlock)
                {
                    continue;
                }
                if (i > 0)
                {
                    graph.allVertex[i, j].Edges.Add(graph.allVertex[i - 1, j]);
                }
                if (j < builder.length - 1)
                {
                    graph.allVertex[i, j].Edges.Add(graph.allVertex[i, j + 1]);
                }
                if (i < builder.length - 1)
                {
                    graph.allVertex[i, j].Edges.Add(graph.allVertex[i + 1, j]);
                }
                if (j > 0)
                {
                    graph.allVertex[i, j].Edges.Add(graph.allVertex[i, j - 1]);
                }
            }
        }

        // Consecutive hole entries are paired and linked both ways; a trailing unpaired entry is
        // left without a target.
        for (int i = 0; i < builder.hole.Count - 1; i += 2)
        {
            int x1 = builder.hole[i] / builder.length;
            int y1 = builder.hole[i] % builder.length;
            int x2 = builder.hole[i + 1] / builder.length;
            int y2 = builder.hole[i + 1] % builder.length;
            (graph.allVertex[x1, y1] as FillVertexHole).targetHole = graph.allVertex[x2, y2] as FillVertexHole;
            (graph.allVertex[x2, y2] as FillVertexHole).targetHole = graph.allVertex[x1, y1] as FillVertexHole;

        }

        // Each saved answer index is mapped back to its vertex.
        if (builder.answer != null)
        {
            graph.answer = new List<FillVertex>();
            foreach (var item in builder.answer)
            {
                int x = item / builder.length;
                int y = item % builder.length;
                graph.answer.Add(graph.allVertex[x, y]);
            }
        }

        return graph;

    }

    /// <summary>
    /// Rebuilds a builder from the graph by vertex type and returns it as JSON.
    /// </summary>
    public static string toString(FillGraph graph)
    {
        FillGraphBuilder builder = new FillGraphBuilder();
        builder.length = graph.length;
        builder.unfill = new List<int>();
        builder.cross = new List<int>();
        builder.hole = new List<int>();
        builder.answer = new List<int>();

        for (int i = 0; i < graph.length; i++)
        {
            for (int j = 0; j < graph.length; j++)
            {
                int index = i * graph.length + j;
                if (graph.allVertex[i, j] is FillVertexBlock)
                {
                    builder.unfill.Add(index);
                }
                else if (graph.allVertex[i, j] is FillVertexCross)
                {
                    builder.cross.Add(index);
                }
                else if (graph.allVertex[i, j] is FillVertexHole && !builder.hole.Contains(index))
                {
                    // A hole adds itself and its target together, and the Contains check keeps the
                    // target from being added again when the scan reaches it, so pairs stay
                    // consecutive as Build reads them.
                    builder.hole.Add(index);

                    FillVertexHole target = (graph.allVertex[i, j] as FillVertexHole).targetHole;
                    int index2 = target.position.getIntX() * graph.length + target.position.getIntY();
                    builder.hole.Add(index2);
                }

                if (graph.allVertex[i, j].isStart)
                {
                    builder.start = index;
                }
            }
        }

        if (graph.answer != null)
        {
            foreach (var item in graph.answer)
            {
                builder.answer.Add(item.position.getIntX() * graph.length + item.position.getIntY());
            }
        }

        return JsonUtility.ToJson(builder);
    }

}
