/*
 * Frame-driven tweens for Unity coroutines. Each one writes the start value, then once per frame
 * writes a blend of start and target by elapsed time over duration, and finally writes the target
 * exactly. Elapsed time comes from Time.deltaTime, so the tweens follow scaled game time, and the
 * caller starts them with StartCoroutine.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public static class Coroutines
{
    public static IEnumerator ScaleLerp(Transform _Transform, Vector3 _Actial, Vector3 _Target, float _Duration)
    {
        _Transform.localScale = _Actial;
        var t = 0.0f;
        // With duration 0.5 and 0.2 s frames, the fraction runs 0, 0.4, 0.8; then t reaches 0.6
        // and the loop exits. A zero or negative duration skips the loop and snaps straight to the
        // target.
        while (t < _Duration)
        {
            var v = Vector3.Lerp(_Actial, _Target, t / _Duration);
            _Transform.localScale = v;
            yield return null;
            t += Time.deltaTime;
        }
        _Transform.localScale = _Target;
    }

    public static IEnumerator ScaleEaseOutElastic(Transform _Transform, Vector3 _Actial, Vector3 _Target, float _Duration)
    {
        _Transform.localScale = _Actial;
        var t = 0.0f;
        while (t < _Duration)
        {

            // The timing is the same as ScaleLerp; only the curve, taken from
            // Utility.LertpEaseOutElastic, differs.
            _Transform.localScale = Utility.LertpEaseOutElastic(_Actial, _Target, t / _Duration);
            yield return null;
            t += Time.deltaTime;
        }
        _Transform.localScale = _Target;
    }

    public static IEnumerator ColorLerp(UINode _Node, Color _Actial, Color _Target, float _Duration)
    {
        _Node.Color = _Actial;
        var t = 0.0f;
        while (t < _Duration)
        {
            var c = Color.Lerp(_Actial, _Target, t / _Duration);
            _Node.Color = c;
            yield return null;
            t += Time.deltaTime;
        }
        _Node.Color = _Target;
    }

    public static IEnumerator AttributeColorLerp(UIAttributeColor _Attribute, Color _Actial, Color _Target, float _Duration)
    {
        _Attribute.Value = _Actial;
        var t = 0.0f;
        while (t < _Duration)
        {
            var c = Color.Lerp(_Actial, _Target, t / _Duration);
            _Attribute.Value = c;
            yield return null;
            t += Time.deltaTime;
        }
        _Attribute.Value = _Target;
    }
}
