/*
 * Holds one grid vertex and a map from each direction to the neighboring vertex.
 */
using System.Collections.Generic;

namespace Plumber
{
    /// <summary>
    /// 格子及其各方向的相邻格子
    /// </summary>
    public class Position
    {
        public int Vertex;
        public Dictionary<EDirection, int> diretion2v = new Dictionary<EDirection, int>();

        public Position(int vertex)
        {
            Vertex = vertex;
        }

        public void AddValue(EDirection direction, int vertex)
        {
            // Assigns through the indexer, so adding the same direction twice keeps the last
            // vertex instead of throwing.
            diretion2v[direction] = vertex;
        }
    }
}
