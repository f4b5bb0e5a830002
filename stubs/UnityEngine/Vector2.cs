// Stand-in for UnityEngine.Vector2: a 2D vector with Unity's math.
using System;

namespace UnityEngine
{
    /// <summary>A 2D vector or point.</summary>
    public struct Vector2 : IEquatable<Vector2>
    {
        /// <summary>
        /// Length, normalization, Angle and equality all work from the squared length. normalized
        /// gives zero below a length of 1e-5, and Angle gives 0 when either input is near zero.
        /// </summary>
        public float x;
        public float y;

        public Vector2(float _X, float _Y)
        {
            x = _X;
            y = _Y;
        }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 up { get { return new Vector2(0f, 1f); } }
        public static Vector2 right { get { return new Vector2(1f, 0f); } }

        public float sqrMagnitude { get { return x * x + y * y; } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

        public Vector2 normalized
        {
            get
            {
                float m = magnitude;
                return m > 1e-5f ? this / m : zero;
            }
        }

        public static float Dot(Vector2 _A, Vector2 _B)
        {
            return _A.x * _B.x + _A.y * _B.y;
        }

        /// <summary>Unsigned angle in degrees between two directions.</summary>
        public static float Angle(Vector2 _From, Vector2 _To)
        {
            float d = (float)Math.Sqrt(_From.sqrMagnitude * _To.sqrMagnitude);
            if (d < 1e-15f)
            {
                return 0f;
            }
            return (float)Math.Acos(Mathf.Clamp(Dot(_From, _To) / d, -1f, 1f)) * Mathf.Rad2Deg;
        }

        public static float Distance(Vector2 _A, Vector2 _B)
        {
            return (_A - _B).magnitude;
        }

        /// <summary>Interpolates between two points; _T is clamped to [0, 1].</summary>
        public static Vector2 Lerp(Vector2 _A, Vector2 _B, float _T)
        {
            _T = Mathf.Clamp01(_T);
            return new Vector2(_A.x + (_B.x - _A.x) * _T, _A.y + (_B.y - _A.y) * _T);
        }

        public static Vector2 Min(Vector2 _A, Vector2 _B)
        {
            return new Vector2(Math.Min(_A.x, _B.x), Math.Min(_A.y, _B.y));
        }

        public static Vector2 Max(Vector2 _A, Vector2 _B)
        {
            return new Vector2(Math.Max(_A.x, _B.x), Math.Max(_A.y, _B.y));
        }

        /// <summary>Multiplies two vectors component by component.</summary>
        public static Vector2 Scale(Vector2 _A, Vector2 _B)
        {
            return new Vector2(_A.x * _B.x, _A.y * _B.y);
        }

        public static Vector2 operator +(Vector2 _A, Vector2 _B) { return new Vector2(_A.x + _B.x, _A.y + _B.y); }
        public static Vector2 operator -(Vector2 _A, Vector2 _B) { return new Vector2(_A.x - _B.x, _A.y - _B.y); }
        public static Vector2 operator -(Vector2 _A) { return new Vector2(-_A.x, -_A.y); }
        public static Vector2 operator *(Vector2 _A, float _D) { return new Vector2(_A.x * _D, _A.y * _D); }
        public static Vector2 operator *(float _D, Vector2 _A) { return new Vector2(_A.x * _D, _A.y * _D); }
        public static Vector2 operator /(Vector2 _A, float _D) { return new Vector2(_A.x / _D, _A.y / _D); }

        /// <summary>Equal when closer than 1e-5, as in Unity.</summary>
        public static bool operator ==(Vector2 _A, Vector2 _B) { return (_A - _B).sqrMagnitude < 9.99999944E-11f; }
        public static bool operator !=(Vector2 _A, Vector2 _B) { return !(_A == _B); }

        public static implicit operator Vector2(Vector3 _V) { return new Vector2(_V.x, _V.y); }
        public static implicit operator Vector3(Vector2 _V) { return new Vector3(_V.x, _V.y, 0f); }

        public bool Equals(Vector2 _Other) { return x.Equals(_Other.x) && y.Equals(_Other.y); }
        public override bool Equals(object _Other) { return _Other is Vector2 && Equals((Vector2)_Other); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
        public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
    }
}
