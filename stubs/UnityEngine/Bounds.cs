// Stand-in for UnityEngine.Bounds: an axis-aligned box given by centre and size.
namespace UnityEngine
{
    /// <summary>An axis-aligned bounding box.</summary>
    public struct Bounds
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 _Center, Vector3 _Size)
        {
            m_Center = _Center;
            m_Extents = _Size * 0.5f;
        }

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
        public Vector3 min { get { return m_Center - m_Extents; } }
        public Vector3 max { get { return m_Center + m_Extents; } }

        /// <summary>Grows the box so it holds the point.</summary>
        public void Encapsulate(Vector3 _Point)
        {
            Vector3 lo = Vector3.Min(min, _Point);
            Vector3 hi = Vector3.Max(max, _Point);
            m_Center = (lo + hi) * 0.5f;
            m_Extents = (hi - lo) * 0.5f;
        }

        public override string ToString() { return string.Format("Center: {0}, Extents: {1}", m_Center, m_Extents); }
    }
}
