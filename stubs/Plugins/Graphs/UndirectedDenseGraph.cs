// Stand-in for C-Sharp-Algorithms' graphs (DataStructures.Graphs): IGraph, IEdge and UndirectedDenseGraph, an undirected
// graph kept as an adjacency matrix over vertex slots that grows past its initial capacity.
using System;
using System.Collections.Generic;
using System.Text;

namespace DataStructures.Graphs
{
    public interface IEdge<TVertex>
    {
        TVertex Source { get; }
        TVertex Destination { get; }
    }

    public class UnweightedEdge<TVertex> : IEdge<TVertex>
    {
        public UnweightedEdge(TVertex source, TVertex destination)
        {
            Source = source;
            Destination = destination;
        }

        public TVertex Source { get; private set; }
        public TVertex Destination { get; private set; }
    }

    public interface IGraph<T>
    {
        int VerticesCount { get; }
        IEnumerable<T> Vertices { get; }
        IEnumerable<IEdge<T>> Edges { get; }
        bool AddVertex(T vertex);
        bool HasVertex(T vertex);
        bool AddEdge(T source, T destination);
        bool HasEdge(T source, T destination);
    }

    public class UndirectedDenseGraph<T> : IGraph<T>
    {
        readonly List<T> slots = new List<T>();
        readonly List<bool> used = new List<bool>();
        readonly Dictionary<T, int> slotOf = new Dictionary<T, int>();
        bool[,] adjacency;

        public UndirectedDenseGraph(uint capacity = 10)
        {
            adjacency = new bool[Math.Max(1, capacity), Math.Max(1, capacity)];
        }

        public int VerticesCount { get { return slotOf.Count; } }

        public IEnumerable<T> Vertices
        {
            get
            {
                for (int i = 0; i < slots.Count; i++) if (used[i]) yield return slots[i];
            }
        }

        /// <summary>Each edge once, from the earlier vertex to the later one.</summary>
        public IEnumerable<IEdge<T>> Edges
        {
            get
            {
                for (int i = 0; i < slots.Count; i++)
                    for (int j = i + 1; j < slots.Count; j++)
                        if (used[i] && used[j] && adjacency[i, j]) yield return new UnweightedEdge<T>(slots[i], slots[j]);
            }
        }

        public bool HasVertex(T vertex)
        {
            return slotOf.ContainsKey(vertex);
        }

        public bool AddVertex(T vertex)
        {
            if (slotOf.ContainsKey(vertex)) return false;
            int slot = used.IndexOf(false);
            if (slot < 0)
            {
                slot = slots.Count;
                slots.Add(vertex);
                used.Add(true);
                Grow(slots.Count);
            }
            else
            {
                slots[slot] = vertex;
                used[slot] = true;
            }
            slotOf[vertex] = slot;
            return true;
        }

        public void AddVertices(IEnumerable<T> collection)
        {
            foreach (T v in collection) AddVertex(v);
        }

        public bool RemoveVertex(T vertex)
        {
            int slot;
            if (!slotOf.TryGetValue(vertex, out slot)) return false;
            for (int i = 0; i < slots.Count; i++) adjacency[slot, i] = adjacency[i, slot] = false;
            used[slot] = false;
            slots[slot] = default(T);
            slotOf.Remove(vertex);
            return true;
        }

        public bool HasEdge(T source, T destination)
        {
            int a, b;
            return slotOf.TryGetValue(source, out a) && slotOf.TryGetValue(destination, out b) && adjacency[a, b];
        }

        public bool AddEdge(T source, T destination)
        {
            int a, b;
            if (!slotOf.TryGetValue(source, out a) || !slotOf.TryGetValue(destination, out b) || adjacency[a, b]) return false;
            adjacency[a, b] = adjacency[b, a] = true;
            return true;
        }

        public bool RemoveEdge(T source, T destination)
        {
            int a, b;
            if (!slotOf.TryGetValue(source, out a) || !slotOf.TryGetValue(destination, out b) || !adjacency[a, b]) return false;
            adjacency[a, b] = adjacency[b, a] = false;
            return true;
        }

        /// <summary>One line per vertex: the vertex, then its neighbours.</summary>
        public string ToReadable()
        {
            var sb = new StringBuilder();
            for (int i = 0; i < slots.Count; i++)
            {
                if (!used[i]) continue;
                sb.Append(slots[i]).Append(':');
                string sep = " ";
                for (int j = 0; j < slots.Count; j++)
                {
                    if (!used[j] || !adjacency[i, j]) continue;
                    sb.Append(sep).Append(slots[j]);
                    sep = ", ";
                }
                sb.AppendLine();
            }
            return sb.ToString();
        }

        void Grow(int needed)
        {
            int size = adjacency.GetLength(0);
            if (needed <= size) return;
            int next = Math.Max(needed, size * 2);
            var grown = new bool[next, next];
            for (int i = 0; i < size; i++)
                for (int j = 0; j < size; j++) grown[i, j] = adjacency[i, j];
            adjacency = grown;
        }
    }
}
