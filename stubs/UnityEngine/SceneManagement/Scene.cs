// Stand-in for UnityEngine.SceneManagement.Scene: a handle to a loaded (or requested) scene, by name.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string m_Name;

        internal Scene(string _Name)
        {
            m_Name = _Name;
        }

        public string name
        {
            get { return m_Name; }
        }

        /// <summary>
        /// True for a scene that is loaded now.
        /// </summary>
        public bool isLoaded
        {
            get { return m_Name != null && SceneManager.IsLoaded(m_Name); }
        }

        public bool IsValid()
        {
            return m_Name != null;
        }

        public static bool operator ==(Scene _Lhs, Scene _Rhs)
        {
            return _Lhs.m_Name == _Rhs.m_Name;
        }

        public static bool operator !=(Scene _Lhs, Scene _Rhs)
        {
            return _Lhs.m_Name != _Rhs.m_Name;
        }

        public override bool Equals(object _Other)
        {
            return _Other is Scene && ((Scene)_Other).m_Name == m_Name;
        }

        public override int GetHashCode()
        {
            return m_Name == null ? 0 : m_Name.GetHashCode();
        }
    }
}
