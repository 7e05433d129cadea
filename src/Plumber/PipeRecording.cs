/*
 * A static store of the puzzle's graphs: each color has an undirected dense graph of the edges
 * piped in that color, and a base graph holds every neighbor edge the maxRow × maxCell grid
 * allows. The vertex, edge and remove mutators raise OnGraphBeforeChanged and then OnGraphChanged
 * around each change, so listeners can capture state before it changes and react after.
 * SetBaseDirectedDenseGraph should run first, since GetGraph sizes new color graphs from
 * VerticesCount. End points and completed paths are kept alongside; Clear resets these per-color
 * stores but keeps the base graph and grid sizes.
 */
using DataStructures.Graphs;

namespace Plumber
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using UnityEngine;

    /// <summary>
    /// A vertex tagged with its color and pipe type; ToString prints only the vertex, so path text
    /// reads like "3-&gt;4-&gt;9".
    /// </summary>
    public class PathNode
    {
        public int Value;
        public EColor eColor;
        public EPipeType ePipeType;
        public PathNode(EColor _eColor, int _value, EPipeType _ePipeType)
        {
            this.eColor = _eColor;
            this.Value = _value;
            this.ePipeType = _ePipeType;
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }

    public class PipeRecording : MonoBehaviour
    {
        /// <summary>
        /// Set by SetBaseDirectedDenseGraph as rows times cells; a 4 × 5 grid gives 20.
        /// </summary>
        public static int VerticesCount = 0;
        public static int MaxRow = 0;
        public static int MaxCell = 0;

        /// <summary>
        /// Raised before a mutation and OnGraphChanged after it, both with the color being changed.
        /// </summary>
        public static Action<EColor> OnGraphBeforeChanged;
        public static Action<EColor> OnGraphChanged;



        /// <summary>
        /// Filled lazily by GetGraph, one graph per color.
        /// </summary>
        public static Dictionary<EColor, UndirectedDenseGraph<int>> dictionaryColorGraph = new Dictionary<EColor, UndirectedDenseGraph<int>>();
        //记录已完成的路径，避免重复
        public static Dictionary<EColor, List<List<PathNode>>> dictionaryColorPaths = new Dictionary<EColor, List<List<PathNode>>>();
        /// <summary>
        /// Recorded end points across all colors; GetEndPointsDirections filters them by color and
        /// pipe type.
        /// </summary>
        public static List<PathNode> pathEndPoints = new List<PathNode>();

        /// <summary>
        /// Every edge the grid allows, built by SetBaseDirectedDenseGraph and consulted by
        /// ValidEdge.
        /// </summary>
        public static UndirectedDenseGraph<int> baseDirectedDenseGraph;


        /// <summary>
        /// The null check lets the event fire safely when nobody has subscribed.
        /// </summary>
        public static void CallGraphChanged(EColor color)
        {
            if (OnGraphChanged != null) OnGraphChanged(color);
        }

        public static void CallGraphBeforeChanged(EColor color)
        {
            if (OnGraphBeforeChanged != null) OnGraphBeforeChanged(color);
        }


        /// <summary>
        /// Creates and caches the color's graph on first request; its capacity is whatever
        /// VerticesCount holds at that moment.
        /// </summary>
        public static UndirectedDenseGraph<int> GetGraph(EColor eColor)
        {
            UndirectedDenseGraph<int> udGraph;
            if (!dictionaryColorGraph.TryGetValue(eColor, out udGraph))
            {
                udGraph = new UndirectedDenseGraph<int>((uint)VerticesCount);
                dictionaryColorGraph[eColor] = udGraph;
            }
            return udGraph;
        }

        public static bool ContainsVertext(EColor eColor, int vertext)
        {
            var udgraph = GetGraph(eColor);
            var has = udgraph.HasVertex(vertext);
            return has;
        }

        /// <summary>
        /// Both events fire whether or not the vertex was actually added.
        /// </summary>
        public static bool AddVertex(EColor eColor, int vertex)
        {
            PipeRecording.CallGraphBeforeChanged(eColor);
            var udgraph = GetGraph(eColor);
            var result = udgraph.AddVertex(vertex);
            PipeRecording.CallGraphChanged(eColor);
            return result;
        }


        public static bool RemoveVertext(EColor eColor, int vertex)
        {
            PipeRecording.CallGraphBeforeChanged(eColor);
            var udgraph = GetGraph(eColor);
            var result = udgraph.RemoveVertex(vertex);
            PipeRecording.CallGraphChanged(eColor);
            return result;
        }

        public static bool AddEdge(EColor eColor, int source, int destination)
        {
            PipeRecording.CallGraphBeforeChanged(eColor);
            var udgraph = GetGraph(eColor);
            // An existing edge returns false here, after OnGraphBeforeChanged has fired but
            // without OnGraphChanged.
            if (udgraph.HasEdge(source, destination))
            {
                return false;
            }

            var result = udgraph.AddEdge(source, destination);
            PipeRecording.CallGraphChanged(eColor);
            return result;
        }

        /// <summary>
        /// Checks the base grid graph, not any color graph, so it tells only whether the two
        /// vertices are grid neighbors.
        /// </summary>
        public static bool ValidEdge(int source, int destination)
        {
            var weightDirectedGraph = PipeRecording.baseDirectedDenseGraph;
            var has = weightDirectedGraph.HasEdge(source, destination);
            return has;
        }

        public static bool HasEdge(EColor eColor, int source, int destination)
        {
            return GetGraph(eColor).HasEdge(source, destination);
        }

        public static bool RemoveEdge(EColor eColor, int source, int destination)
        {
            PipeRecording.CallGraphBeforeChanged(eColor);
            var udgraph = GetGraph(eColor);
            var result = udgraph.RemoveEdge(source, destination);
            PipeRecording.CallGraphChanged(eColor);
            return result;
        }

        /// <summary>
        /// 返回连接数不少于2个的节点及其方向
        /// </summary>
        /// <param name="eColor"></param>
        /// <returns></returns>
        public static Dictionary<int, List<EDirection>> GetGreaterTwo(EColor eColor)
        {
            var udgraph = GetGraph(eColor);
            // A null vertex list asks Utils.GenDirecions for directions without a vertex filter.
            Dictionary<int, List<EDirection>> dic = Utils.GenDirecions(udgraph, MaxRow, MaxCell, null);
            List<int> keys = new List<int>();
            foreach (var item in dic)
            {
                // A vertex with only Up is dropped, while one with Up and Left is kept; keys are
                // collected first because a dictionary can't change while it is being enumerated.
                if (item.Value.Count < 2)
                {
                    keys.Add(item.Key);
                }
            }
            keys.ForEach(v =>
            {
                dic.Remove(v);
            });
            return dic;
        }

        public static Dictionary<int, List<EDirection>> GetEndPointsDirections(EColor eColor, EPipeType ePipeType)
        {
            var udgraph = PipeRecording.GetGraph(eColor);
            List<int> vertices = new List<int>();
            // Collects the vertex numbers of end points matching this color and type, used as the
            // filter for GenDirecions.
            PipeRecording.pathEndPoints.FindAll(s => s.ePipeType == ePipeType && s.eColor == eColor).ForEach(s =>
            {
                vertices.Add(s.Value);
            });
            return Utils.GenDirecions(udgraph, MaxRow, MaxCell, vertices);
        }

        public static string GetReadableString(EColor eColor)
        {
            var udgraph = GetGraph(eColor);
            return udgraph.ToReadable();
        }

        /// <summary>
        /// Creates an empty path list for the color if none exists and returns an empty string when
        /// there are no paths; otherwise each path is one line of vertices joined by "-&gt;", e.g.
        /// "1-&gt;2-&gt;7".
        /// </summary>
        public static string GetPathReadableString(EColor eColor)
        {
            List<List<PathNode>> paths = null;
            if (!dictionaryColorPaths.TryGetValue(eColor, out paths))
            {
                paths = new List<List<PathNode>>();
                dictionaryColorPaths[eColor] = paths;
            }
            if (paths.Count <= 0)
            {
                return string.Empty;
            }

            StringBuilder path = new StringBuilder();
            if (paths.Count > 0)
            {
                for (int i = 0; i < paths.Count; i++)
                {
                    for (int j = 0; j < paths[i].Count; j++)
                    {
                        path.Append(paths[i][j]);
                        if (j < paths[i].Count - 1)
                        {
                            path.Append("->");
                        }
                    }
                    path.Append(Environment.NewLine);
                }
            }
            return path.ToString();
        }

        /// <summary>
        /// Grid sizes, the base graph and event subscribers are left as they are.
        /// </summary>
        public static void Clear()
        {
            pathEndPoints.Clear();
            dictionaryColorGraph.Clear();
            dictionaryColorPaths.Clear();
        }

        public static void SetBaseDirectedDenseGraph(int maxRow, int maxCell)
        {
            MaxRow = maxRow;
            MaxCell = maxCell;
            // A 3-row, 4-cell grid gives 12 vertices.
            VerticesCount = maxRow * maxCell;
            var weightDirectedGraph = new UndirectedDenseGraph<int>((uint)VerticesCount);
            //添加节点
            var verticesList = GraphHelper.GetVertices(maxRow, maxCell);
            weightDirectedGraph.AddVertices(verticesList);
            //添加无向边
            var edgesList = GraphHelper.GetEdges(maxRow, maxCell);
            // Each edge from GraphHelper is added once; the graph is undirected, so one call links
            // both directions.
            foreach (var edge in edgesList)
            {
                weightDirectedGraph.AddEdge(edge.Source, edge.Destination);
            }
            PipeRecording.baseDirectedDenseGraph = weightDirectedGraph;
        }

    }
}
