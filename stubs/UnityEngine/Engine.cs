// Stand-in for the Unity engine: the player loop the host drives (life cycle, invokes, coroutines, destroy, scene loads, cloning).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// What the engine's player does around the scripts: it builds scenes through the host's
    /// builders, wakes components, runs one frame loop with a fixed step and clones prefabs.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// Each frame advances game time by exactly this step, 1/30 s, so Time.deltaTime is always
        /// that value. In Unity it is the measured length of the frame.
        /// </summary>
        public const float FrameStep = 1f / 30f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> comps = new List<Component>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly HashSet<Component> awoken = new HashSet<Component>();
        static readonly HashSet<Component> enabledCalled = new HashSet<Component>();
        static readonly HashSet<Component> started = new HashSet<Component>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static List<Component> deferred;
        static string pendingScene;

        internal struct Invocation
        {
            public readonly string method; public float at; public readonly float repeat;
            public Invocation(string method, float at, float repeat) { this.method = method; this.at = at; this.repeat = repeat; }
        }

        public static string ActiveScene { get; private set; } = "";

        /// <summary>The host names each scene and gives the code that builds its objects.</summary>
        public static void RegisterScene(string name, Action build) { sceneBuilders[name] = build; }

        /// <summary>
        /// Builds objects as a scene or prefab would hold them: components wake only when the
        /// whole block is built, so inspector fields set inside it are there in Awake.
        /// </summary>
        public static void Build(Action build)
        {
            var outer = deferred;
            deferred = new List<Component>();
            try { build(); }
            finally
            {
                var list = deferred;
                deferred = outer;
                foreach (var c in list) ComponentAdded(c);
            }
        }

        /// <summary>A prefab: an object tree that lives outside every scene until it is cloned.</summary>
        public static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name);
            go.isAsset = true;
            return go;
        }

        /// <summary>Forgets the whole world: every object, the clock and the input.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToArray()) go.destroyed = true;
            foreach (var c in comps) c.destroyed = true;
            objects.Clear(); comps.Clear(); pendingDestroy.Clear();
            awoken.Clear(); enabledCalled.Clear(); started.Clear();
            pendingScene = null; ActiveScene = "";
            Time.Reset();
            Application.isQuitting = false;
            Input.ResetAll();
            Networking.NetworkServer.ResetNetworking();
            EngineReset?.Invoke();
        }

        /// <summary>Other parts of the stand-in clear their statics here.</summary>
        internal static event Action EngineReset;
        internal static event Action<string> SceneLoaded;

        /// <summary>The host's look-up: an object by its path from a root, "/A/B", inactive ones included.</summary>
        public static GameObject FindAny(string path)
        {
            var parts = path.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (var root in SceneRoots().Where(r => r.name == parts[0]))
            {
                Transform t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
                if (t) return t.gameObject;
            }
            return null;
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => g.InScene).ToList(); }
        internal static IEnumerable<GameObject> SceneRoots() { return SceneObjects().Where(g => g.transform.parentTransform == null); }
        internal static IEnumerable<Component> SceneComponents() { return comps.Where(c => !c.destroyed && c.go.InScene).ToList(); }

        // ---------------- life cycle ----------------

        internal static void ComponentAdded(Component c)
        {
            if (!comps.Contains(c)) comps.Add(c);
            if (deferred != null) { deferred.Add(c); return; }
            if (c.go.Live) Wake(c);
        }

        static void Wake(Component c)
        {
            if (c.destroyed) return;
            if (awoken.Add(c)) CallMessage(c, "Awake");
            if (!c.destroyed && c.go.Live && (!(c is Behaviour b) || b.enabled) && enabledCalled.Add(c)) CallMessage(c, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            if (deferred != null || !go.Live) return;
            foreach (var t in go.transform.SelfAndDescendants().ToList())
                if (t.go.Live) foreach (var c in t.go.components.ToList()) Wake(c);
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (var c in go.components.ToList())
            {
                if (c is MonoBehaviour m) m.StopAllCoroutines();
                if (enabledCalled.Remove(c)) CallMessage(c, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour b, bool on)
        {
            if (on) Wake(b);
            else if (enabledCalled.Remove(b)) CallMessage(b, "OnDisable");
        }

        static bool Declares(Component c, string message) { return FindMethod(c.GetType(), message, 0) != null; }

        static bool Running(Component c) { return !c.destroyed && c.go.Live && (!(c is Behaviour b) || b.enabled); }

        /// <summary>Calls a message method by name on the component, whatever its visibility.</summary>
        internal static object CallMessage(Component target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            return m == null ? null : m.Invoke(target, args);
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (methods.TryGetValue(key, out var found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
            methods[key] = found;
            return found;
        }

        // ---------------- the frame loop ----------------

        /// <summary>Runs frames for the given span of game time.</summary>
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += FrameStep) Frame();
        }

        /// <summary>One frame: starts, engine simulation, Update, invokes and coroutines, LateUpdate, destroys.</summary>
        public static void Frame()
        {
            LoadPendingScene();
            Time.Advance(FrameStep);
            var all = comps.ToArray();
            // Objects switched on or created by another Start (a pool handing out a unit, the unit's
            // network sync made beside it) start in this pass too.
            for (bool again = true; again;)
            {
                again = false;
                all = comps.ToArray();
                foreach (var c in all)
                    if (c is MonoBehaviour && !started.Contains(c) && Running(c) && started.Add(c))
                    {
                        again = true;
                        var r = CallMessage(c, "Start") as IEnumerator;
                        if (r != null) StartCoroutine((MonoBehaviour)c, r, "Start");
                    }
            }
            foreach (var c in all) if (!c.destroyed && c.go.Live) c.EngineFrame(FrameStep);
            // Physics is stepped exactly once per frame, after Start and before Update. Unity runs
            // its fixed-timestep physics before Update as many times as elapsed time requires,
            // which can be zero or several.
            Physics.FrameStep();
            foreach (var c in all) if (c is MonoBehaviour && Declares(c, "Update") && started.Contains(c) && Running(c)) CallMessage(c, "Update");
            foreach (var c in all) if (c is MonoBehaviour m && !m.destroyed) { if (m.invocations.Count > 0) RunInvokes(m); if (m.coroutines.Count > 0) RunCoroutines(m); }
            foreach (var c in all) if (c is MonoBehaviour && Declares(c, "LateUpdate") && started.Contains(c) && Running(c)) CallMessage(c, "LateUpdate");
            Renderer.VisibilityStep();
            Input.EndFrame();
            FlushDestroys();
        }

        static void RunInvokes(MonoBehaviour m)
        {
            for (int i = 0; i < m.invocations.Count; i++)
            {
                var inv = m.invocations[i];
                if (inv.at > Time.time + 1e-4f || !m.go.Live) continue;
                if (inv.repeat > 0) { inv.at += inv.repeat; m.invocations[i] = inv; }
                else m.invocations.RemoveAt(i--);
                CallMessage(m, inv.method);
                if (m.destroyed) return;
                i = Math.Min(i, m.invocations.Count - 1);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var co = new Coroutine { root = routine, methodName = name };
            if (!owner.go.Live) return co;
            co.stack.Push(routine);
            owner.coroutines.Add(co);
            Step(co);
            return co;
        }

        static void RunCoroutines(MonoBehaviour m)
        {
            foreach (var co in m.coroutines.ToList())
            {
                if (co.done || m.destroyed) continue;
                if (co.waitFor != null && !co.waitFor.done) continue;
                if (co.waitUntil > Time.time + 1e-4f) continue;
                Step(co);
            }
            m.coroutines.RemoveAll(c => c.done);
        }

        static void Step(Coroutine co)
        {
            co.waitFor = null; co.waitUntil = 0;
            while (co.stack.Count > 0 && !co.done)
            {
                var top = co.stack.Peek();
                if (!top.MoveNext()) { co.stack.Pop(); continue; }
                switch (top.Current)
                {
                    case WaitForSeconds w: co.waitUntil = Time.time + w.seconds; return;
                    case Coroutine c: co.waitFor = c; return;
                    case IEnumerator nested: co.stack.Push(nested); continue;
                    default: return;
                }
            }
            co.done = true;
        }

        // ---------------- destroy ----------------

        internal static void ScheduleDestroy(Object obj) { pendingDestroy.Add(obj); }

        /// <summary>Carries out the destroys asked for so far; the host calls it after its own input too.</summary>
        public static void FlushDestroys()
        {
            var due = pendingDestroy.ToList();
            pendingDestroy.Clear();
            foreach (var obj in due) if (obj) DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                var tree = go.transform.SelfAndDescendants().ToList();
                foreach (var t in tree) foreach (var c in t.go.components.ToList()) DestroyComponent(c);
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                foreach (var t in tree) { t.go.destroyed = true; objects.Remove(t.go); }
            }
            else if (obj is Component c) DestroyComponent(c);
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour m) { m.StopAllCoroutines(); m.CancelInvoke(); }
            if (enabledCalled.Remove(c)) CallMessage(c, "OnDisable");
            if (awoken.Remove(c)) CallMessage(c, "OnDestroy");
            c.destroyed = true;
            started.Remove(c);
            comps.Remove(c);
            if (!(c is Transform)) c.go.components.Remove(c);
        }

        // ---------------- scenes ----------------

        internal static void RequestScene(string name)
        {
            if (!sceneBuilders.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' is not in the build");
            pendingScene = name;
        }

        /// <summary>Loads a requested scene: every object not kept by DontDestroyOnLoad goes, then the builder runs.</summary>
        public static void LoadPendingScene()
        {
            if (pendingScene == null) return;
            string name = pendingScene;
            pendingScene = null;
            foreach (var root in SceneRoots().Where(r => !r.keepOnLoad)) DestroyNow(root);
            pendingDestroy.RemoveAll(o => !o);
            ActiveScene = name;
            Build(sceneBuilders[name]);
            SceneLoaded?.Invoke(name);
        }

        // ---------------- Instantiate ----------------

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = null;
            Build(() =>
            {
                copy = CloneTree(source, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map.ToList()) if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
                copy.transform.parentTransform = null;
                copy.transform.localPosition = position ?? source.transform.position;
                copy.transform.rotation = rotation ?? source.transform.rotation;
            });
            return original is GameObject ? copy : map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(true) { name = source.name, tag = source.tag, layer = source.layer, activeSelfFlag = source.activeSelfFlag };
            map[source] = go;
            foreach (var c in source.components)
            {
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                map[c] = clone;
                if (c is Transform t) go.AttachTransform((Transform)clone);
                else { clone.go = go; go.components.Add(clone); }
            }
            foreach (var child in source.transform.children)
            {
                var cc = CloneTree(child.go, map);
                cc.transform.parentTransform = go.transform;
                go.transform.children.Add(cc.transform);
            }
            foreach (var c in go.components) if (!(c is Transform)) ComponentAdded(c);
            return go;
        }

        /// <summary>
        /// Copies what the engine serialises: every field of its own components, and the public or
        /// [SerializeField] fields of scripts. References into the cloned tree point at the copy.
        /// </summary>
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            bool engineType = from.GetType().Assembly == typeof(Engine).Assembly;
            for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    bool fieldEngine = f.DeclaringType.Assembly == typeof(Engine).Assembly;
                    if (!engineType || !fieldEngine)
                        if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!fieldEngine && !Serializable(f.FieldType)) continue;
                    f.SetValue(to, CloneValue(f.GetValue(from), map));
                }
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || typeof(Events.UnityEventBase).IsAssignableFrom(t) || (t.IsValueType && t.Namespace == "UnityEngine")
                || (t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType);
        }

        internal static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CloneValue(a.GetValue(i), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(CloneValue(item, map));
                    return copy;
                case Events.UnityEventBase e: return e.CloneFor(map);
                default:
                    var type = value.GetType();
                    if (type.IsValueType || type == typeof(string) || !type.IsSerializable || typeof(Delegate).IsAssignableFrom(type)) return value;
                    var obj = Activator.CreateInstance(type, true);
                    foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        f.SetValue(obj, CloneValue(f.GetValue(value), map));
                    return obj;
            }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        internal static void Advance(float dt) { deltaTime = dt; time += dt; }
        internal static void Reset() { time = 0; deltaTime = 0; }
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to standard error here, unlike Unity, which writes them to its console and
        /// log file.
        /// </summary>
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        /// <summary>
        /// Does nothing here, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    /// <summary>
    /// Holds only two platforms, unlike Unity's much longer list.
    /// </summary>
    public enum RuntimePlatform { WindowsEditor, Android }

    /// <summary>
    /// The platform property always reports Android here, while Unity reports the platform actually
    /// running.
    /// </summary>
    public static class Application
    {
        /// <summary>The platform the game believes it runs on: Android, the phone build.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        /// <summary>The folder for saves: the UNITY_PERSISTENT_DATA_PATH environment variable, else the user's data folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                // Unity uses a fixed folder for each platform. Here the path comes from this
                // environment variable, or else a UnityGame folder under local application data,
                // and each read creates the folder if needed.
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityGame");
                System.IO.Directory.CreateDirectory(path);
                return path;
            }
        }

        public static bool isQuitting { get; internal set; }
        /// <summary>
        /// Only sets isQuitting here, and nothing shuts down. A Unity player closes, while the
        /// Unity editor ignores the call.
        /// </summary>
        public static void Quit() { isQuitting = true; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>As in the engine, the scene is swapped at the start of the next frame.</summary>
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
    }
}
