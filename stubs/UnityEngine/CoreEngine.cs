// Stand-in for the Unity engine API (not the engine itself): the frame loop and host hooks (Engine), Time and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int captureFramerate { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Engine
    {
        sealed class SceneInfo { public string name; public Action builder; public int buildIndex; }
        sealed class PendingLoad { public SceneInfo scene; public LoadSceneMode mode; public double at; }

        static readonly List<SceneInfo> scenes = new List<SceneInfo>();
        static readonly List<PendingLoad> loads = new List<PendingLoad>();
        static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<(Type, string), (MethodInfo, int)> methods = new Dictionary<(Type, string), (MethodInfo, int)>();
        static SceneInfo activeScene;
        static double now, fixedNow;

        public static bool Building { get; private set; }
        public static float AsyncLoadSeconds { get; set; }
        public static bool QuitRequested { get; private set; }
        internal static int BuildCount { get; private set; }
        internal static Scene ActiveScene { get { return activeScene == null ? new Scene(null, -1) : new Scene(activeScene.name, activeScene.buildIndex); } }

        public static void AddScene(string name, Action builder, bool inBuildList)
        {
            scenes.Add(new SceneInfo { name = name, builder = builder, buildIndex = inBuildList ? BuildCount++ : -1 });
        }

        public static void Start(int index) { LoadNow(scenes.Find(s => s.buildIndex == index), LoadSceneMode.Single); }

        public static void Quit()
        {
            QuitRequested = true;
            PlayerPrefs.Save();
        }

        public static void Build(Action action)
        {
            if (Building) { action(); return; }
            Building = true;
            try { action(); }
            finally { Building = false; }
            foreach (var go in GameObject.all.ToArray())
                if (!go.destroyed && go.transform.parentT is null) Sync(go);
        }

        public static void MarkPrefab(GameObject root)
        {
            root.SetScene(false, true);
            Sync(root);
        }

        public static void RunFrame(float seconds)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = Time.captureFramerate > 0 ? 1f / Time.captureFramerate : seconds;
            float dt = Time.unscaledDeltaTime * Time.timeScale;
            now += dt;
            while (fixedNow + Time.fixedDeltaTime <= now)
            {
                fixedNow += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                StartPending();
                foreach (var mb in Behaviours()) if (mb.live && mb.started) Call(mb, "FixedUpdate", null);
                Physics.Step();
            }
            Time.deltaTime = dt;
            StartPending();
            // No LateUpdate message is sent anywhere in this frame loop, unlike Unity, which calls
            // LateUpdate on enabled behaviours after Update and the coroutines.
            foreach (var mb in Behaviours()) if (mb.live && mb.started) Call(mb, "Update", null);
            foreach (var mb in Behaviours())
                if (mb.routines != null)
                    foreach (var co in mb.routines.ToArray())
                        if (!co.done && co.frame < Time.frameCount && !mb.destroyed && mb.owner.activeInHierarchy) Step(mb, co);
            foreach (var go in ActiveObjects())
                foreach (var c in go.components.ToArray())
                    if (!c.destroyed)
                        try { c.EngineUpdate(); } catch (Exception e) { Report(e); }
            foreach (var go in ActiveObjects())
            {
                Camera cam = go.GetComponent<Camera>();
                if (cam != null && cam.enabled)
                    foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb && mb.live) Call(mb, "OnPostRender", null);
            }
            Input.EndFrame();
            for (int i; (i = destroys.FindIndex(d => d.Value <= now)) >= 0;)
            {
                Object o = destroys[i].Key;
                destroys.RemoveAt(i);
                if (o) DestroyNow(o);
            }
            for (int i; (i = loads.FindIndex(l => l.at <= now)) >= 0;)
            {
                PendingLoad load = loads[i];
                loads.RemoveAt(i);
                LoadNow(load.scene, load.mode);
            }
        }

        // Start runs once, before a behaviour's first fixed step or update.
        static void StartPending()
        {
            foreach (var mb in Behaviours()) if (mb.live && !mb.started) { mb.started = true; Call(mb, "Start", null); }
        }

        internal static AsyncOperation QueueLoad(int buildIndex, string name, LoadSceneMode mode, float delay = 0)
        {
            // A name matches any registered scene, even one added with inBuildList false, whereas
            // Unity refuses to load by name a scene that is not in the build settings.
            SceneInfo scene = scenes.Find(s => name == null ? buildIndex >= 0 && s.buildIndex == buildIndex : s.name == name);
            if (scene == null)
            {
                Console.Error.WriteLine("Scene '" + (name ?? buildIndex.ToString()) + "' couldn't be loaded: it is not registered.");
                return null;
            }
            loads.Add(new PendingLoad { scene = scene, mode = mode, at = now + delay });
            return new AsyncOperation();
        }

        static void LoadNow(SceneInfo scene, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in GameObject.all.ToArray())
                    if (!go.destroyed && !go.persistent && !go.prefab && go.transform.parentT is null) DestroyNow(go);
                activeScene = scene;
            }
            Build(scene.builder);
        }

        static List<GameObject> ActiveObjects()
        {
            var list = new List<GameObject>();
            foreach (var go in GameObject.SceneObjects) if (go.activeInHierarchy) list.Add(go);
            return list;
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in ActiveObjects())
                foreach (var c in go.components) if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        static List<GameObject> Subtree(GameObject go, List<GameObject> list = null)
        {
            list = list ?? new List<GameObject>();
            list.Add(go);
            foreach (var child in go.transform.children) Subtree(child.owner, list);
            return list;
        }

        internal static void Sync(GameObject root)
        {
            foreach (var go in Subtree(root))
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        Wake(mb);
                        if (!go.activeInHierarchy) StopRoutines(mb);
                    }
                    else if (c is AudioSource source) source.Activate(!Building && !go.prefab && !go.destroyed && go.activeInHierarchy);
        }

        internal static void Wake(MonoBehaviour mb)
        {
            GameObject go = mb.owner;
            if (!mb.awoken && !Building && !go.prefab && !go.destroyed && !mb.destroyed && go.activeInHierarchy)
            {
                mb.awoken = mb.waking = true;
                Call(mb, "Awake", null);
                mb.waking = false;
            }
            Refresh(mb);
        }

        internal static void Refresh(MonoBehaviour mb)
        {
            GameObject go = mb.owner;
            bool on = mb.awoken && mb.enabled && !mb.destroyed && !go.destroyed && !go.prefab && go.activeInHierarchy;
            if (on && !mb.live && !Building && !mb.waking)
            {
                mb.live = true;
                Call(mb, "OnEnable", null);
            }
            else if (!on && mb.live)
            {
                mb.live = false;
                Call(mb, "OnDisable", null);
            }
        }

        static void StopRoutines(MonoBehaviour mb)
        {
            if (mb.routines == null) return;
            foreach (var co in mb.routines) co.done = true;
            mb.routines = null;
        }

        internal static void DestroyLater(Object obj, float delay)
        {
            destroys.Add(new KeyValuePair<Object, double>(obj, now + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                List<GameObject> all = Subtree(go);
                foreach (var g in all)
                    foreach (var c in g.components.ToArray()) if (c is MonoBehaviour mb) Retire(mb);
                Transform parent = go.transform.parentT;
                if (!(parent is null)) parent.children.Remove(go.transform);
                foreach (var g in all)
                {
                    g.destroyed = true;
                    foreach (var c in g.components) c.destroyed = true;
                }
                GameObject.all.RemoveAll(g => g.destroyed);
                Physics.colliders.RemoveAll(c => c.destroyed);
            }
            else if (obj is Component component)
            {
                // Destroying a Transform is silently ignored here, whereas Unity logs an error
                // that destroying the transform component is not allowed.
                if (component is Transform) return;
                if (component is MonoBehaviour mb) Retire(mb);
                component.owner.components.Remove(component);
                component.destroyed = true;
                if (component is Collider col) Physics.colliders.Remove(col);
            }
            else obj.destroyed = true;
        }

        static void Retire(MonoBehaviour mb)
        {
            if (mb.live)
            {
                mb.live = false;
                Call(mb, "OnDisable", null);
            }
            if (mb.awoken) Call(mb, "OnDestroy", null);
            StopRoutines(mb);
        }

        internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator routine, string name)
        {
            if (routine == null || !mb.owner.activeInHierarchy) return null;
            var co = new Coroutine { routine = routine, name = name };
            (mb.routines ?? (mb.routines = new List<Coroutine>())).Add(co);
            Step(mb, co);
            return co;
        }

        /// <summary>
        /// The value a coroutine yields is never read, so WaitForSeconds, WaitForFixedUpdate, a
        /// nested Coroutine or an IEnumerator all just resume on the next frame, whereas Unity
        /// waits for them; only yield null behaves as in Unity.
        /// </summary>
        static void Step(MonoBehaviour mb, Coroutine co)
        {
            co.frame = Time.frameCount;
            bool more = false;
            try { more = co.routine.MoveNext(); } catch (Exception e) { Report(e); }
            if (more) return;
            co.done = true;
            mb.routines?.Remove(co);
        }

        internal static MethodInfo FindMethod(Type type, string name) { return Lookup(type, name).Item1; }

        static (MethodInfo, int) Lookup(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; found.Item1 == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(flags))
                    if (m.Name == name && m.GetParameters().Length <= 1) { found = (m, m.GetParameters().Length); break; }
            return methods[(type, name)] = found;
        }

        internal static void Call(MonoBehaviour mb, string name, object arg)
        {
            var (method, count) = Lookup(mb.GetType(), name);
            if (method == null) return;
            // The method's return value is discarded, so the body of a Start or other message
            // declared to return IEnumerator never runs here, whereas Unity runs such a Start as a
            // coroutine.
            try { method.Invoke(mb, count == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            catch (ArgumentException e) { Report(e); }
        }

        static void Report(Exception e) { Console.Error.WriteLine(e); }
    }
}
