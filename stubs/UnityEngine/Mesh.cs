// Stand-in for UnityEngine.Mesh: vertex and index data kept as set; bounds are computed from the vertices.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Vertex arrays and per-submesh triangle lists. Arrays are copied in and out, as in Unity;
    /// setting triangles recalculates the bounds.
    /// </summary>
    public class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector2[] m_UV = new Vector2[0];
        private Vector2[] m_UV2 = new Vector2[0];
        private Color[] m_Colors = new Color[0];
        private List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
        private Bounds m_Bounds;

        public Mesh()
        {
        }

        /// <summary>A copy with the same data (for MeshFilter.mesh).</summary>
        internal Mesh Copy()
        {
            Mesh copy = new Mesh();
            copy.name = name + " Instance";
            copy.m_Vertices = m_Vertices;
            copy.m_Normals = m_Normals;
            copy.m_UV = m_UV;
            copy.m_UV2 = m_UV2;
            copy.m_Colors = m_Colors;
            copy.m_SubMeshes = new List<int[]>(m_SubMeshes);
            copy.m_Bounds = m_Bounds;
            return copy;
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = (Vector3[])value.Clone(); }
        }

        public int vertexCount { get { return m_Vertices.Length; } }

        public Vector3[] normals
        {
            get { return (Vector3[])m_Normals.Clone(); }
            // Any array length is accepted here. Unity logs an error and rejects normals, uv, uv2
            // or colors whose length differs from vertexCount.
            set { m_Normals = (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_UV.Clone(); }
            set { m_UV = (Vector2[])value.Clone(); }
        }

        public Vector2[] uv2
        {
            get { return (Vector2[])m_UV2.Clone(); }
            set { m_UV2 = (Vector2[])value.Clone(); }
        }

        public Color[] colors
        {
            get { return (Color[])m_Colors.Clone(); }
            set { m_Colors = (Color[])value.Clone(); }
        }

        /// <summary>The triangles of all submeshes, one after another. Setting makes a single submesh.</summary>
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] sub in m_SubMeshes)
                {
                    all.AddRange(sub);
                }
                return all.ToArray();
            }
            set
            {
                // There is no check that every index is below vertexCount or that the length is a
                // multiple of three. Unity logs an error and rejects such a triangle array.
                m_SubMeshes = new List<int[]> { (int[])value.Clone() };
                RecalculateBounds();
            }
        }

        /// <summary>The number of submeshes; growing adds empty ones, shrinking drops the last.</summary>
        public int subMeshCount
        {
            get { return m_SubMeshes.Count; }
            set
            {
                while (m_SubMeshes.Count < value)
                {
                    m_SubMeshes.Add(new int[0]);
                }
                if (value >= 0 && m_SubMeshes.Count > value)
                {
                    m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value);
                }
            }
        }

        public void SetTriangles(int[] _Triangles, int _Submesh)
        {
            if (_Submesh < 0 || _Submesh >= m_SubMeshes.Count)
            {
                Debug.LogError("Failed setting triangles. Submesh index is out of bounds.");
                return;
            }
            m_SubMeshes[_Submesh] = (int[])_Triangles.Clone();
            RecalculateBounds();
        }

        public Bounds bounds
        {
            get { return m_Bounds; }
            set { m_Bounds = value; }
        }

        /// <summary>Fits the bounds around all vertices.</summary>
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 lo = m_Vertices[0];
            Vector3 hi = m_Vertices[0];
            foreach (Vector3 v in m_Vertices)
            {
                lo = Vector3.Min(lo, v);
                hi = Vector3.Max(hi, v);
            }
            m_Bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
        }

        /// <summary>Removes all vertex data and triangles.</summary>
        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_UV = new Vector2[0];
            m_UV2 = new Vector2[0];
            m_Colors = new Color[0];
            m_SubMeshes = new List<int[]> { new int[0] };
            m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
        }
    }
}
