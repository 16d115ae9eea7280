// Stand-in for the Unity engine's player loop. Not a Unity API: this is the part the host and tests drive.
// One frame is one fixed step of simulated time: Start, FixedUpdate, physics, Update, coroutines, Invoke,
// LateUpdate, then pending destroys. The clock moves only with Step, so a long race runs in seconds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameStep = 0.02f;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour mb, string name, float at, float rate)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static bool suspended;
        static string pendingScene;

        internal static bool assetMode;
        /// <summary>Host hook: builds the objects of the named scene (SceneManager.LoadScene).</summary>
        public static Action<string> SceneBuilder;
        /// <summary>Prefabs and assets that Resources.Load returns, by path.</summary>
        public static readonly Dictionary<string, Object> Resources = new Dictionary<string, Object>();
        /// <summary>Called once a frame before Update, with the simulated time (device simulations).</summary>
        public static readonly List<Action<float>> FrameHooks = new List<Action<float>>();
        /// <summary>Exceptions thrown by the game's code during the loop, as the engine logs them.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Runs the builder with new objects kept out of the scene, as assets (prefabs).</summary>
        public static T AsAsset<T>(Func<T> build)
        {
            bool was = assetMode; assetMode = true;
            try { return build(); } finally { assetMode = was; }
        }

        /// <summary>Builds a scene as the engine loads one: every field is set before the first Awake, which then
        /// runs for the new objects in the order they were made.</summary>
        public static void BuildScene(Action build)
        {
            int first = objects.Count;
            bool was = suspended; suspended = true;
            try { build(); } finally { suspended = was; }
            foreach (var go in objects.Skip(first).ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray()) if (!mb.awoken) Wake(mb);
        }

        public static IEnumerable<GameObject> Scene() => objects.Where(o => !o.destroyed).ToArray();

        internal static void Register(GameObject go) { if (!go.isAsset) objects.Add(go); }
        internal static void MarkAsset(GameObject go)
        {
            go.isAsset = true; objects.Remove(go);
            foreach (var c in go.transform.children) MarkAsset(c.gameObject);
        }

        // ---- lifecycle -----------------------------------------------------------------------------

        internal static void Added(Component c)
        {
            if (suspended || c.gameObject.isAsset || !(c is MonoBehaviour mb) || !c.gameObject.activeInHierarchy) return;
            Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.isActiveAndEnabled) Call(mb, "OnEnable");
        }

        internal static Dictionary<GameObject, bool> ActiveStates(GameObject go)
        {
            var d = new Dictionary<GameObject, bool>();
            void Walk(GameObject g) { d[g] = g.activeInHierarchy; foreach (var c in g.transform.children) Walk(c.gameObject); }
            Walk(go);
            return d;
        }

        internal static void ActivationChanged(Dictionary<GameObject, bool> before)
        {
            if (suspended) return;
            foreach (var kv in before)
            {
                GameObject g = kv.Key;
                if (g.isAsset || g.destroyed) continue;
                bool now = g.activeInHierarchy;
                if (now == kv.Value) continue;
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (now) Wake(mb);
                    else
                    {
                        if (mb.enabledFlag && mb.awoken) Call(mb, "OnDisable");
                        coroutines.RemoveAll(c => c.owner == mb);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b, bool was)
        {
            if (!(b is MonoBehaviour mb) || suspended || b.gameObject.isAsset) return;
            bool now = b.isActiveAndEnabled;
            if (now && !was) Wake(mb);
            else if (was && !now) Call(mb, "OnDisable");
        }

        internal static MethodInfo FindMethod(Type t, string name, int argc)
        {
            if (methods.TryGetValue((t, name, argc), out var m)) return m;
            for (Type k = t; k != null && m == null; k = k.BaseType)
                m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc);
            methods[(t, name, argc)] = m;
            return m;
        }

        /// <summary>Calls a message on a behaviour, as the engine does by name; returns whether it exists.</summary>
        public static bool Call(MonoBehaviour mb, string name, params object[] args)
        {
            var m = FindMethod(mb.GetType(), name, args.Length);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(mb, args);
                if (r is IEnumerator e) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { LogException(ex.InnerException); }
            return true;
        }

        public static void LogException(Exception ex)
        {
            Exceptions.Add(ex);
            Debug.LogError(ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace);
        }

        // ---- the loop ----------------------------------------------------------------------------------

        /// <summary>Runs the player loop for the given simulated seconds.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameStep));
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>One frame.</summary>
        public static void Step()
        {
            if (pendingScene != null) ApplySceneLoad();
            Input.BeginFrame();
            float dt = FrameStep * Time.timeScale;
            Time.deltaTime = dt;
            Time.unscaledDeltaTime = FrameStep;
            Time.time += dt;
            Time.realtimeSinceStartup += FrameStep;
            Time.frameCount++;

            // A behaviour made during another's Start starts in the same frame, before any Update.
            List<MonoBehaviour> fresh;
            while ((fresh = Behaviours().Where(mb => !mb.started && mb.isActiveAndEnabled).ToList()).Count > 0)
                foreach (var mb in fresh) if (!mb.started && mb.isActiveAndEnabled) { mb.started = true; Call(mb, "Start"); }
            if (dt > 0)
            {
                // Each frame with moving time runs FixedUpdate and the physics step exactly once,
                // with deltaTime and the step both equal to fixedDeltaTime times timeScale; Unity
                // keeps the step at fixedDeltaTime and runs it as many times (zero, one or
                // several) as the elapsed scaled time needs. With a fixedDeltaTime of 0.02 and a
                // timeScale of 0.5, this gives one 0.01 step a frame where Unity would run a 0.02
                // step every other frame, and a fixedDeltaTime other than FrameStep makes physics
                // time drift from Time.time.
                float keep = Time.deltaTime; Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
                foreach (var mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled) Call(mb, "FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime * Time.timeScale);
                Resume(c => c.waitingFor is WaitForFixedUpdate);
                Time.deltaTime = keep;
            }
            foreach (var hook in FrameHooks.ToArray()) hook(Time.time);
            foreach (var mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled) Call(mb, "Update");
            Resume(Ready);
            RunInvokes();
            foreach (var mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled) Call(mb, "LateUpdate");
            Resume(c => c.waitingFor is WaitForEndOfFrame);
            foreach (var d in destroys.Where(d => d.at <= Time.time).ToArray()) { destroys.Remove(d); DestroyNow(d.obj); }
            Input.EndFrame();
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb && !mb.destroyed) list.Add(mb);
            return list;
        }

        // ---- coroutines ---------------------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            var c = new Coroutine { owner = mb, root = routine };
            if (routine == null) { c.done = true; return c; }
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static bool Ready(Coroutine c)
        {
            switch (c.waitingFor)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= c.resumeAt;
                case Coroutine other: return other.done;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case AsyncOperation op: return op.isDone;
                case WaitForFixedUpdate _: case WaitForEndOfFrame _: return false;
                default: return true;
            }
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || !coroutines.Contains(c)) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { Stop(c); continue; }
                if (ready(c)) Advance(c);
            }
        }

        static void Advance(Coroutine c)
        {
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { LogException(ex); Stop(c); return; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is CustomYieldInstruction || y is YieldInstruction || y == null || !(y is IEnumerator))
                {
                    c.waitingFor = y;
                    if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                    return;
                }
                c.stack.Push((IEnumerator)y);
            }
            Stop(c);
        }

        static void Stop(Coroutine c) { c.done = true; coroutines.Remove(c); }

        internal static void StopCoroutine(MonoBehaviour mb, object key)
        {
            foreach (var c in coroutines.Where(c => c.owner == mb).ToArray())
                if (key == null || c == key || c.root == key || (key is string s && c.root?.GetType().Name.Contains("<" + s + ">") == true))
                    Stop(c);
        }

        // ---- Invoke -------------------------------------------------------------------------------------

        internal static void Invoke(MonoBehaviour mb, string name, float time, float rate) => invokes.Add((mb, name, Time.time + time, rate));
        internal static void CancelInvoke(MonoBehaviour mb, string name) => invokes.RemoveAll(i => i.mb == mb && (name == null || i.name == name));
        internal static bool IsInvoking(MonoBehaviour mb, string name) => invokes.Any(i => i.mb == mb && (name == null || i.name == name));

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (inv.at > Time.time || !invokes.Contains(inv)) continue;
                invokes.Remove(inv);
                if (inv.mb.destroyed) continue;
                if (inv.rate > 0) invokes.Add((inv.mb, inv.name, inv.at + inv.rate, inv.rate));
                if (inv.mb.gameObject.activeInHierarchy) Call(inv.mb, inv.name);
            }
        }

        // ---- destroy ------------------------------------------------------------------------------------

        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            destroys.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            // A Transform passed here destroys its whole game object with its children, while
            // Unity refuses to destroy a Transform component and only logs an error.
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyComponent(c);
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
                go.destroyed = true;
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component comp) { DestroyComponent(comp); comp.gameObject.components.Remove(comp); }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb && mb.awoken && !c.gameObject.isAsset)
            {
                if (mb.isActiveAndEnabled) Call(mb, "OnDisable");
                Call(mb, "OnDestroy");
            }
            coroutines.RemoveAll(k => k.owner == c);
            invokes.RemoveAll(i => i.mb == c);
            c.destroyed = true;
        }

        // ---- Instantiate --------------------------------------------------------------------------------

        internal static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            bool wasAsset = assetMode, wasSuspended = suspended;
            assetMode = false; suspended = true;
            GameObject copy;
            try
            {
                copy = CloneTree(src, map);
                foreach (var kv in map.ToArray()) if (kv.Key is Component sc) CopyFields(sc, (Component)kv.Value, map);
                copy.name = src.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, false);
                if (pos.HasValue) { copy.transform.position = pos.Value; copy.transform.rotation = rot.Value; }
            }
            finally { assetMode = wasAsset; suspended = wasSuspended; }
            if (!suspended) WakeTree(copy);
            return original is GameObject ? copy : map[original];
        }

        static void WakeTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray()) Wake(mb);
            foreach (var c in go.transform.children.ToArray()) WakeTree(c.gameObject);
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var types = src.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0];
            var go = new GameObject(src.name, types) { tag = src.tag, layer = src.layer };
            go.activeSelfFlag = src.activeSelfFlag;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = go;
                if (c is Behaviour b) ((Behaviour)n).enabledFlag = b.enabledFlag;
                go.components.Add(n);
                map[c] = n;
            }
            foreach (var child in src.transform.children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
            }
            return go;
        }

        static readonly Type[] baseTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform) };

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && !baseTypes.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // For types of the Game assembly only public and [SerializeField] fields are
                    // copied, as in Unity, though readonly ones are copied too; for types of other
                    // assemblies every field not marked [NonSerialized] is copied, private ones
                    // included, where Unity would copy only serialized fields.
                    bool game = t.Assembly.GetName().Name == "Game";
                    if (f.IsNotSerialized || (game && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
        }

        /// <summary>
        /// Array and List&lt;T&gt; contents are copied, with references into the cloned tree moved
        /// to the clones, but any other reference, such as a Dictionary or an instance of a
        /// serializable class, is shared by original and copy, whereas Unity's Instantiate gives
        /// the copy its own value of each serializable class and copies no Dictionary at all.
        /// </summary>
        static object Remap(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Array a:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) if (arr.GetValue(i) is Object e) arr.SetValue(Remap(e, map), i);
                    return arr;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(Remap(e, map));
                    return nl;
                default: return v;
            }
        }

        // ---- scenes ---------------------------------------------------------------------------------------

        public static string ActiveScene { get; private set; } = "";

        internal static void LoadScene(string name) { pendingScene = name; }

        /// <summary>Replaces the scene now: what is not DontDestroyOnLoad goes, the host builds the new one.</summary>
        public static void ApplySceneLoad()
        {
            string name = pendingScene; pendingScene = null;
            if (name == null) return;
            foreach (var go in objects.Where(o => o.transform.parent == null && !o.transform.root.gameObject.keepOnLoad).ToArray()) DestroyNow(go);
            destroys.RemoveAll(d => d.obj.destroyed);
            ActiveScene = name;
            Debug.Log("[engine] scene loaded: " + name);
            SceneBuilder?.Invoke(name);
        }

        /// <summary>Forgets every object, coroutine and timer, and sets the clock back: a fresh start.</summary>
        public static void Reset()
        {
            foreach (var go in objects.Where(o => o.transform.parent == null).ToArray()) DestroyNow(go);
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); Resources.Clear(); FrameHooks.Clear(); Exceptions.Clear();
            pendingScene = null; ActiveScene = "";
            Time.Reset();
            Random.InitState(1);
            Input.EndFrame();
        }
    }
}
