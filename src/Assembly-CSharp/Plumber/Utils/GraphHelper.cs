/*
 * Builds the vertex and edge lists for a rows-by-cells grid, numbering each cell row * cells +
 * column. It also filters a drag path down to the steps that are edges of a given graph.
 */
using System.Collections.Generic;
using DataStructures.Graphs;

namespace Plumber
{
    /// <summary>
    /// 网格图: 格子值 = 行 * 列数 + 列, 相邻(上下左右)的格子之间有边
    /// </summary>
    public static class GraphHelper
    {
        public static IList<int> GetVertices(int rows, int cells)
        {
            // Vertices run from 0 to rows*cells-1; zero rows or zero cells gives an empty list.
            var vertices = new List<int>(rows * cells);
            for (int v = 0; v < rows * cells; v++)
            {
                vertices.Add(v);
            }
            return vertices;
        }

        public static IEnumerable<IEdge<int>> GetEdges(int rows, int cells)
        {
            var edges = new List<IEdge<int>>();
            for (int row = 0; row < rows; row++)
            {
                for (int cell = 0; cell < cells; cell++)
                {
                    int v = row * cells + cell;
                    // Each vertex adds only its east and south edge, so each undirected edge
                    // appears once. Example: 2 rows by 3 cells gives 0-1, 0-3, 1-2, 1-4, 2-5, 3-4
                    // and 4-5, seven in all.
                    if (cell + 1 < cells)
                    {
                        edges.Add(new UnweightedEdge<int>(v, v + 1));
                    }
                    if (row + 1 < rows)
                    {
                        edges.Add(new UnweightedEdge<int>(v, v + cells));
                    }
                }
            }
            return edges;
        }

        /// <summary>
        /// 拖动路径上相邻两点在网格中相连的边
        /// </summary>
        public static IEnumerable<KeyValuePair<int, int>> GetEdges(UndirectedDenseGraph<int> baseGraph, List<int> path)
        {
            var edges = new List<KeyValuePair<int, int>>();
            // Starts at 1 so each point pairs with its predecessor; steps between points that
            // baseGraph does not join are dropped, and a path of fewer than two points yields no
            // edges.
            for (int i = 1; i < path.Count; i++)
            {
                if (baseGraph.HasEdge(path[i - 1], path[i]))
                {
                    edges.Add(new KeyValuePair<int, int>(path[i - 1], path[i]));
                }
            }
            return edges;
        }
    }
}
