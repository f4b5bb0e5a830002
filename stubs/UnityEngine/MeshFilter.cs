// Stand-in for UnityEngine.MeshFilter: holds the mesh a MeshRenderer would draw.
namespace UnityEngine
{
    /// <summary>Holds a mesh; mesh gives this filter its own copy of a shared mesh on first use.</summary>
    public class MeshFilter : Component
    {
        private Mesh m_Mesh;
        // A copy made by Instantiate shares this filter's mesh and makes its own copy on first use.
        [System.NonSerialized] private bool m_OwnsMesh;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set
            {
                m_Mesh = value;
                m_OwnsMesh = false;
            }
        }

        /// <summary>This filter's own mesh: a copy of the shared one made on first read (or a new one).</summary>
        public Mesh mesh
        {
            get
            {
                if (!m_OwnsMesh)
                {
                    m_Mesh = m_Mesh == null ? new Mesh() : m_Mesh.Copy();
                    m_OwnsMesh = true;
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                m_OwnsMesh = true;
            }
        }
    }
}
