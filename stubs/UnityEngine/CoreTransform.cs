// Stand-in for the Unity engine API (not the engine itself): Transform and RectTransform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();

        internal static int changes;
        Vector3 localPos = Vector3.zero, localScl = Vector3.one;
        Quaternion localRot = Quaternion.identity;

        public Vector3 localPosition { get { return localPos; } set { localPos = value; changes++; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; changes++; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; changes++; } }

        public Vector3 position
        {
            get { return parentT is null ? localPosition : parentT.TransformPoint(localPosition); }
            set { localPosition = parentT is null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentT is null ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        /// <summary>
        /// This is internal here, while Unity's Transform exposes lossyScale publicly;
        /// TransformPoint and InverseTransformPoint below are likewise internal instead of public.
        /// </summary>
        internal Vector3 lossyScale
        {
            get { return parentT is null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); }
        }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }

        public Transform root
        {
            get
            {
                var t = this;
                while (!(t.parentT is null)) t = t.parentT;
                return t;
            }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.Find(c => c.owner.name == part);
                if (t is null) return null;
            }
            return t;
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, parentT)) return;
            for (var p = parent; !(p is null); p = p.parentT) if (ReferenceEquals(p, this)) return;
            Attach(parent, worldPositionStays);
            Engine.Sync(owner);
        }

        internal void Attach(Transform parent, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (!(parentT is null)) parentT.children.Remove(this);
            parentT = parent;
            changes++;
            if (!(parent is null))
            {
                parent.children.Add(this);
                owner.SetScene(parent.owner.persistent, parent.owner.prefab);
            }
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
            localScale = parent is null ? scale : Divide(scale, parent.lossyScale);
        }

        internal Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parentT is null ? p : parentT.TransformPoint(p);
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            if (!(parentT is null)) point = parentT.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(localRotation) * (point - localPosition), localScale);
        }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
        public void Translate(Vector3 translation) { position += TransformDirection(translation); }
        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(direction, Vector3.up);
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }
    }

    /// <summary>
    /// The four properties are independent stored values here. In Unity they are linked, so setting
    /// sizeDelta or anchoredPosition also changes offsetMin and offsetMax, and the reverse. Unity's
    /// RectTransform also has anchors and a pivot.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
    }
}
