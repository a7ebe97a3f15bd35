// Stand-in for the Unity engine: the mesh, a holder of vertex data (nothing is drawn).
using System;

namespace UnityEngine
{
    /// <summary>
    /// A mesh: vertices, UVs and triangles, with bounds from its vertices.
    /// </summary>
    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector2[] _uv = new Vector2[0];
        private int[] _triangles = new int[0];

        /// <summary>The filter whose own instance this is (see MeshFilter.mesh), or null for a shared one.</summary>
        internal MeshFilter _instanceOwner;

        /// <summary>
        /// An empty mesh.
        /// </summary>
        public Mesh()
        {
            name = string.Empty;
        }

        /// <summary>A copy of another mesh's data.</summary>
        internal Mesh(Mesh source)
        {
            name = source.name;
            _vertices = (Vector3[])source._vertices.Clone();
            _uv = (Vector2[])source._uv.Clone();
            _triangles = (int[])source._triangles.Clone();
        }

        /// <summary>A copy of the vertex positions; setting it replaces them.</summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set { _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        /// <summary>A copy of the texture coordinates; setting it replaces them.</summary>
        public Vector2[] uv
        {
            get { return (Vector2[])_uv.Clone(); }
            set { _uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        /// <summary>A copy of the triangle indices; setting it replaces them.</summary>
        public int[] triangles
        {
            get { return (int[])_triangles.Clone(); }
            set { _triangles = value == null ? new int[0] : (int[])value.Clone(); }
        }

        /// <summary>The box around the vertices (empty at the origin when there are none).</summary>
        public Bounds bounds
        {
            get
            {
                if (_vertices.Length == 0)
                {
                    return new Bounds(Vector3.zero, Vector3.zero);
                }
                Bounds b = new Bounds(_vertices[0], Vector3.zero);
                for (int i = 1; i < _vertices.Length; i++)
                {
                    b.Encapsulate(_vertices[i]);
                }
                return b;
            }
        }
    }
}
