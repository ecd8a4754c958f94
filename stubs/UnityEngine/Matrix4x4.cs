// Stand-in for Unity's Matrix4x4: a column-major 4x4 float matrix for transforms and projections.
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Matrix4x4
    {
        // Field order is column by column, like Unity (mRC = row R, column C).
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public static Matrix4x4 zero => new Matrix4x4();
        public static Matrix4x4 identity => new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f };

        public float this[int row, int column]
        {
            get => Get(row + column * 4);
            set => Set(row + column * 4, value);
        }

        /// <summary>
        /// Unity makes this flat index (row + column * 4) public through a one-argument indexer, so
        /// m[6] reads m21. In this stub it is private and reachable only through this[row, column].
        /// </summary>
        private float Get(int i) => i switch
        {
            0 => m00, 1 => m10, 2 => m20, 3 => m30,
            4 => m01, 5 => m11, 6 => m21, 7 => m31,
            8 => m02, 9 => m12, 10 => m22, 11 => m32,
            12 => m03, 13 => m13, 14 => m23, 15 => m33,
            _ => throw new IndexOutOfRangeException("Invalid matrix index!")
        };

        private void Set(int i, float v)
        {
            switch (i)
            {
                case 0: m00 = v; break; case 1: m10 = v; break; case 2: m20 = v; break; case 3: m30 = v; break;
                case 4: m01 = v; break; case 5: m11 = v; break; case 6: m21 = v; break; case 7: m31 = v; break;
                case 8: m02 = v; break; case 9: m12 = v; break; case 10: m22 = v; break; case 11: m32 = v; break;
                case 12: m03 = v; break; case 13: m13 = v; break; case 14: m23 = v; break; case 15: m33 = v; break;
                default: throw new IndexOutOfRangeException("Invalid matrix index!");
            }
        }

        public Vector4 GetColumn(int index) => new Vector4(this[0, index], this[1, index], this[2, index], this[3, index]);
        public Vector4 GetRow(int index) => new Vector4(this[index, 0], this[index, 1], this[index, 2], this[index, 3]);

        /// <summary>
        /// Unity also offers SetRow. This stub has only SetColumn, so a row must be written one
        /// element at a time through the indexer.
        /// </summary>
        public void SetColumn(int index, Vector4 column)
        {
            this[0, index] = column.x; this[1, index] = column.y; this[2, index] = column.z; this[3, index] = column.w;
        }

        public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            Matrix4x4 res = new Matrix4x4();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    res[r, c] = lhs[r, 0] * rhs[0, c] + lhs[r, 1] * rhs[1, c] + lhs[r, 2] * rhs[2, c] + lhs[r, 3] * rhs[3, c];
            return res;
        }

        /// <summary>Transforms a point, including the projective divide.</summary>
        public Vector3 MultiplyPoint(Vector3 p)
        {
            Vector3 res = MultiplyPoint3x4(p);
            float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
            w = 1f / w;
            return new Vector3(res.x * w, res.y * w, res.z * w);
        }

        public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(
            m00 * p.x + m01 * p.y + m02 * p.z + m03,
            m10 * p.x + m11 * p.y + m12 * p.z + m13,
            m20 * p.x + m21 * p.y + m22 * p.z + m23);

        public Vector3 MultiplyVector(Vector3 v) => new Vector3(
            m00 * v.x + m01 * v.y + m02 * v.z,
            m10 * v.x + m11 * v.y + m12 * v.z,
            m20 * v.x + m21 * v.y + m22 * v.z);

        public Matrix4x4 transpose
        {
            get
            {
                Matrix4x4 t = new Matrix4x4();
                for (int r = 0; r < 4; r++)
                    for (int c = 0; c < 4; c++)
                        t[c, r] = this[r, c];
                return t;
            }
        }

        /// <summary>General inverse by Gauss-Jordan elimination; zero matrix if singular (as Unity).</summary>
        public Matrix4x4 inverse
        {
            get
            {
                double[,] a = new double[4, 8];
                for (int r = 0; r < 4; r++)
                {
                    for (int c = 0; c < 4; c++) a[r, c] = this[r, c];
                    a[r, 4 + r] = 1.0;
                }
                for (int col = 0; col < 4; col++)
                {
                    int pivot = col;
                    for (int r = col + 1; r < 4; r++)
                        if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col])) pivot = r;
                    if (Math.Abs(a[pivot, col]) < 1e-12) return zero;
                    if (pivot != col)
                        for (int c = 0; c < 8; c++) (a[col, c], a[pivot, c]) = (a[pivot, c], a[col, c]);
                    double inv = 1.0 / a[col, col];
                    for (int c = 0; c < 8; c++) a[col, c] *= inv;
                    for (int r = 0; r < 4; r++)
                    {
                        if (r == col || a[r, col] == 0.0) continue;
                        double f = a[r, col];
                        for (int c = 0; c < 8; c++) a[r, c] -= f * a[col, c];
                    }
                }
                Matrix4x4 res = new Matrix4x4();
                for (int r = 0; r < 4; r++)
                    for (int c = 0; c < 4; c++)
                        res[r, c] = (float)a[r, 4 + c];
                return res;
            }
        }

        /// <summary>Translation * rotation * scale.</summary>
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            float x = q.x * 2f, y = q.y * 2f, z = q.z * 2f;
            float xx = q.x * x, yy = q.y * y, zz = q.z * z;
            float xy = q.x * y, xz = q.x * z, yz = q.y * z;
            float wx = q.w * x, wy = q.w * y, wz = q.w * z;
            Matrix4x4 m = new Matrix4x4();
            m.m00 = (1f - (yy + zz)) * s.x; m.m01 = (xy - wz) * s.y; m.m02 = (xz + wy) * s.z; m.m03 = pos.x;
            m.m10 = (xy + wz) * s.x; m.m11 = (1f - (xx + zz)) * s.y; m.m12 = (yz - wx) * s.z; m.m13 = pos.y;
            m.m20 = (xz - wy) * s.x; m.m21 = (yz + wx) * s.y; m.m22 = (1f - (xx + yy)) * s.z; m.m23 = pos.z;
            m.m33 = 1f;
            return m;
        }

        /// <summary>OpenGL-style orthographic projection (clip z from -1 at near to 1 at far).</summary>
        public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
        {
            Matrix4x4 m = identity;
            m.m00 = 2f / (right - left);
            m.m11 = 2f / (top - bottom);
            m.m22 = -2f / (zFar - zNear);
            m.m03 = -(right + left) / (right - left);
            m.m13 = -(top + bottom) / (top - bottom);
            m.m23 = -(zFar + zNear) / (zFar - zNear);
            return m;
        }

        /// <summary>OpenGL-style perspective projection; fov is the vertical angle in degrees.</summary>
        public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
        {
            float cot = 1f / (float)Math.Tan(fov * Mathf.Deg2Rad * 0.5f);
            float deltaZ = zNear - zFar;
            Matrix4x4 m = new Matrix4x4();
            m.m00 = cot / aspect;
            m.m11 = cot;
            m.m22 = (zFar + zNear) / deltaZ;
            m.m23 = 2f * zNear * zFar / deltaZ;
            m.m32 = -1f;
            return m;
        }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            for (int r = 0; r < 4; r++)
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n", this[r, 0], this[r, 1], this[r, 2], this[r, 3]);
            return sb.ToString();
        }
    }
}
