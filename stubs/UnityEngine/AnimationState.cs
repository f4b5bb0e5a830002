// Stand-in for UnityEngine.AnimationState: one clip of an Animation component and its play time.
namespace UnityEngine
{
    /// <summary>
    /// A named clip of an Animation. While it plays, its time runs with Time.time; it stops at the
    /// clip's end (Unity's default "Once" wrap mode), and its time returns to 0.
    /// </summary>
    [System.Serializable]
    public class AnimationState : TrackedReference
    {
        private float m_Time;
        private float m_LastUpdate;
        private bool m_Enabled;
        /// <summary>Set when the state reached its end; the end pose is still to be sampled.</summary>
        internal bool m_EndReached;

        internal AnimationState(string _Name, AnimationClip _Clip)
        {
            name = _Name;
            clip = _Clip;
        }

        public string name { get; private set; }
        public AnimationClip clip { get; private set; }
        public float length { get { return clip.length; } }

        /// <summary>Seconds into the clip.</summary>
        public float time
        {
            get
            {
                Advance();
                return m_Time;
            }
            set
            {
                Advance();
                m_Time = value;
            }
        }

        /// <summary>Whether the state plays.</summary>
        public bool enabled
        {
            get
            {
                Advance();
                return m_Enabled;
            }
            set
            {
                Advance();
                m_Enabled = value;
            }
        }

        /// <summary>Moves a playing state's time on to Time.time; at the end it stops and rewinds.</summary>
        private void Advance()
        {
            float now = Time.time;
            if (m_Enabled)
            {
                m_Time += now - m_LastUpdate;
                if (m_Time >= length)
                {
                    m_Enabled = false;
                    m_Time = 0f;
                    m_EndReached = true;
                }
            }
            m_LastUpdate = now;
        }
    }
}
