// Stand-in for UnityEngine.Matrix4x4: a 4x4 transform matrix (column vectors, mRowColumn fields).
using System;

namespace UnityEngine
{
    /// <summary>A 4x4 transform matrix; points are column vectors, so A * B applies B first.</summary>
    public struct Matrix4x4 : IEquatable<Matrix4x4>
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public static Matrix4x4 identity
        {
            get
            {
                Matrix4x4 m = new Matrix4x4();
                m.m00 = m.m11 = m.m22 = m.m33 = 1f;
                return m;
            }
        }

        /// <summary>Element by column-major index (row + column * 4).</summary>
        public float this[int _Index]
        {
            get
            {
                switch (_Index)
                {
                    case 0: return m00;
                    case 1: return m10;
                    case 2: return m20;
                    case 3: return m30;
                    case 4: return m01;
                    case 5: return m11;
                    case 6: return m21;
                    case 7: return m31;
                    case 8: return m02;
                    case 9: return m12;
                    case 10: return m22;
                    case 11: return m32;
                    case 12: return m03;
                    case 13: return m13;
                    case 14: return m23;
                    case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
            set
            {
                switch (_Index)
                {
                    case 0: m00 = value; break;
                    case 1: m10 = value; break;
                    case 2: m20 = value; break;
                    case 3: m30 = value; break;
                    case 4: m01 = value; break;
                    case 5: m11 = value; break;
                    case 6: m21 = value; break;
                    case 7: m31 = value; break;
                    case 8: m02 = value; break;
                    case 9: m12 = value; break;
                    case 10: m22 = value; break;
                    case 11: m32 = value; break;
                    case 12: m03 = value; break;
                    case 13: m13 = value; break;
                    case 14: m23 = value; break;
                    case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
        }

        public float this[int _Row, int _Column]
        {
            get { return this[_Row + _Column * 4]; }
            set { this[_Row + _Column * 4] = value; }
        }

        public Vector4 GetColumn(int _Index)
        {
            return new Vector4(this[0, _Index], this[1, _Index], this[2, _Index], this[3, _Index]);
        }

        public void SetColumn(int _Index, Vector4 _Column)
        {
            this[0, _Index] = _Column.x;
            this[1, _Index] = _Column.y;
            this[2, _Index] = _Column.z;
            this[3, _Index] = _Column.w;
        }

        public static Matrix4x4 operator *(Matrix4x4 _A, Matrix4x4 _B)
        {
            Matrix4x4 r = new Matrix4x4();
            for (int row = 0; row < 4; row++)
            {
                for (int col = 0; col < 4; col++)
                {
                    r[row, col] = _A[row, 0] * _B[0, col] + _A[row, 1] * _B[1, col] + _A[row, 2] * _B[2, col] + _A[row, 3] * _B[3, col];
                }
            }
            return r;
        }

        public static Vector4 operator *(Matrix4x4 _M, Vector4 _V)
        {
            return new Vector4(
                _M.m00 * _V.x + _M.m01 * _V.y + _M.m02 * _V.z + _M.m03 * _V.w,
                _M.m10 * _V.x + _M.m11 * _V.y + _M.m12 * _V.z + _M.m13 * _V.w,
                _M.m20 * _V.x + _M.m21 * _V.y + _M.m22 * _V.z + _M.m23 * _V.w,
                _M.m30 * _V.x + _M.m31 * _V.y + _M.m32 * _V.z + _M.m33 * _V.w);
        }

        /// <summary>Transforms a point, with the perspective divide.</summary>
        public Vector3 MultiplyPoint(Vector3 _Point)
        {
            Vector4 v = this * new Vector4(_Point.x, _Point.y, _Point.z, 1f);
            // A zero w leaves the point undivided here. Unity's MultiplyPoint divides by w anyway,
            // which gives infinite or NaN coordinates.
            float w = v.w == 0f ? 1f : 1f / v.w;
            return new Vector3(v.x * w, v.y * w, v.z * w);
        }

        /// <summary>Translation, then rotation, then scale: M = T * R * S.</summary>
        public static Matrix4x4 TRS(Vector3 _Position, Quaternion _Rotation, Vector3 _Scale)
        {
            Matrix4x4 m = identity;
            Vector3 c0 = _Rotation * new Vector3(_Scale.x, 0f, 0f);
            Vector3 c1 = _Rotation * new Vector3(0f, _Scale.y, 0f);
            Vector3 c2 = _Rotation * new Vector3(0f, 0f, _Scale.z);
            m.SetColumn(0, new Vector4(c0.x, c0.y, c0.z, 0f));
            m.SetColumn(1, new Vector4(c1.x, c1.y, c1.z, 0f));
            m.SetColumn(2, new Vector4(c2.x, c2.y, c2.z, 0f));
            m.SetColumn(3, new Vector4(_Position.x, _Position.y, _Position.z, 1f));
            return m;
        }

        public void SetTRS(Vector3 _Position, Quaternion _Rotation, Vector3 _Scale)
        {
            this = TRS(_Position, _Rotation, _Scale);
        }

        public static Matrix4x4 Scale(Vector3 _Vector)
        {
            return TRS(Vector3.zero, Quaternion.identity, _Vector);
        }

        /// <summary>The rotation part of an orthogonal (possibly scaled) matrix.</summary>
        public Quaternion rotation
        {
            get
            {
                Vector3 c0 = ((Vector3)GetColumn(0)).normalized;
                Vector3 c1 = ((Vector3)GetColumn(1)).normalized;
                Vector3 c2 = ((Vector3)GetColumn(2)).normalized;
                float trace = c0.x + c1.y + c2.z;
                Quaternion q;
                if (trace > 0f)
                {
                    float s = (float)Math.Sqrt(trace + 1f) * 2f;
                    q = new Quaternion((c1.z - c2.y) / s, (c2.x - c0.z) / s, (c0.y - c1.x) / s, 0.25f * s);
                }
                else if (c0.x > c1.y && c0.x > c2.z)
                {
                    float s = (float)Math.Sqrt(1f + c0.x - c1.y - c2.z) * 2f;
                    q = new Quaternion(0.25f * s, (c1.x + c0.y) / s, (c2.x + c0.z) / s, (c1.z - c2.y) / s);
                }
                else if (c1.y > c2.z)
                {
                    float s = (float)Math.Sqrt(1f + c1.y - c0.x - c2.z) * 2f;
                    q = new Quaternion((c1.x + c0.y) / s, 0.25f * s, (c2.y + c1.z) / s, (c2.x - c0.z) / s);
                }
                else
                {
                    float s = (float)Math.Sqrt(1f + c2.z - c0.x - c1.y) * 2f;
                    q = new Quaternion((c2.x + c0.z) / s, (c2.y + c1.z) / s, 0.25f * s, (c0.y - c1.x) / s);
                }
                return q;
            }
        }

        /// <summary>The length of each basis column.</summary>
        public Vector3 lossyScale
        {
            get { return new Vector3(((Vector3)GetColumn(0)).magnitude, ((Vector3)GetColumn(1)).magnitude, ((Vector3)GetColumn(2)).magnitude); }
        }

        /// <summary>The inverse by Gauss-Jordan elimination; zero when the matrix is singular.</summary>
        public Matrix4x4 inverse
        {
            get
            {
                double[,] a = new double[4, 8];
                for (int i = 0; i < 4; i++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        a[i, j] = this[i, j];
                    }
                    a[i, i + 4] = 1.0;
                }
                for (int col = 0; col < 4; col++)
                {
                    int pivot = col;
                    for (int row = col + 1; row < 4; row++)
                    {
                        if (Math.Abs(a[row, col]) > Math.Abs(a[pivot, col]))
                        {
                            pivot = row;
                        }
                    }
                    if (Math.Abs(a[pivot, col]) < 1e-12)
                    {
                        return new Matrix4x4();
                    }
                    for (int j = 0; j < 8; j++)
                    {
                        double t = a[col, j];
                        a[col, j] = a[pivot, j];
                        a[pivot, j] = t;
                    }
                    double p = a[col, col];
                    for (int j = 0; j < 8; j++)
                    {
                        a[col, j] /= p;
                    }
                    for (int row = 0; row < 4; row++)
                    {
                        if (row != col && a[row, col] != 0.0)
                        {
                            double f = a[row, col];
                            for (int j = 0; j < 8; j++)
                            {
                                a[row, j] -= f * a[col, j];
                            }
                        }
                    }
                }
                Matrix4x4 r = new Matrix4x4();
                for (int i = 0; i < 4; i++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        r[i, j] = (float)a[i, j + 4];
                    }
                }
                return r;
            }
        }

        /// <summary>An OpenGL-style orthographic projection.</summary>
        public static Matrix4x4 Ortho(float _Left, float _Right, float _Bottom, float _Top, float _ZNear, float _ZFar)
        {
            Matrix4x4 m = identity;
            m.m00 = 2f / (_Right - _Left);
            m.m11 = 2f / (_Top - _Bottom);
            m.m22 = -2f / (_ZFar - _ZNear);
            m.m03 = -(_Right + _Left) / (_Right - _Left);
            m.m13 = -(_Top + _Bottom) / (_Top - _Bottom);
            m.m23 = -(_ZFar + _ZNear) / (_ZFar - _ZNear);
            return m;
        }

        /// <summary>An OpenGL-style perspective projection; _Fov is the vertical angle in degrees.</summary>
        public static Matrix4x4 Perspective(float _Fov, float _Aspect, float _ZNear, float _ZFar)
        {
            float f = 1f / (float)Math.Tan(_Fov * Mathf.Deg2Rad * 0.5f);
            Matrix4x4 m = new Matrix4x4();
            m.m00 = f / _Aspect;
            m.m11 = f;
            m.m22 = (_ZFar + _ZNear) / (_ZNear - _ZFar);
            m.m23 = 2f * _ZFar * _ZNear / (_ZNear - _ZFar);
            m.m32 = -1f;
            return m;
        }

        /// <summary>
        /// Compares all 16 floats exactly. Unity's == compares the columns with Vector4 ==, which
        /// allows a small difference, and only Equals is exact there.
        /// </summary>
        public static bool operator ==(Matrix4x4 _A, Matrix4x4 _B) { return _A.Equals(_B); }
        public static bool operator !=(Matrix4x4 _A, Matrix4x4 _B) { return !_A.Equals(_B); }

        public bool Equals(Matrix4x4 _Other)
        {
            for (int i = 0; i < 16; i++)
            {
                if (!this[i].Equals(_Other[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override bool Equals(object _Other) { return _Other is Matrix4x4 && Equals((Matrix4x4)_Other); }
        public override int GetHashCode() { return GetColumn(0).GetHashCode() ^ (GetColumn(1).GetHashCode() << 2) ^ (GetColumn(2).GetHashCode() >> 2) ^ (GetColumn(3).GetHashCode() >> 1); }

        public override string ToString()
        {
            return string.Format("{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n{4:F5}\t{5:F5}\t{6:F5}\t{7:F5}\n{8:F5}\t{9:F5}\t{10:F5}\t{11:F5}\n{12:F5}\t{13:F5}\t{14:F5}\t{15:F5}\n",
                m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33);
        }
    }
}
