// Stand-in for UnityEngine.AnimationClip: curves bound to Transform properties and events; SampleAnimation
// poses a GameObject from them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Curves bound to (path, component type, property). SampleAnimation applies the Transform bindings
    /// "m_LocalPosition.x/y/z", "m_LocalRotation.x/y/z/w" and "m_LocalScale.x/y/z"; length is the last
    /// key time.
    /// </summary>
    public class AnimationClip : Motion
    {
        private class Binding
        {
            public string Path;
            public Type Type;
            public string Property;
            public AnimationCurve Curve;
        }

        private List<Binding> m_Bindings = new List<Binding>();
        private List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public AnimationEvent[] events
        {
            get { return m_Events.ToArray(); }
            set { m_Events = new List<AnimationEvent>(value); }
        }

        public void AddEvent(AnimationEvent _Event)
        {
            m_Events.Add(_Event);
        }

        /// <summary>
        /// Calls on _Go's scripts the events from _From up to _To seconds (and one at the clip's end
        /// once _To reaches it).
        /// </summary>
        internal void FireEvents(GameObject _Go, float _From, float _To)
        {
            float end = length;
            foreach (AnimationEvent animationEvent in m_Events.ToArray())
            {
                if (animationEvent.time >= _From && (animationEvent.time < _To || (_To >= end && _From < end && animationEvent.time <= end)))
                {
                    _Go.SendMessage(animationEvent.functionName);
                }
            }
        }

        /// <summary>Whether the clip is for the legacy Animation component.</summary>
        public bool legacy { get; set; }

        /// <summary>Seconds from 0 to the last key of any curve.</summary>
        public float length
        {
            get
            {
                float end = 0f;
                foreach (Binding binding in m_Bindings)
                {
                    if (binding.Curve.length > 0)
                    {
                        end = Math.Max(end, binding.Curve[binding.Curve.length - 1].time);
                    }
                }
                return end;
            }
        }

        /// <summary>Binds a curve to a property; a null curve removes the binding.</summary>
        public void SetCurve(string _RelativePath, Type _Type, string _PropertyName, AnimationCurve _Curve)
        {
            m_Bindings.RemoveAll(b => b.Path == _RelativePath && b.Type == _Type && b.Property == _PropertyName);
            if (_Curve != null)
            {
                m_Bindings.Add(new Binding { Path = _RelativePath, Type = _Type, Property = _PropertyName, Curve = _Curve });
            }
        }

        /// <summary>
        /// Flips the sign of rotation keys where needed so neighbouring quaternions lie in the same
        /// half-space (q and -q are the same rotation), so interpolation takes the short way.
        /// </summary>
        public void EnsureQuaternionContinuity()
        {
            foreach (string path in Paths())
            {
                AnimationCurve[] c = { Find(path, "m_LocalRotation.x"), Find(path, "m_LocalRotation.y"), Find(path, "m_LocalRotation.z"), Find(path, "m_LocalRotation.w") };
                if (c[0] == null || c[1] == null || c[2] == null || c[3] == null || c[0].length != c[1].length || c[0].length != c[2].length || c[0].length != c[3].length)
                {
                    continue;
                }
                Keyframe[][] keys = { c[0].keys, c[1].keys, c[2].keys, c[3].keys };
                for (int i = 1; i < keys[0].Length; i++)
                {
                    float dot = 0f;
                    for (int k = 0; k < 4; k++)
                    {
                        dot += keys[k][i - 1].value * keys[k][i].value;
                    }
                    if (dot < 0f)
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            keys[k][i].value = -keys[k][i].value;
                            keys[k][i].inTangent = -keys[k][i].inTangent;
                            keys[k][i].outTangent = -keys[k][i].outTangent;
                        }
                    }
                }
                for (int k = 0; k < 4; k++)
                {
                    c[k].keys = keys[k];
                }
            }
        }

        /// <summary>Poses _Go (and the children the bindings name) as the clip is at _Time.</summary>
        public void SampleAnimation(GameObject _Go, float _Time)
        {
            foreach (string path in Paths())
            {
                Transform target = path.Length == 0 ? _Go.transform : _Go.transform.Find(path);
                if (target == null)
                {
                    continue;
                }
                Vector3 value = target.localPosition;
                if (Sample(path, "m_LocalPosition", ref value, _Time))
                {
                    target.localPosition = value;
                }
                value = target.localScale;
                if (Sample(path, "m_LocalScale", ref value, _Time))
                {
                    target.localScale = value;
                }
                Quaternion rotation = target.localRotation;
                Vector4 q = new Vector4(rotation.x, rotation.y, rotation.z, rotation.w);
                bool rotated = false;
                string[] parts = { "x", "y", "z", "w" };
                for (int k = 0; k < 4; k++)
                {
                    AnimationCurve curve = Find(path, "m_LocalRotation." + parts[k]);
                    if (curve != null)
                    {
                        q[k] = curve.Evaluate(_Time);
                        rotated = true;
                    }
                }
                if (rotated)
                {
                    float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
                    if (m > 0f)
                    {
                        target.localRotation = new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
                    }
                }
            }
        }

        /// <summary>Sets the components of _Value that have curves; false when none has.</summary>
        private bool Sample(string _Path, string _Property, ref Vector3 _Value, float _Time)
        {
            bool found = false;
            string[] parts = { "x", "y", "z" };
            for (int k = 0; k < 3; k++)
            {
                AnimationCurve curve = Find(_Path, _Property + "." + parts[k]);
                if (curve != null)
                {
                    _Value[k] = curve.Evaluate(_Time);
                    found = true;
                }
            }
            return found;
        }

        private AnimationCurve Find(string _Path, string _Property)
        {
            Binding binding = m_Bindings.Find(b => b.Path == _Path && b.Type == typeof(Transform) && b.Property == _Property);
            return binding != null ? binding.Curve : null;
        }

        private List<string> Paths()
        {
            List<string> paths = new List<string>();
            foreach (Binding binding in m_Bindings)
            {
                if (binding.Type == typeof(Transform) && !paths.Contains(binding.Path))
                {
                    paths.Add(binding.Path);
                }
            }
            return paths;
        }
    }
}
