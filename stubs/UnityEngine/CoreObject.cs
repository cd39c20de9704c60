// Stand-in for the Unity engine API (not the engine itself): Object, Component, Behaviour, MonoBehaviour, Coroutine, attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type required;
        public RequireComponent(Type requiredComponent) { required = requiredComponent; }
    }

    public partial class Object
    {
        static int nextId;
        int id = ++nextId;
        string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public int GetInstanceID() { return id; }

        internal Object Copy()
        {
            var o = (Object)MemberwiseClone();
            o.id = ++nextId;
            return o;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
        /// <summary>
        /// Equals compares references only, so a destroyed object does not equal null here, unlike
        /// Unity, whose Equals treats a destroyed object as equal to null just as == does.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return id; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        // As in Unity, a prefab (an asset) is never destroyed by Destroy.
        public static void Destroy(Object obj, float t) { if (obj && !((obj as GameObject ?? (obj as Component)?.gameObject)?.prefab ?? false)) Engine.DestroyLater(obj, t); }
        public static void DestroyImmediate(Object obj) { if (obj) Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!go) return;
            go = go.transform.root.gameObject;
            go.SetScene(true, go.prefab);
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public bool CompareTag(string tag) { return owner.tag == tag; }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }

        internal virtual void EngineUpdate() { }
        internal virtual void OnCloned(Component original) { }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb) Engine.Refresh(mb);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, waking, live, started;
        internal List<Coroutine> routines;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            if (m == null) throw new ArgumentException("Coroutine '" + methodName + "' couldn't be started");
            return Engine.StartRoutine(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        public void StopCoroutine(string methodName)
        {
            if (routines == null) return;
            foreach (var r in routines) if (r.name == methodName) r.done = true;
            routines.RemoveAll(r => r.done);
        }
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal string name;
        internal int frame;
        internal bool done;
    }
}
