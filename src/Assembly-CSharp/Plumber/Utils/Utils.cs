/*
 * Lists, for each vertex, the directions of the neighbors it shares an edge with, working out
 * neighbors from the row * cells + column numbering.
 */
using System.Collections.Generic;
using DataStructures.Graphs;

namespace Plumber
{
    public static class Utils
    {
        /// <summary>
        /// 各格子连出的边的方向 (西东北南的顺序), 只含有边的格子; vertices 为空时取图中所有格子
        /// </summary>
        public static Dictionary<int, List<EDirection>> GenDirecions(UndirectedDenseGraph<int> graph, int rows, int cells, List<int> vertices)
        {
            var result = new Dictionary<int, List<EDirection>>();
            // Vertices missing from the graph, and repeats, are skipped.
            IEnumerable<int> source = vertices != null ? vertices : new List<int>(graph.Vertices);
            foreach (int v in source)
            {
                if (!graph.HasVertex(v) || result.ContainsKey(v)) continue;
                // With cells = 4, vertex 6 is row 1, column 2, so West is 5, East 7, North 2 and
                // South 10.
                int row = v / cells;
                int cell = v % cells;
                var directions = new List<EDirection>();
                // The bounds test comes first so that, for example, v - 1 at column 0 is never
                // read as the previous row's last cell.
                if (cell - 1 >= 0 && graph.HasEdge(v, v - 1)) directions.Add(EDirection.West);
                if (cell + 1 < cells && graph.HasEdge(v, v + 1)) directions.Add(EDirection.East);
                if (row - 1 >= 0 && graph.HasEdge(v, v - cells)) directions.Add(EDirection.North);
                if (row + 1 < rows && graph.HasEdge(v, v + cells)) directions.Add(EDirection.South);
                if (directions.Count > 0)
                {
                    result[v] = directions;
                }
            }
            return result;
        }
    }
}
