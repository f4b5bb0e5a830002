// Stand-in for UnityEngine.Rect: an axis-aligned rectangle (x, y, width, height) with Unity's edge rules.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A rectangle given by its position (x, y) and size. Setting xMin/yMin moves that edge and keeps the
    /// opposite edge; setting xMax/yMax changes the size; Contains includes xMin/yMin and excludes xMax/yMax.
    /// </summary>
    public struct Rect : IEquatable<Rect>
    {
        /// <summary>
        /// The four fields hold a position and a size that may be negative. Every edge property is
        /// derived from them, and the min setters rewrite the size so that the opposite edge stays
        /// where it was.
        /// </summary>
        private float m_XMin;
        private float m_YMin;
        private float m_Width;
        private float m_Height;

        public Rect(float _X, float _Y, float _Width, float _Height)
        {
            m_XMin = _X;
            m_YMin = _Y;
            m_Width = _Width;
            m_Height = _Height;
        }

        public Rect(Vector2 _Position, Vector2 _Size)
        {
            m_XMin = _Position.x;
            m_YMin = _Position.y;
            m_Width = _Size.x;
            m_Height = _Size.y;
        }

        public Rect(Rect _Source)
        {
            this = _Source;
        }

        public static Rect MinMaxRect(float _XMin, float _YMin, float _XMax, float _YMax)
        {
            return new Rect(_XMin, _YMin, _XMax - _XMin, _YMax - _YMin);
        }

        public float x { get { return m_XMin; } set { m_XMin = value; } }
        public float y { get { return m_YMin; } set { m_YMin = value; } }
        public float width { get { return m_Width; } set { m_Width = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }

        public Vector2 position
        {
            get { return new Vector2(m_XMin, m_YMin); }
            set { m_XMin = value.x; m_YMin = value.y; }
        }

        public Vector2 size
        {
            get { return new Vector2(m_Width, m_Height); }
            set { m_Width = value.x; m_Height = value.y; }
        }

        /// <summary>The centre; setting it moves the rectangle and keeps its size.</summary>
        public Vector2 center
        {
            get { return new Vector2(m_XMin + m_Width / 2f, m_YMin + m_Height / 2f); }
            set { m_XMin = value.x - m_Width / 2f; m_YMin = value.y - m_Height / 2f; }
        }

        public Vector2 min
        {
            get { return new Vector2(xMin, yMin); }
            set { xMin = value.x; yMin = value.y; }
        }

        public Vector2 max
        {
            get { return new Vector2(xMax, yMax); }
            set { xMax = value.x; yMax = value.y; }
        }

        public float xMin
        {
            // With a negative width this getter gives the smaller edge and xMax the larger: x 10
            // and width -4 give xMin 6 and xMax 10. So Contains and Overlaps here accept an
            // inverted rectangle. Unity's xMin returns x and its xMax returns x + width as stored
            // (10 and 6), so there such a rectangle contains nothing unless Contains is asked to
            // allow inversion.
            get { return Math.Min(m_XMin, m_XMin + m_Width); }
            set
            {
                float oldXMax = xMax;
                m_XMin = value;
                m_Width = oldXMax - m_XMin;
            }
        }

        public float yMin
        {
            get { return Math.Min(m_YMin, m_YMin + m_Height); }
            set
            {
                float oldYMax = yMax;
                m_YMin = value;
                m_Height = oldYMax - m_YMin;
            }
        }

        public float xMax
        {
            get { return Math.Max(m_XMin, m_XMin + m_Width); }
            set { m_Width = value - m_XMin; }
        }

        public float yMax
        {
            get { return Math.Max(m_YMin, m_YMin + m_Height); }
            set { m_Height = value - m_YMin; }
        }

        /// <summary>True when the point lies inside; the min edges are in, the max edges out.</summary>
        public bool Contains(Vector2 _Point)
        {
            return _Point.x >= xMin && _Point.x < xMax && _Point.y >= yMin && _Point.y < yMax;
        }

        public bool Contains(Vector3 _Point)
        {
            return Contains(new Vector2(_Point.x, _Point.y));
        }

        /// <summary>True when the two rectangles share some area.</summary>
        public bool Overlaps(Rect _Other)
        {
            return _Other.xMax > xMin && _Other.xMin < xMax && _Other.yMax > yMin && _Other.yMin < yMax;
        }

        public static bool operator ==(Rect _A, Rect _B)
        {
            return _A.m_XMin == _B.m_XMin && _A.m_YMin == _B.m_YMin && _A.m_Width == _B.m_Width && _A.m_Height == _B.m_Height;
        }

        public static bool operator !=(Rect _A, Rect _B) { return !(_A == _B); }

        public bool Equals(Rect _Other) { return m_XMin.Equals(_Other.m_XMin) && m_YMin.Equals(_Other.m_YMin) && m_Width.Equals(_Other.m_Width) && m_Height.Equals(_Other.m_Height); }
        public override bool Equals(object _Other) { return _Other is Rect && Equals((Rect)_Other); }
        public override int GetHashCode() { return m_XMin.GetHashCode() ^ (m_Width.GetHashCode() << 2) ^ (m_YMin.GetHashCode() >> 2) ^ (m_Height.GetHashCode() >> 1); }
        public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_XMin, m_YMin, m_Width, m_Height); }
    }
}
