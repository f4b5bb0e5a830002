// Stands in for RootMotion's Final IK as this project's modified copy uses it: FullBodyBipedIK,
// InteractionSystem (driven by the game through UpdateIK and OnUpdate) and InteractionObject with
// its weight curves and multipliers. The effector enum FullBodyBipedEffector stays in the game
// (002_Network/src/RootMotion/FinalIK); the SDK assembly cannot see it, so effectors are taken here
// as System.Enum values. Solving is effector-only: Solve moves each effector's bone (the child
// transform named after the effector, e.g. "LeftHand") toward its interaction target by its weight;
// there is no limb chain.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class FullBodyBipedIK : MonoBehaviour
    {
        /// <summary>
        /// Pulls the effector bones toward the targets the InteractionSystem on this object computed
        /// in its last UpdateIK.
        /// </summary>
        public void Solve()
        {
            InteractionSystem system = GetComponent<InteractionSystem>();
            if (system == null)
            {
                return;
            }
            foreach (InteractionSystem.Interaction interaction in system.Interactions)
            {
                Transform bone = FindBone(transform, interaction.Effector.ToString());
                if (bone == null)
                {
                    continue;
                }
                Transform target = interaction.Object.transform;
                bone.position = Vector3.Lerp(bone.position, target.position, interaction.PositionWeight);
                bone.rotation = Quaternion.Lerp(bone.rotation, target.rotation, interaction.RotationWeight);
            }
        }

        private static Transform FindBone(Transform _Parent, string _Name)
        {
            foreach (Transform child in _Parent)
            {
                Transform found = child.name == _Name ? child : FindBone(child, _Name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class InteractionSystem : MonoBehaviour
    {
        /// <summary>
        /// An effector's running interaction with its weights from the last UpdateIK.
        /// </summary>
        public class Interaction
        {
            public Enum Effector;
            public InteractionObject Object;
            /// <summary>
            /// Seconds the fade-in lasts, from 0 to full weight; 0 starts at full weight.
            /// </summary>
            public float FadeInTime;
            public float Fade;
            public float PositionWeight;
            public float RotationWeight;
        }

        /// <summary>
        /// Fade-in of the interactions started from now on.
        /// </summary>
        public float fadeInTime = 0.3f;

        /// <summary>
        /// Raised at the end of each UpdateIK, once the weights are computed.
        /// </summary>
        public event Action OnUpdate;

        private readonly Dictionary<Enum, Interaction> m_Interactions = new Dictionary<Enum, Interaction>();

        public IEnumerable<Interaction> Interactions
        {
            get { return m_Interactions.Values; }
        }

        /// <summary>
        /// Starts _Object on _Effector; a running interaction is replaced only when _Interrupt is true.
        /// </summary>
        public bool StartInteraction(Enum _Effector, InteractionObject _Object, bool _Interrupt)
        {
            if (!_Interrupt && m_Interactions.ContainsKey(_Effector))
            {
                return false;
            }
            m_Interactions[_Effector] = new Interaction() { Effector = _Effector, Object = _Object, FadeInTime = fadeInTime };
            return true;
        }

        public bool StopInteraction(Enum _Effector)
        {
            return m_Interactions.Remove(_Effector);
        }

        /// <summary>
        /// Samples each interaction's curves at _Time (seconds into the animation) and advances its
        /// fade-in by the frame time, then raises OnUpdate.
        /// </summary>
        public void UpdateIK(float _Time)
        {
            foreach (Interaction interaction in m_Interactions.Values)
            {
                interaction.Fade = interaction.FadeInTime > 0.0f ? Mathf.Clamp01(interaction.Fade + Time.deltaTime / interaction.FadeInTime) : 1.0f;
                float weight = interaction.Object.CommonWeight * interaction.Fade;
                interaction.PositionWeight = weight * interaction.Object.GetValue(InteractionObject.WeightCurve.Type.PositionWeight, _Time);
                interaction.RotationWeight = weight * interaction.Object.GetValue(InteractionObject.WeightCurve.Type.RotationWeight, _Time);
            }
            if (OnUpdate != null)
            {
                OnUpdate();
            }
        }
    }

    public class InteractionObject : MonoBehaviour
    {
        /// <summary>
        /// The weight of one channel of the interaction over the animation's time.
        /// </summary>
        [Serializable]
        public class WeightCurve
        {
            public enum Type
            {
                PositionWeight,
                RotationWeight
            }

            public Type type;
            public AnimationCurve curve;

            public float GetValue(float _Timer)
            {
                return curve.Evaluate(_Timer);
            }
        }

        /// <summary>
        /// Adds the value of the curve of type curve, times multiplier, to the channel result.
        /// </summary>
        [Serializable]
        public class Multiplier
        {
            public WeightCurve.Type curve;
            public float multiplier = 1.0f;
            public WeightCurve.Type result;
        }

        public WeightCurve[] weightCurves = new WeightCurve[0];
        public Multiplier[] multipliers = new Multiplier[0];
        /// <summary>
        /// Scales every channel; the game fades an interaction out by lowering it.
        /// </summary>
        public float CommonWeight = 1.0f;
        public float FadeInTime;
        public bool NormalInterpolation;

        private Dictionary<WeightCurve.Type, WeightCurve> m_Curves;

        /// <summary>
        /// Indexes the curves by type; called again whenever the arrays are replaced.
        /// </summary>
        public void Initiate()
        {
            m_Curves = new Dictionary<WeightCurve.Type, WeightCurve>();
            foreach (WeightCurve weightCurve in weightCurves)
            {
                m_Curves[weightCurve.type] = weightCurve;
            }
        }

        /// <summary>
        /// The channel's curve value at _Timer plus the multiplied curves that feed it; 0 for a
        /// channel with neither.
        /// </summary>
        public float GetValue(WeightCurve.Type _Channel, float _Timer)
        {
            if (m_Curves == null)
            {
                Initiate();
            }
            WeightCurve own;
            float value = m_Curves.TryGetValue(_Channel, out own) ? own.GetValue(_Timer) : 0.0f;
            foreach (Multiplier multiplier in multipliers)
            {
                WeightCurve source;
                if (multiplier.result == _Channel && m_Curves.TryGetValue(multiplier.curve, out source))
                {
                    value += source.GetValue(_Timer) * multiplier.multiplier;
                }
            }
            return value;
        }
    }
}
