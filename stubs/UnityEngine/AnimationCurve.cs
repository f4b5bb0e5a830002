// Stand-in for UnityEngine.AnimationCurve: keys evaluated as a cubic Hermite spline, as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keys sorted by time; Evaluate interpolates with each key's tangents (Hermite) and holds the first
    /// and last values outside the keys.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        private List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] _Keys)
        {
            keys = _Keys;
        }

        public Keyframe[] keys
        {
            get { return m_Keys.ToArray(); }
            set
            {
                m_Keys = new List<Keyframe>(value);
                m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length { get { return m_Keys.Count; } }

        public Keyframe this[int _Index] { get { return m_Keys[_Index]; } }

        /// <summary>Inserts a key in time order; returns its index, or -1 when a key has that time.</summary>
        public int AddKey(Keyframe _Key)
        {
            int index = 0;
            while (index < m_Keys.Count && m_Keys[index].time < _Key.time)
            {
                index++;
            }
            if (index < m_Keys.Count && m_Keys[index].time == _Key.time)
            {
                return -1;
            }
            m_Keys.Insert(index, _Key);
            return index;
        }

        /// <summary>
        /// Sets both tangents of a key to a blend of the slopes to its neighbours: weight 0 is their
        /// average, 1 the incoming slope, -1 the outgoing one. An end key takes its one slope.
        /// </summary>
        public void SmoothTangents(int _Index, float _Weight)
        {
            Keyframe key = m_Keys[_Index];
            bool hasPrev = _Index > 0;
            bool hasNext = _Index < m_Keys.Count - 1;
            float slopeIn = hasPrev ? Slope(m_Keys[_Index - 1], key) : 0f;
            float slopeOut = hasNext ? Slope(key, m_Keys[_Index + 1]) : 0f;
            float tangent;
            if (hasPrev && hasNext)
            {
                tangent = (1f + _Weight) * 0.5f * slopeIn + (1f - _Weight) * 0.5f * slopeOut;
            }
            else
            {
                tangent = hasPrev ? slopeIn : slopeOut;
            }
            key.inTangent = tangent;
            key.outTangent = tangent;
            m_Keys[_Index] = key;
        }

        private static float Slope(Keyframe _A, Keyframe _B)
        {
            float dt = _B.time - _A.time;
            return dt == 0f ? 0f : (_B.value - _A.value) / dt;
        }

        /// <summary>The curve's value at a time (0 for a curve without keys).</summary>
        public float Evaluate(float _Time)
        {
            if (m_Keys.Count == 0)
            {
                return 0f;
            }
            if (_Time <= m_Keys[0].time)
            {
                return m_Keys[0].value;
            }
            Keyframe last = m_Keys[m_Keys.Count - 1];
            if (_Time >= last.time)
            {
                return last.value;
            }
            int i = 1;
            while (m_Keys[i].time < _Time)
            {
                i++;
            }
            Keyframe k0 = m_Keys[i - 1];
            Keyframe k1 = m_Keys[i];
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float dt = k1.time - k0.time;
            float t = (_Time - k0.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }
}
