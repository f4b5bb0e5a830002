// Stand-in for UnityEngine.AudioSource: plays a clip (nothing is heard); the playing state follows Time.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A sound source. After Play/PlayDelayed it counts as playing until Stop, or until the delay plus
    /// the clip's length (at its pitch) has passed on Time.time.
    /// </summary>
    public class AudioSource : Behaviour
    {
        private readonly Dictionary<AudioSourceCurveType, AnimationCurve> m_Curves = new Dictionary<AudioSourceCurveType, AnimationCurve>();
        // A copy made by Instantiate starts stopped.
        [System.NonSerialized] private bool m_Playing;
        [System.NonSerialized] private float m_EndTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;

        public bool isPlaying
        {
            get { return m_Playing && Time.time < m_EndTime; }
        }

        public void SetCustomCurve(AudioSourceCurveType _Type, AnimationCurve _Curve)
        {
            m_Curves[_Type] = _Curve;
        }

        /// <summary>Plays the clip after _Delay seconds.</summary>
        public void PlayDelayed(float _Delay)
        {
            if (clip == null)
            {
                return;
            }
            m_Playing = true;
            float rate = System.Math.Abs(pitch);
            m_EndTime = Time.time + _Delay + (rate > 0f ? clip.length / rate : float.PositiveInfinity);
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }
}
