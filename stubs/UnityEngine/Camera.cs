// Stand-in for the Unity engine API (not the engine itself): Camera, GeometryUtility, Screen and Resolution.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Looks along its transform's +Z; screen and viewport y grow upwards from the bottom.
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;

        /// <summary>
        /// Here aspect and the pixel sizes always come from the whole Screen; in Unity they follow
        /// the camera's viewport rect, and aspect can also be set.
        /// </summary>
        public float aspect => (float)Screen.width / Screen.height;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled && go.activeInHierarchy) return cam;
                }
                return null;
            }
        }

        public Matrix4x4 projectionMatrix => Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);

        internal float TanHalfFov => (float)Math.Tan(fieldOfView * Math.PI / 360.0);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = p.z * TanHalfFov;
            return new Vector3(0.5f + 0.5f * p.x / (halfH * aspect), 0.5f + 0.5f * p.y / halfH, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            float halfH = nearClipPlane * TanHalfFov;
            Vector3 local = new Vector3((position.x * 2f - 1f) * halfH * aspect, (position.y * 2f - 1f) * halfH, nearClipPlane);
            Vector3 origin = transform.position + transform.rotation * local;
            return new Ray(origin, origin - transform.position);
        }

        public Ray ScreenPointToRay(Vector3 position) =>
            ViewportPointToRay(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
    }

    public static class GeometryUtility
    {
        // Order left, right, bottom, top, near, far; normals point into the frustum.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Quaternion q = camera.transform.rotation;
            Vector3 pos = camera.transform.position, fwd = q * Vector3.forward;
            float tanV = camera.TanHalfFov, tanH = tanV * camera.aspect;
            return new[]
            {
                new Plane(q * new Vector3(1f, 0f, tanH), pos),
                new Plane(q * new Vector3(-1f, 0f, tanH), pos),
                new Plane(q * new Vector3(0f, 1f, tanV), pos),
                new Plane(q * new Vector3(0f, -1f, tanV), pos),
                new Plane(fwd, pos + fwd * camera.nearClipPlane),
                new Plane(-fwd, pos + fwd * camera.farClipPlane),
            };
        }

        // True when the box is inside or crosses the planes (false only when wholly behind one of them).
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (Plane p in planes)
            {
                float reach = Math.Abs(p.normal.x) * e.x + Math.Abs(p.normal.y) * e.y + Math.Abs(p.normal.z) * e.z;
                if (p.GetDistanceToPoint(c) + reach < 0f) return false;
            }
            return true;
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
    }

    public static class Screen
    {
        /// <summary>
        /// This list of modes is fixed; Unity reports the modes the monitor supports.
        /// </summary>
        static readonly Resolution[] available = List(640, 480, 60, 720, 480, 60, 720, 576, 50, 800, 600, 60, 800, 600, 75, 1024, 768, 60,
            1024, 768, 75, 1152, 864, 75, 1176, 664, 60, 1280, 600, 60, 1280, 720, 60, 1280, 768, 60, 1280, 800, 60, 1280, 960, 60,
            1280, 1024, 60, 1280, 1024, 75, 1360, 768, 60, 1366, 768, 60, 1440, 900, 60, 1600, 900, 60, 1600, 1024, 60, 1680, 1050, 60,
            1920, 1080, 60);

        /// <summary>
        /// Starts at 1280 by 720 whatever the display is; Unity reports the real window size.
        /// </summary>
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; } = true;

        // A window leaves the display in the desktop's mode, the largest one listed.
        public static Resolution currentResolution =>
            fullScreen ? new Resolution { width = width, height = height, refreshRate = 60 } : available[available.Length - 1];
        public static Resolution[] resolutions => (Resolution[])available.Clone();

        /// <summary>
        /// The change takes effect at once here; Unity applies a resolution change at the end of
        /// the current frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        static Resolution[] List(params int[] v)
        {
            var list = new List<Resolution>();
            for (int i = 0; i < v.Length; i += 3) list.Add(new Resolution { width = v[i], height = v[i + 1], refreshRate = v[i + 2] });
            return list.ToArray();
        }
    }
}
