// Stand-in for the Unity engine API (not the engine itself): GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, persistent, prefab;

        public Transform transform { get; private set; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            all.Add(this);
            Attach(new Transform());
            foreach (var type in components) AddComponent(type);
        }

        internal GameObject(GameObject source)
        {
            name = source.name;
            tag = source.tag;
            layer = source.layer;
            active = source.active;
            all.Add(this);
        }

        internal static IEnumerable<GameObject> SceneObjects
        {
            get
            {
                for (int i = 0; i < all.Count; i++)
                    if (!all[i].destroyed && !all[i].prefab) yield return all[i];
            }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; !(t is null); t = t.parentT)
                    if (!t.owner.active) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.Sync(this);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(this, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            foreach (var c in go.components) if (c is T t) list.Add(t);
            foreach (var child in go.transform.children)
                if (includeInactive || child.owner.active) Collect(child.owner, list, includeInactive);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (components.Find(c => r.required.IsInstanceOfType(c)) == null) AddComponent(r.required);
            if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(type);
            var added = (Component)Activator.CreateInstance(type, true);
            Attach(added);
            if (added is MonoBehaviour mb) Engine.Wake(mb);
            return added;
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
            if (c is Transform t) transform = t;
            if (c is Collider col) Physics.colliders.Add(col);
        }

        Transform ReplaceTransform(Type type)
        {
            Transform old = transform;
            if (type.IsInstanceOfType(old)) return old;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.owner = this;
            t.localPosition = old.localPosition;
            t.localRotation = old.localRotation;
            t.localScale = old.localScale;
            t.parentT = old.parentT;
            t.children = old.children;
            if (!(t.parentT is null)) t.parentT.children[t.parentT.children.IndexOf(old)] = t;
            foreach (var child in t.children) child.parentT = t;
            components[components.IndexOf(old)] = t;
            transform = t;
            old.destroyed = true;
            return t;
        }

        internal void SetScene(bool persistent, bool prefab)
        {
            this.persistent = persistent;
            this.prefab = prefab;
            foreach (var child in transform.children) child.owner.SetScene(persistent, prefab);
        }

        internal void Message(string method, object arg)
        {
            if (prefab || destroyed) return;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed) Engine.Call(mb, method, arg);
        }

        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            foreach (var go in SceneObjects)
                if (go.activeInHierarchy && PathMatches(go.transform, path)) return go;
            return null;
        }

        static bool PathMatches(Transform t, string[] path)
        {
            for (int i = path.Length - 1; i >= 0; i--)
            {
                if (i == 0 && path[0].Length == 0) return t is null;
                if (t is null || t.owner.name != path[i]) return false;
                t = t.parentT;
            }
            return true;
        }

        /// <summary>
        /// Any string works as a tag in this stub, so searching for an undefined tag just finds
        /// nothing, whereas Unity raises an error for a tag not defined in the Tag Manager.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var go in SceneObjects) if (go.tag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in SceneObjects) if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
    }
}
