// Stand-in for UnityEngine.AnimatorStateInfo: what an Animator layer is playing.
namespace UnityEngine
{
    /// <summary>A snapshot of an Animator layer's state.</summary>
    public struct AnimatorStateInfo
    {
        private readonly string m_Name;
        private readonly float m_NormalizedTime;
        private readonly float m_Length;

        public AnimatorStateInfo(string _Name, float _NormalizedTime, float _Length)
        {
            m_Name = _Name;
            m_NormalizedTime = _NormalizedTime;
            m_Length = _Length;
        }

        /// <summary>Hash of the state's name (0 when no state).</summary>
        public int fullPathHash { get { return m_Name == null ? 0 : Animator.StringToHash(m_Name); } }
        /// <summary>Time in the state, in loops of its length.</summary>
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }

        public bool IsName(string _Name)
        {
            return m_Name != null && (m_Name == _Name || m_Name.EndsWith("." + _Name) || _Name.EndsWith("." + m_Name));
        }
    }
}
