// Part of the engine stand-in, for the Blendoku, Tangram and Sudoku code: Mesh (vertices, uv, triangles), MeshFilter
// (whose mesh is the filter's own copy, as Unity instantiates it on first access) and MeshRenderer. Nothing is drawn.
using System;

namespace UnityEngine
{
    public sealed partial class Mesh : Object
    {
        Vector3[] meshVertices = new Vector3[0];
        Vector2[] meshUv = new Vector2[0];
        int[] meshTriangles = new int[0];
        internal MeshFilter owner;

        public Mesh() { }

        internal Mesh Copy()
        {
            var copy = new Mesh();
            copy.name = name;
            copy.meshVertices = (Vector3[])meshVertices.Clone();
            copy.meshUv = (Vector2[])meshUv.Clone();
            copy.meshTriangles = (int[])meshTriangles.Clone();
            return copy;
        }

        /// <summary>A copy of the vertex positions; setting copies them in.</summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])meshVertices.Clone(); }
            set { meshVertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        /// <summary>The first texture coordinates, one per vertex (or none).</summary>
        public Vector2[] uv
        {
            get { return (Vector2[])meshUv.Clone(); }
            set
            {
                Vector2[] v = value ?? new Vector2[0];
                if (v.Length != 0 && v.Length != meshVertices.Length)
                {
                    Debug.LogError("Mesh.uv is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                    return;
                }
                meshUv = (Vector2[])v.Clone();
            }
        }

        /// <summary>Three vertex indices a triangle; refused (with an error) when the count or an index is wrong.</summary>
        public int[] triangles
        {
            get { return (int[])meshTriangles.Clone(); }
            set
            {
                int[] t = value ?? new int[0];
                if (t.Length % 3 != 0)
                {
                    Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                    return;
                }
                foreach (int i in t)
                {
                    if (i < 0 || i >= meshVertices.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + t.Length + ", VertexCount: " + meshVertices.Length);
                        return;
                    }
                }
                meshTriangles = (int[])t.Clone();
            }
        }

        public int vertexCount { get { return meshVertices.Length; } }

        /// <summary>Clears the vertex data and all triangle indices.</summary>
        public void Clear()
        {
            meshVertices = new Vector3[0];
            meshUv = new Vector2[0];
            meshTriangles = new int[0];
        }
    }

    public sealed partial class MeshFilter : Component
    {
        Mesh shared;

        public Mesh sharedMesh { get { return shared; } set { shared = value; } }

        /// <summary>The filter's own mesh: made on first access, a copy of the shared mesh when it belongs to another filter.</summary>
        public Mesh mesh
        {
            get
            {
                if (Object.IsNull(shared))
                {
                    shared = new Mesh();
                    shared.owner = this;
                }
                else if (shared.owner != this)
                {
                    shared = shared.Copy();
                    shared.owner = this;
                }
                return shared;
            }
            set
            {
                shared = value;
                if (!Object.IsNull(value)) value.owner = this;
            }
        }
    }

    public partial class MeshRenderer : Renderer
    {
    }

}
