// Stand-in for the Unity engine API (not the engine itself): Object.Instantiate, a deep copy of an object's hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly MethodInfo shallowCopy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, Quaternion.identity); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, false, position, rotation); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null, Quaternion.identity); }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Clone(original, parent, worldPositionStays, null, Quaternion.identity);
        }

        static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                Object copy = original.Copy();
                map[original] = copy;
                CopyFields(copy, map);
                return copy;
            }
            GameObject root = CopyTree(source, map);
            var pairs = new List<KeyValuePair<object, object>>(map);
            foreach (var pair in pairs) if (pair.Value is Component) CopyFields(pair.Value, map);
            root.name = source.name + "(Clone)";
            Transform t = root.transform, from = source.transform;
            t.parentT = null;
            if (position.HasValue)
            {
                t.localPosition = position.Value;
                t.localRotation = rotation;
            }
            else if (parent is null || worldSpace)
            {
                t.localPosition = from.position;
                t.localRotation = from.rotation;
            }
            if (!(parent is null)) t.Attach(parent, worldSpace);
            foreach (var pair in pairs) if (pair.Key is Component c) ((Component)pair.Value).OnCloned(c);
            Engine.Sync(root);
            return original is Component ? (Object)map[original] : root;
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source);
            map[source] = go;
            foreach (var c in source.components)
            {
                // Copy uses MemberwiseClone, so every field of a component is carried over,
                // private and non-serialized ones included, whereas Unity's Instantiate copies
                // only serialized fields and leaves the rest at their initial values.
                var copy = (Component)c.Copy();
                if (copy is MonoBehaviour mb)
                {
                    mb.awoken = mb.waking = mb.live = mb.started = false;
                    mb.routines = null;
                }
                map[c] = copy;
                go.Attach(copy);
            }
            foreach (var child in source.transform.children) CopyTree(child.owner, map);
            return go;
        }

        static void CopyFields(object target, Dictionary<object, object> map)
        {
            foreach (var f in Fields(target.GetType()))
            {
                object value = f.GetValue(target), copy = Remap(value, map);
                if (!ReferenceEquals(value, copy)) f.SetValue(target, copy);
            }
        }

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.FieldType.IsValueType && f.FieldType != typeof(string)) list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object o) return map.TryGetValue(o, out var clone) ? clone : o;
            if (map.TryGetValue(value, out var done)) return done;
            Type type = value.GetType();
            object copy;
            if (value is Delegate d)
            {
                Delegate[] list = d.GetInvocationList();
                for (int i = 0; i < list.Length; i++)
                    if (list[i].Target is Object target && map.TryGetValue(target, out var bound))
                        list[i] = Delegate.CreateDelegate(list[i].GetType(), bound, list[i].Method);
                copy = Delegate.Combine(list);
            }
            else if (value is Array array)
            {
                var a = (Array)array.Clone();
                map[value] = a;
                if (a.Rank == 1 && !type.GetElementType().IsValueType)
                    for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
                return a;
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(type);
                map[value] = l;
                foreach (var item in (IList)value) l.Add(Remap(item, map));
                return l;
            }
            else if (type.Assembly == typeof(Object).Assembly)
            {
                copy = shallowCopy.Invoke(value, null);
                map[value] = copy;
                CopyFields(copy, map);
                return copy;
            }
            else return value;
            map[value] = copy;
            return copy;
        }
    }
}
