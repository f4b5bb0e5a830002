// Stand-in for UnityEngine.Color: an RGBA colour with float channels in [0, 1].
using System;

namespace UnityEngine
{
    /// <summary>An RGBA colour with float channels.</summary>
    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float _R, float _G, float _B, float _A)
        {
            r = _R;
            g = _G;
            b = _B;
            a = _A;
        }

        public Color(float _R, float _G, float _B)
        {
            r = _R;
            g = _G;
            b = _B;
            a = 1f;
        }

        /// <summary>
        /// Only five named colours exist in this stub, unlike Unity, whose Color also offers others
        /// such as green, cyan, magenta, grey and clear.
        /// </summary>
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
        public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }

        /// <summary>Interpolates channel by channel; _T is clamped to [0, 1].</summary>
        public static Color Lerp(Color _A, Color _B, float _T)
        {
            _T = Mathf.Clamp01(_T);
            return new Color(_A.r + (_B.r - _A.r) * _T, _A.g + (_B.g - _A.g) * _T, _A.b + (_B.b - _A.b) * _T, _A.a + (_B.a - _A.a) * _T);
        }

        public static Color operator +(Color _A, Color _B) { return new Color(_A.r + _B.r, _A.g + _B.g, _A.b + _B.b, _A.a + _B.a); }
        public static Color operator -(Color _A, Color _B) { return new Color(_A.r - _B.r, _A.g - _B.g, _A.b - _B.b, _A.a - _B.a); }
        public static Color operator *(Color _A, Color _B) { return new Color(_A.r * _B.r, _A.g * _B.g, _A.b * _B.b, _A.a * _B.a); }
        public static Color operator *(Color _A, float _B) { return new Color(_A.r * _B, _A.g * _B, _A.b * _B, _A.a * _B); }
        public static Color operator *(float _B, Color _A) { return new Color(_A.r * _B, _A.g * _B, _A.b * _B, _A.a * _B); }
        public static Color operator /(Color _A, float _B) { return new Color(_A.r / _B, _A.g / _B, _A.b / _B, _A.a / _B); }

        /// <summary>Equal when nearly the same, as in Unity.</summary>
        public static bool operator ==(Color _A, Color _B) { return (Vector4)_A == (Vector4)_B; }
        public static bool operator !=(Color _A, Color _B) { return !(_A == _B); }

        public static implicit operator Vector4(Color _C) { return new Vector4(_C.r, _C.g, _C.b, _C.a); }
        public static implicit operator Color(Vector4 _V) { return new Color(_V.x, _V.y, _V.z, _V.w); }

        public bool Equals(Color _Other) { return r.Equals(_Other.r) && g.Equals(_Other.g) && b.Equals(_Other.b) && a.Equals(_Other.a); }
        public override bool Equals(object _Other) { return _Other is Color && Equals((Color)_Other); }
        public override int GetHashCode() { return ((Vector4)this).GetHashCode(); }
        public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }
}
