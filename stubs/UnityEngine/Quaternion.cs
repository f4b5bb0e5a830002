// Stand-in for UnityEngine.Quaternion: rotations with Unity's conventions (Euler order Z, X, Y; degrees).
using System;

namespace UnityEngine
{
    /// <summary>A rotation as a unit quaternion.</summary>
    public struct Quaternion : IEquatable<Quaternion>
    {
        /// <summary>
        /// Euler builds a rotation by multiplying three AngleAxis turns. eulerAngles goes the other
        /// way by rotating the forward, up and right axes with the vector operator. Both therefore
        /// depend on the two multiplication operators below.
        /// </summary>
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float _X, float _Y, float _Z, float _W)
        {
            x = _X;
            y = _Y;
            z = _Z;
            w = _W;
        }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public static float Dot(Quaternion _A, Quaternion _B)
        {
            return _A.x * _B.x + _A.y * _B.y + _A.z * _B.z + _A.w * _B.w;
        }

        /// <summary>A rotation of _Angle degrees around _Axis.</summary>
        public static Quaternion AngleAxis(float _Angle, Vector3 _Axis)
        {
            Vector3 axis = _Axis.normalized;
            float half = _Angle * Mathf.Deg2Rad * 0.5f;
            float s = (float)Math.Sin(half);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        /// <summary>Rotates _Z degrees around z, then _X around x, then _Y around y.</summary>
        public static Quaternion Euler(float _X, float _Y, float _Z)
        {
            return AngleAxis(_Y, Vector3.up) * AngleAxis(_X, Vector3.right) * AngleAxis(_Z, Vector3.forward);
        }

        public static Quaternion Euler(Vector3 _Euler)
        {
            return Euler(_Euler.x, _Euler.y, _Euler.z);
        }

        /// <summary>The Euler angles in degrees, each in [0, 360).</summary>
        public Vector3 eulerAngles
        {
            get
            {
                Vector3 f = this * Vector3.forward;
                Vector3 u = this * Vector3.up;
                Vector3 r = this * Vector3.right;
                float sx = Mathf.Clamp(-f.y, -1f, 1f);
                float ax = (float)Math.Asin(sx);
                float ay;
                float az;
                if (Math.Abs(sx) < 0.9999f)
                {
                    ay = (float)Math.Atan2(f.x, f.z);
                    az = (float)Math.Atan2(r.y, u.y);
                }
                else
                {
                    // Gimbal lock: put the whole turn around the vertical axis into y.
                    ay = (float)Math.Atan2(-r.z, r.x);
                    az = 0f;
                }
                return new Vector3(WrapDegrees(ax * Mathf.Rad2Deg), WrapDegrees(ay * Mathf.Rad2Deg), WrapDegrees(az * Mathf.Rad2Deg));
            }
            set { this = Euler(value); }
        }

        private static float WrapDegrees(float _Angle)
        {
            _Angle = _Angle % 360f + 0f;
            if (_Angle < 0f)
            {
                _Angle += 360f;
            }
            return _Angle >= 360f ? 0f : _Angle;
        }

        public static Quaternion Inverse(Quaternion _Q)
        {
            float n = Dot(_Q, _Q);
            return n > 0f ? new Quaternion(-_Q.x / n, -_Q.y / n, -_Q.z / n, _Q.w / n) : _Q;
        }

        private Quaternion Normalized()
        {
            float m = (float)Math.Sqrt(Dot(this, this));
            return m < Mathf.Epsilon ? identity : new Quaternion(x / m, y / m, z / m, w / m);
        }

        /// <summary>Normalized linear interpolation along the shorter way; _T is clamped to [0, 1].</summary>
        public static Quaternion Lerp(Quaternion _A, Quaternion _B, float _T)
        {
            _T = Mathf.Clamp01(_T);
            float sign = Dot(_A, _B) < 0f ? -1f : 1f;
            return new Quaternion(_A.x + (sign * _B.x - _A.x) * _T, _A.y + (sign * _B.y - _A.y) * _T,
                _A.z + (sign * _B.z - _A.z) * _T, _A.w + (sign * _B.w - _A.w) * _T).Normalized();
        }

        public static Quaternion operator *(Quaternion _A, Quaternion _B)
        {
            return new Quaternion(
                _A.w * _B.x + _A.x * _B.w + _A.y * _B.z - _A.z * _B.y,
                _A.w * _B.y + _A.y * _B.w + _A.z * _B.x - _A.x * _B.z,
                _A.w * _B.z + _A.z * _B.w + _A.x * _B.y - _A.y * _B.x,
                _A.w * _B.w - _A.x * _B.x - _A.y * _B.y - _A.z * _B.z);
        }

        /// <summary>Rotates a point.</summary>
        public static Vector3 operator *(Quaternion _Q, Vector3 _V)
        {
            float x2 = _Q.x * 2f, y2 = _Q.y * 2f, z2 = _Q.z * 2f;
            float xx = _Q.x * x2, yy = _Q.y * y2, zz = _Q.z * z2;
            float xy = _Q.x * y2, xz = _Q.x * z2, yz = _Q.y * z2;
            float wx = _Q.w * x2, wy = _Q.w * y2, wz = _Q.w * z2;
            return new Vector3(
                (1f - (yy + zz)) * _V.x + (xy - wz) * _V.y + (xz + wy) * _V.z,
                (xy + wz) * _V.x + (1f - (xx + zz)) * _V.y + (yz - wx) * _V.z,
                (xz - wy) * _V.x + (yz + wx) * _V.y + (1f - (xx + yy)) * _V.z);
        }

        /// <summary>Equal when they describe (nearly) the same rotation, as in Unity.</summary>
        public static bool operator ==(Quaternion _A, Quaternion _B) { return Dot(_A, _B) > 0.999999f; }
        public static bool operator !=(Quaternion _A, Quaternion _B) { return !(_A == _B); }

        public bool Equals(Quaternion _Other) { return x.Equals(_Other.x) && y.Equals(_Other.y) && z.Equals(_Other.z) && w.Equals(_Other.w); }
        public override bool Equals(object _Other) { return _Other is Quaternion && Equals((Quaternion)_Other); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
        public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
    }
}
