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

        public static Matrix4x4 identity
        {
            get { Matrix4x4 r = new Matrix4x4(); r[0, 0] = r[1, 1] = r[2, 2] = r[3, 3] = 1f; return r; }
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
    }
}
