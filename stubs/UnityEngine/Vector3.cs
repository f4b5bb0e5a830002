// Stand-in for UnityEngine.Vector3: a 3D vector with Unity's math.
using System;

namespace UnityEngine
{
    /// <summary>A 3D vector or point.</summary>
    public struct Vector3 : IEquatable<Vector3>
    {
        /// <summary>
        /// normalized and Project return zero for near-zero lengths instead of dividing by them.
        /// The indexer maps 0, 1 and 2 to x, y and z and throws for any other index.
        /// </summary>
        public float x;
        public float y;
        public float z;

        public Vector3(float _X, float _Y, float _Z)
        {
            x = _X;
            y = _Y;
            z = _Z;
        }

        public Vector3(float _X, float _Y)
        {
            x = _X;
            y = _Y;
            z = 0f;
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

        public float this[int _Index]
        {
            get { return _Index == 0 ? x : _Index == 1 ? y : _Index == 2 ? z : throw new IndexOutOfRangeException("Invalid Vector3 index!"); }
            set
            {
                switch (_Index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
                }
            }
        }

        public void Set(float _X, float _Y, float _Z)
        {
            x = _X;
            y = _Y;
            z = _Z;
        }

        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

        public Vector3 normalized
        {
            get
            {
                float m = magnitude;
                return m > 1e-5f ? this / m : zero;
            }
        }

        public void Normalize()
        {
            this = normalized;
        }

        public static float Dot(Vector3 _A, Vector3 _B)
        {
            return _A.x * _B.x + _A.y * _B.y + _A.z * _B.z;
        }

        public static Vector3 Cross(Vector3 _A, Vector3 _B)
        {
            return new Vector3(_A.y * _B.z - _A.z * _B.y, _A.z * _B.x - _A.x * _B.z, _A.x * _B.y - _A.y * _B.x);
        }

        /// <summary>Projects a vector onto another vector.</summary>
        public static Vector3 Project(Vector3 _V, Vector3 _OnNormal)
        {
            float sqr = Dot(_OnNormal, _OnNormal);
            if (sqr < Mathf.Epsilon)
            {
                return zero;
            }
            return _OnNormal * (Dot(_V, _OnNormal) / sqr);
        }

        /// <summary>Interpolates between two points; _T is clamped to [0, 1].</summary>
        public static Vector3 Lerp(Vector3 _A, Vector3 _B, float _T)
        {
            _T = Mathf.Clamp01(_T);
            return new Vector3(_A.x + (_B.x - _A.x) * _T, _A.y + (_B.y - _A.y) * _T, _A.z + (_B.z - _A.z) * _T);
        }

        public static Vector3 Min(Vector3 _A, Vector3 _B)
        {
            return new Vector3(Math.Min(_A.x, _B.x), Math.Min(_A.y, _B.y), Math.Min(_A.z, _B.z));
        }

        public static Vector3 Max(Vector3 _A, Vector3 _B)
        {
            return new Vector3(Math.Max(_A.x, _B.x), Math.Max(_A.y, _B.y), Math.Max(_A.z, _B.z));
        }

        public static Vector3 operator +(Vector3 _A, Vector3 _B) { return new Vector3(_A.x + _B.x, _A.y + _B.y, _A.z + _B.z); }
        public static Vector3 operator -(Vector3 _A, Vector3 _B) { return new Vector3(_A.x - _B.x, _A.y - _B.y, _A.z - _B.z); }
        public static Vector3 operator -(Vector3 _A) { return new Vector3(-_A.x, -_A.y, -_A.z); }
        public static Vector3 operator *(Vector3 _A, float _D) { return new Vector3(_A.x * _D, _A.y * _D, _A.z * _D); }
        public static Vector3 operator *(float _D, Vector3 _A) { return new Vector3(_A.x * _D, _A.y * _D, _A.z * _D); }
        public static Vector3 operator /(Vector3 _A, float _D) { return new Vector3(_A.x / _D, _A.y / _D, _A.z / _D); }

        /// <summary>Equal when closer than 1e-5, as in Unity.</summary>
        public static bool operator ==(Vector3 _A, Vector3 _B) { return (_A - _B).sqrMagnitude < 9.99999944E-11f; }
        public static bool operator !=(Vector3 _A, Vector3 _B) { return !(_A == _B); }

        public bool Equals(Vector3 _Other) { return x.Equals(_Other.x) && y.Equals(_Other.y) && z.Equals(_Other.z); }
        public override bool Equals(object _Other) { return _Other is Vector3 && Equals((Vector3)_Other); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
        public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
    }
}
