/*
 * Turns a timed sequence of transform matrices into a legacy AnimationClip that drives local
 * position and rotation. GetMoveClip splits each matrix into seven per-channel time/value arrays
 * and passes each one through SmoothCurve. It binds the resulting curves to Transform properties
 * on the clip's root object and then corrects quaternion sign flips. Rotation channels get flat
 * zero tangents, position channels get smoothed tangents, and Y can optionally stay flat at its
 * ends. LerpCurve builds a two-key straight line and is not called by GetMoveClip.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationClipUtil
{
    ///<summary>Builds animation.</summary>
    public static AnimationClip GetMoveClip(KeyValuePair<float, Matrix4x4>[] _Points, bool _FlatY = false)
    {
        AnimationClip clip = new AnimationClip();
        // Unity only applies SetCurve at runtime to legacy clips, so the flag must be set before
        // the curves are added.
        clip.legacy = true;

        KeyValuePair<float, float>[] posX = new KeyValuePair<float, float>[_Points.Length];
        KeyValuePair<float, float>[] posY = new KeyValuePair<float, float>[_Points.Length];
        KeyValuePair<float, float>[] posZ = new KeyValuePair<float, float>[_Points.Length];

        KeyValuePair<float, float>[] rotX = new KeyValuePair<float, float>[_Points.Length];
        KeyValuePair<float, float>[] rotY = new KeyValuePair<float, float>[_Points.Length];
        KeyValuePair<float, float>[] rotZ = new KeyValuePair<float, float>[_Points.Length];
        KeyValuePair<float, float>[] rotW = new KeyValuePair<float, float>[_Points.Length];

        // Each point's key is the keyframe time and its matrix supplies the pose, so every channel
        // array shares the same times index by index.
        for (int i = 0; i < _Points.Length; i++)
        {
            Vector3 localPos = _Points[i].Value.GetPosition();
            Quaternion localRot = _Points[i].Value.GetRotation();

            posX[i] = new KeyValuePair<float, float>(_Points[i].Key, localPos.x);
            posY[i] = new KeyValuePair<float, float>(_Points[i].Key, localPos.y);
            posZ[i] = new KeyValuePair<float, float>(_Points[i].Key, localPos.z);

            rotX[i] = new KeyValuePair<float, float>(_Points[i].Key, localRot.x);
            rotY[i] = new KeyValuePair<float, float>(_Points[i].Key, localRot.y);
            rotZ[i] = new KeyValuePair<float, float>(_Points[i].Key, localRot.z);
            rotW[i] = new KeyValuePair<float, float>(_Points[i].Key, localRot.w);
        }

        AnimationCurve curvePosX = SmoothCurve(posX);
        AnimationCurve curvePosY = SmoothCurve(posY, _FlatAll: false, _FlatEdges: _FlatY);
        AnimationCurve curvePosZ = SmoothCurve(posZ);

        // Zero tangents on every quaternion component make each key an ease-in/ease-out stop
        // rather than letting components overshoot between keys.
        AnimationCurve curveRotX = SmoothCurve(rotX, _FlatAll: true);
        AnimationCurve curveRotY = SmoothCurve(rotY, _FlatAll: true);
        AnimationCurve curveRotZ = SmoothCurve(rotZ, _FlatAll: true);
        AnimationCurve curveRotW = SmoothCurve(rotW, _FlatAll: true);

        clip.SetCurve("", typeof(Transform), "m_LocalPosition.x", curvePosX);
        clip.SetCurve("", typeof(Transform), "m_LocalPosition.y", curvePosY);
        clip.SetCurve("", typeof(Transform), "m_LocalPosition.z", curvePosZ);

        clip.SetCurve("", typeof(Transform), "m_LocalRotation.x", curveRotX);
        clip.SetCurve("", typeof(Transform), "m_LocalRotation.y", curveRotY);
        clip.SetCurve("", typeof(Transform), "m_LocalRotation.z", curveRotZ);
        clip.SetCurve("", typeof(Transform), "m_LocalRotation.w", curveRotW);

        // A quaternion q and its negation -q are the same rotation, so this call flips keys where
        // needed to keep consecutive keys in the same hemisphere and stop interpolation taking the
        // long way round.
        clip.EnsureQuaternionContinuity();

        return clip;
    }

    ///<summary>Builds a smoothed curve using the given array of time / value pairs.</summary>
    private static AnimationCurve SmoothCurve(KeyValuePair<float, float>[] _TimeValuePairs, bool _FlatAll = false, bool _FlatEdges = false)
    {
        AnimationCurve curve = new AnimationCurve();

        for (int i = 0; i < _TimeValuePairs.Length; i++)
        {
            // With four pairs and only _FlatEdges set, keys 0 and 3 are flat and keys 1 and 2 are
            // smoothed.
            bool flat = _FlatAll || (_FlatEdges && (i == 0 || i == _TimeValuePairs.Length - 1));

            Keyframe key;

            if (flat)
            {
                key = new Keyframe(_TimeValuePairs[i].Key, _TimeValuePairs[i].Value, 0f, 0f);
            }
            else
            {
                key = new Keyframe(_TimeValuePairs[i].Key, _TimeValuePairs[i].Value);
            }

            if (!flat)
            {
                key.tangentMode = 1;
            }

            curve.AddKey(key);
        }

        if (!_FlatAll)
        {
            // Smoothes the curve by averaging tangents from neighbouring keyframes.
            for (int i = 0; i < curve.length; i++)
            {
                // Edge keys are skipped when _FlatEdges is set so that the zero tangents given to
                // them earlier survive smoothing.
                if (!_FlatEdges || (i != 0 && i != _TimeValuePairs.Length - 1))
                {
                    curve.SmoothTangents(i, 0f);
                }
            }
        }

        return curve;
    }

    ///<summary>Builds a linear curve with a value at 0 = _Src, and at _Length = _Dst</summary>
    private static AnimationCurve LerpCurve(float _Src, float _Dst, float _Length, bool _Flat = false)
    {
        // For example, _Src 2, _Dst 6 and _Length 4 give a slope of 1; a zero length gives slope 0
        // so nothing is divided by zero.
        float tangent = Mathf.Approximately(0f, _Length) ? 0f : (_Dst - _Src) / _Length;

        if (_Flat)
        {
            tangent = 0f;
        }

        Keyframe keyZero = new Keyframe(0f, _Src, tangent, tangent);
        Keyframe keyOne = new Keyframe(_Length, _Dst, tangent, tangent);
        AnimationCurve curve = new AnimationCurve(new Keyframe[] { keyZero, keyOne });

        return curve;
    }
}
