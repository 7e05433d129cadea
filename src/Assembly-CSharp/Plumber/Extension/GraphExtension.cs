/*
 * Extension helpers for integer vertex sequences and for an IGraph<int> laid out as a grid.
 * Contains and Count walk a sequence linearly. GetPosition numbers grid cells row by row and finds
 * each cell's four neighbours among the graph's vertices. On request it adds missing vertices and
 * edges to the passed graph in place, or keeps only the neighbours that an existing edge joins.
 */
using DataStructures.Graphs;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Plumber
{
    public static class GraphExtension
    {
        /// <summary>
        /// Linear scan that stops at the first match; an empty sequence gives false.
        /// </summary>
        public static bool Contains(this IEnumerable<int> ables, int v)
        {
            foreach (var item in ables)
            {
                if (item == v)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Enumerates the whole sequence once to count it; an empty sequence gives 0.
        /// </summary>
        public static int Count(this IEnumerable<int> ables)
        {
            int index = 0;
            foreach (var item in ables)
            {
                index = index + 1;
            }
            return index;
        }

        /// <summary>
        /// Returns one Position for each cell that has at least one neighbouring vertex, so cells
        /// with no neighbour vertex are skipped. The current cell itself need not be a vertex
        /// unless addVertex is set.
        /// </summary>
        public static List<Position> GetPosition(this IGraph<int> G, IEnumerable<int> useVertices, int maxRow, int maxCell, bool validEdge = false, bool addVertex = false, bool addEdges = false)
        {
            var result = new List<Position>(G.VerticesCount);
            for (int row = 0; row < maxRow; row++)
            {
                for (int cell = 0; cell < maxCell; cell++)
                {
                    // Row-major numbering: with maxCell 4, row 1 cell 2 gives 6, with right
                    // neighbour 7, left 5, up 2, and down 10 when row 2 exists.
                    int value = row * maxCell + cell;
                    if (addVertex && !G.HasVertex(value))
                    {
                        G.AddVertex(value);
                    }

                    // A neighbour off the grid is marked -1, so the last cell of a row never links
                    // to the first cell of the next row.
                    int rNext = cell + 1 < maxCell ? row * maxCell + cell + 1 : -1;
                    int dNext = row + 1 < maxRow ? (row + 1) * maxCell + cell : -1;
                    int lNext = cell - 1 >= 0 ? row * maxCell + cell - 1 : -1;
                    int uNext = row - 1 >= 0 ? (row - 1) * maxCell + cell : -1;

                    Queue<EDirection> directions = new Queue<EDirection>();
                    Queue<int> nextValues = new Queue<int>();

                    // Neighbours are queued in the fixed order West, East, North, South, and the
                    // two queues stay paired by index.
                    if (G.HasVertex(lNext))
                    {
                        directions.Enqueue(EDirection.West);
                        nextValues.Enqueue(lNext);
                    }
                    if (G.HasVertex(rNext))
                    {
                        directions.Enqueue(EDirection.East);
                        nextValues.Enqueue(rNext);
                    }
                    if (G.HasVertex(uNext))
                    {
                        directions.Enqueue(EDirection.North);
                        nextValues.Enqueue(uNext);
                    }
                    if (G.HasVertex(dNext))
                    {
                        directions.Enqueue(EDirection.South);
                        nextValues.Enqueue(dNext);
                    }

                    if (directions.Count > 0)
                    {
                        Position position = null;
                        while (directions.Count > 0)
                        {
                            if (position == null)
                            {
                                position = new Position(value);
                            }
                            var teddd = directions.Dequeue();
                            var ttt = nextValues.Dequeue();

                            if (addVertex && !G.HasVertex(ttt))
                            {
                                G.AddVertex(ttt);
                            }
                            if (addEdges && !G.HasEdge(value, ttt))
                            {
                                G.AddEdge(value, ttt);
                            }

                            var valid = true;
                            // With validEdge, only neighbours joined by an edge from this cell
                            // keep a direction entry; the Position is still added even if every
                            // entry is filtered out.
                            if (validEdge)
                            {
                                valid = G.HasEdge(value, ttt);
                            }

                            if (valid)
                            {
                                position.AddValue(teddd, ttt);
                            }
                        }

                        result.Add(position);
                    }
                }
            }
            return result;
        }
    }

}
