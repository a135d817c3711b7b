// Stand-in for the Unity player loop, written for the scripts in src/: the host (example/ or a test)
// registers one scene builder per build index, loads a scene and runs frames. Each frame follows
// Unity's order: Start, FixedUpdate at fixed steps with trigger and collision messages, Update,
// coroutines and Invoke, LateUpdate, OnGUI, WaitForEndOfFrame, then destroys and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Hosting
{
    public static class Engine
    {
        internal enum Phase { Update, EndOfFrame }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        static readonly List<(Object target, float at)> destroys = new List<(Object, float)>();
        static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static List<MonoBehaviour> deferredAwake;
        static int? pendingLoad;

        public static int ActiveScene { get; private set; } = -1;
        public static bool QuitRequested { get; internal set; }
        /// Frames per second of game time that Run uses.
        public static float FrameRate = 60f;
        /// Called after every frame; the example uses it to pace frames with the clock.
        public static Action AfterFrame;
        public static Action BeforeFrame;

        public static void RegisterScene(int buildIndex, Action build) => builders[buildIndex] = build;

        /// Forgets every object, script and scene (tests start each case from here).
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList()) DestroyNow(go);
            objects.Clear(); scripts.Clear(); destroys.Clear(); invokes.Clear(); builders.Clear();
            pendingLoad = null; deferredAwake = null; ActiveScene = -1; QuitRequested = false;
            AfterFrame = null; BeforeFrame = null;
            Time.Reset(); Input.Reset(); Physics.Reset(); GUI.Reset();
        }

        internal static void Register(GameObject go) => objects.Add(go);
        internal static IEnumerable<GameObject> SceneObjects() => objects.Where(g => !g.destroyed && !g.isPrefab);

        /// Marks an object (and its children) as a prefab asset: it is not part of any scene, its
        /// scripts never run, and Instantiate makes live copies of it.
        public static GameObject MakePrefab(GameObject go)
        {
            foreach (GameObject g in go.transform.Hierarchy()) { g.isPrefab = true; g.keep = true; }
            return go;
        }

        internal static void ScriptAdded(MonoBehaviour mb)
        {
            scripts.Add(mb);
            if (deferredAwake != null) deferredAwake.Add(mb);
            else if (mb.gameObject.activeInHierarchy && !mb.gameObject.isPrefab) Awake(mb);
        }

        static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            Messages.Send(mb, "Awake");
            if (mb.enabled && !mb.destroyed) Messages.Send(mb, "OnEnable");
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.awoken && mb.gameObject.activeInHierarchy && !mb.gameObject.isPrefab) Messages.Send(mb, mb.enabled ? "OnEnable" : "OnDisable");
        }

        /// Objects created inside this call get their Awake only after it returns, the way a scene's
        /// objects have their fields filled before any Awake runs.
        public static void Build(Action build)
        {
            bool outer = deferredAwake == null;
            if (outer) deferredAwake = new List<MonoBehaviour>();
            try { build(); }
            finally
            {
                if (outer)
                {
                    var list = deferredAwake;
                    deferredAwake = null;
                    foreach (MonoBehaviour mb in list)
                        if (mb.gameObject.activeInHierarchy && !mb.gameObject.isPrefab) Awake(mb);
                }
            }
        }

        internal static void Activated(GameObject go)
        {
            if (deferredAwake != null || go.isPrefab) return;
            foreach (GameObject g in go.transform.Hierarchy())
                if (g.activeInHierarchy)
                    foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                        if (!mb.awoken) Awake(mb);
                        else if (mb.enabled) Messages.Send(mb, "OnEnable");
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (GameObject g in go.transform.Hierarchy())
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                {
                    mb.StopAllCoroutines();
                    if (mb.awoken && mb.enabled) Messages.Send(mb, "OnDisable");
                }
        }

        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy && !mb.gameObject.isPrefab;

        static void SendAll(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in scripts.ToList())
                if (Runs(mb) && mb.started) Messages.Send(mb, message, args);
        }

        static void StartNew()
        {
            for (bool any = true; any;)
            {
                any = false;
                foreach (MonoBehaviour mb in scripts.ToList())
                    if (Runs(mb) && !mb.started) { mb.started = true; any = true; Messages.Send(mb, "Start"); }
            }
        }

        static void RunCoroutines(Phase phase)
        {
            foreach (MonoBehaviour mb in scripts.ToList())
            {
                if (mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
                foreach (Coroutine co in mb.coroutines.ToList())
                    if (!mb.destroyed && co.ReadyIn(phase)) co.Advance();
                mb.coroutines.RemoveAll(c => c.done);
            }
        }

        /// Runs one frame of dt seconds of unscaled time.
        public static void Frame(float dt)
        {
            BeforeFrame?.Invoke();
            Time.BeginFrame(dt);
            StartNew();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f && Time.timeScale > 0)
            {
                Time.BeginFixed();
                StartNew();
                SendAll("FixedUpdate");
                Physics.Step();
                Time.EndFixed();
            }
            SendAll("Update");
            foreach (var inv in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(inv);
                if (!inv.owner.destroyed && inv.owner.gameObject.activeInHierarchy) Messages.Send(inv.owner, inv.method);
            }
            RunCoroutines(Phase.Update);
            SendAll("LateUpdate");
            GUI.BeginFrame();
            SendAll("OnGUI");
            RunCoroutines(Phase.EndOfFrame);
            Input.EndFrame();
            foreach (var d in destroys.Where(d => d.at <= Time.time).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.target);
            }
            if (pendingLoad is int n) { pendingLoad = null; LoadScene(n); }
            AfterFrame?.Invoke();
        }

        /// Runs frames at FrameRate for the given seconds of game time.
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds * FrameRate));
            for (int i = 0; i < frames && !QuitRequested; i++) Frame(1f / FrameRate);
        }

        internal static void ScheduleDestroy(Object obj, float delay) => destroys.Add((obj, Time.time + delay));
        internal static void ScheduleInvoke(MonoBehaviour mb, string method, float delay) => invokes.Add((mb, method, Time.time + delay));
        internal static void RequestLoad(int index) => pendingLoad = index;

        static void DestroyNow(Object target)
        {
            // Objects go without OnDisable or OnDestroy, here and when a scene load or Reset
            // removes them, whereas Unity sends both to destroyed scripts that had been active.
            if (target.destroyed) return;
            if (target is GameObject go)
            {
                foreach (GameObject g in go.transform.Hierarchy().Reverse().ToList())
                {
                    foreach (Component c in g.components) c.destroyed = true;
                    g.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.SetParent(null, false);
                scripts.RemoveAll(s => s.destroyed);
            }
            else if (target is Component c && !(c is Transform))
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour mb) scripts.Remove(mb);
            }
        }

        /// Loads a scene now: every object not kept by DontDestroyOnLoad goes, the builder makes the
        /// new scene's objects, their Awake runs, then OnLevelWasLoaded is sent to every script.
        public static void LoadScene(int index)
        {
            if (!builders.TryGetValue(index, out Action build))
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.keep && !g.destroyed).ToList()) DestroyNow(go);
            ActiveScene = index;
            Build(build);
            foreach (MonoBehaviour mb in scripts.ToList())
                if (Runs(mb)) Messages.Send(mb, "OnLevelWasLoaded", index);
        }

        internal static void Quit()
        {
            foreach (MonoBehaviour mb in scripts.ToList())
                if (!mb.destroyed && mb.awoken) Messages.Send(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
            QuitRequested = true;
        }

        /// The active scripts of the given type, in the order they were added.
        public static IEnumerable<T> Scripts<T>() => scripts.Where(s => Runs(s)).OfType<T>();
        public static IEnumerable<MonoBehaviour> RunningScripts() => scripts.Where(Runs);
        public static IEnumerable<GameObject> Objects() => SceneObjects();
        public static bool IsKept(GameObject go) => go.transform.root.gameObject.keep;
        public static IEnumerable<GameObject> Roots() => SceneObjects().Where(g => g.transform.parent == null);
    }

    /// Finds and calls Unity message methods (Awake, Update, OnTriggerEnter...) by name.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
            return cache[(type, name)] = m;
        }

        internal static void Send(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = Find(mb.GetType(), name);
            if (m == null) return;
            int n = m.GetParameters().Length;
            try
            {
                object result = m.Invoke(mb, n == 0 ? null : args.Take(n).ToArray());
                // Only Start is run as a coroutine, whereas Unity also runs coroutine forms of
                // messages such as OnCollisionEnter and OnTriggerEnter.
                if (result is IEnumerator routine && name == "Start") mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }

    /// Instantiate: copies a hierarchy, its components and their serialized fields, pointing
    /// references to objects inside the copied hierarchy at their copies.
    internal static class Cloning
    {
        static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform) };

        internal static GameObject CopyHierarchy(GameObject source, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject root = null;
            // The copies' Awake waits until the outermost Build returns, so an Instantiate made
            // while a scene is being built wakes its copies only after the whole scene. Unity runs
            // their Awake before Instantiate returns.
            Engine.Build(() =>
            {
                root = CopyObject(source, null, map);
                root.name = source.name + "(Clone)";
                root.transform.position = position ?? source.transform.position;
                root.transform.rotation = rotation ?? source.transform.rotation;
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
                foreach (var pair in map)
                    if (pair.Value is MonoBehaviour mb) Engine.ScriptAdded(mb);
            });
            return root;
        }

        static GameObject CopyObject(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var transform = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
            var go = new GameObject(source.name, transform) { tag = source.tag, layer = source.layer };
            Engine.Register(go);
            map[source] = go;
            map[source.transform] = transform;
            if (source.transform is RectTransform sr) ((RectTransform)transform).rect = sr.rect;
            transform.localScale = source.transform.localScale;
            if (parent != null) transform.SetParent(parent, false);
            transform.localPosition = source.transform.localPosition;
            transform.localRotation = source.transform.localRotation;
            if (!source.activeSelf) go.SetActive(false);
            foreach (Component c in source.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children) CopyObject(child.gameObject, transform, map);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour fb) ((Behaviour)to).enabled = fb.enabled;
            for (Type t = from.GetType(); t != null && !engineBases.Contains(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    // Values other than Unity objects, arrays and generic lists are copied as
                    // references, so a plain class instance is shared by source and copy. Fields
                    // of types Unity does not serialize, and public fields marked NonSerialized,
                    // are copied too. Unity's Instantiate gives each serializable class field its
                    // own copy and copies neither kind.
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out Object copy) ? copy : o;
                case Array a:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(Remap(arr.GetValue(i), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(Remap(item, map));
                    return newList;
                default: return value;
            }
        }
    }
}
