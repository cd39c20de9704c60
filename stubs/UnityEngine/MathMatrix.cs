// Stand-in for the Unity engine API (not the engine itself): Matrix4x4 (column vectors, stored column by column like Unity's).
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct Matrix4x4
    {
        [InlineArray(16)]
        struct Cells { float e0; }

        Cells m;

        public float this[int row, int column] { get => m[row + column * 4]; set => m[row + column * 4] = value; }
        public float this[int index] { get => m[index]; set => m[index] = value; }

        public static Matrix4x4 zero => new Matrix4x4();
        public static Matrix4x4 identity
        {
            get { Matrix4x4 r = new Matrix4x4(); r[0, 0] = r[1, 1] = r[2, 2] = r[3, 3] = 1f; return r; }
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Matrix4x4 r = identity;
            Vector3[] axes = { q * new Vector3(s.x, 0f, 0f), q * new Vector3(0f, s.y, 0f), q * new Vector3(0f, 0f, s.z), pos };
            for (int c = 0; c < 4; c++)
            {
                r[0, c] = axes[c].x; r[1, c] = axes[c].y; r[2, c] = axes[c].z;
            }
            return r;
        }

        public static Matrix4x4 Scale(Vector3 s)
        {
            Matrix4x4 r = identity;
            r[0, 0] = s.x; r[1, 1] = s.y; r[2, 2] = s.z;
            return r;
        }

        // OpenGL style: the eye looks along -z, depth maps to -1..1.
        public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
        {
            float f = 1f / (float)Math.Tan(fov * Math.PI / 360.0);
            Matrix4x4 r = new Matrix4x4();
            r[0, 0] = f / aspect;
            r[1, 1] = f;
            r[2, 2] = -(zFar + zNear) / (zFar - zNear);
            r[2, 3] = -2f * zFar * zNear / (zFar - zNear);
            r[3, 2] = -1f;
            return r;
        }

        public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
        {
            Matrix4x4 r = identity;
            r[0, 0] = 2f / (right - left);
            r[1, 1] = 2f / (top - bottom);
            r[2, 2] = -2f / (zFar - zNear);
            r[0, 3] = -(right + left) / (right - left);
            r[1, 3] = -(top + bottom) / (top - bottom);
            r[2, 3] = -(zFar + zNear) / (zFar - zNear);
            return r;
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 r = new Matrix4x4();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
            return r;
        }

        public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(
            this[0, 0] * p.x + this[0, 1] * p.y + this[0, 2] * p.z + this[0, 3],
            this[1, 0] * p.x + this[1, 1] * p.y + this[1, 2] * p.z + this[1, 3],
            this[2, 0] * p.x + this[2, 1] * p.y + this[2, 2] * p.z + this[2, 3]);

        public Vector3 MultiplyPoint(Vector3 p)
        {
            float w = this[3, 0] * p.x + this[3, 1] * p.y + this[3, 2] * p.z + this[3, 3];
            return MultiplyPoint3x4(p) / w;
        }

        public Vector3 MultiplyVector(Vector3 v) => new Vector3(
            this[0, 0] * v.x + this[0, 1] * v.y + this[0, 2] * v.z,
            this[1, 0] * v.x + this[1, 1] * v.y + this[1, 2] * v.z,
            this[2, 0] * v.x + this[2, 1] * v.y + this[2, 2] * v.z);

        // Gauss-Jordan with partial pivoting; a singular matrix gives zero.
        public Matrix4x4 inverse
        {
            get
            {
                double[,] a = new double[4, 8];
                for (int i = 0; i < 4; i++)
                {
                    for (int j = 0; j < 4; j++) a[i, j] = this[i, j];
                    a[i, 4 + i] = 1.0;
                }
                for (int c = 0; c < 4; c++)
                {
                    int p = c;
                    for (int i = c + 1; i < 4; i++) if (Math.Abs(a[i, c]) > Math.Abs(a[p, c])) p = i;
                    if (Math.Abs(a[p, c]) < 1e-12) return zero;
                    for (int j = 0; j < 8; j++) (a[c, j], a[p, j]) = (a[p, j], a[c, j]);
                    double d = a[c, c];
                    for (int j = 0; j < 8; j++) a[c, j] /= d;
                    for (int i = 0; i < 4; i++)
                    {
                        if (i == c || a[i, c] == 0.0) continue;
                        double f = a[i, c];
                        for (int j = 0; j < 8; j++) a[i, j] -= f * a[c, j];
                    }
                }
                Matrix4x4 r = new Matrix4x4();
                for (int i = 0; i < 4; i++)
                    for (int j = 0; j < 4; j++) r[i, j] = (float)a[i, 4 + j];
                return r;
            }
        }

        public override string ToString()
        {
            string s = "";
            for (int i = 0; i < 4; i++)
                s += string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n", this[i, 0], this[i, 1], this[i, 2], this[i, 3]);
            return s;
        }
    }
}
