// Stand-in for Unity's player loop (engine not available here): the host drives frames; this holds every
// object, sends the messages, resumes coroutines, fires Invokes, destroys at end of frame and loads scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static Action<int> SceneBuilder;
        public static string[] SceneNames;
        public static bool QuitRequested { get; internal set; }

        [ThreadStatic] internal static GameObject constructingFor;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> comps = new List<Component>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(MonoBehaviour target, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
        internal static readonly List<(int index, AsyncOperation op)> pendingLoads = new List<(int, AsyncOperation)>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        static bool inFrame, pastEndOfFrame, quitSent;
        internal static double now;

        public static void Frame(float deltaTime = 1f / 60f)
        {
            inFrame = true; pastEndOfFrame = false;
            Time.Advance(deltaTime);
            now += Time.deltaTime;
            // Every load queued before this point completes at the start of this one frame, and
            // its operation reports isDone at once; in Unity an async scene load may take several
            // frames.
            foreach (var (index, op) in pendingLoads.ToArray())
            {
                pendingLoads.RemoveAt(0);
                SceneManager.Load(index);
                op.isDone = true;
            }
            foreach (Component c in comps.ToArray())
            {
                if (!Runs(c) || c.started) continue;
                c.started = true;
                if (Send(c, "Start") is IEnumerator e) ((MonoBehaviour)c).StartCoroutine(e);
            }
            // FixedUpdate runs exactly once per Frame whatever the deltaTime, unlike Unity, which
            // runs it zero or more times per frame to keep pace with Time.fixedDeltaTime.
            SendAll("FixedUpdate");
            SendAll("Update");
            foreach (Coroutine co in routines.ToArray())
                if (!co.done && !co.owner.destroyed && !co.endOfFrame && Time.frameCount >= co.readyFrame && now + 1e-6 >= co.due &&
                    (!(co.waitOn is Coroutine w) || w.done) && (!(co.waitOn is AsyncOperation a) || a.isDone))
                    Step(co);
            foreach (var inv in invokes.ToArray())
            {
                if (inv.due > now + 1e-6 || !invokes.Remove(inv) || !inv.target) continue;
                MethodInfo m = FindMethod(inv.target.GetType(), inv.method, null);
                if (m == null) Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
                else Call(inv.target, m, null);
            }
            SendAll("LateUpdate");
            // OnGUI gets one call per frame here, while Unity may call it several times per frame,
            // once for each GUI event.
            SendAll("OnGUI");
            pastEndOfFrame = true;
            foreach (Coroutine co in routines.ToArray())
                if (!co.done && !co.owner.destroyed && co.endOfFrame && Time.frameCount >= co.endFrame) Step(co);
            routines.RemoveAll(c => c.done |= c.owner.destroyed);
            // Destroys take effect only here, after LateUpdate and OnGUI, while Unity completes
            // destruction before rendering, so in Unity OnGUI no longer sees objects destroyed
            // earlier that frame.
            foreach (var d in destroys.ToArray())
                if (d.due <= now + 1e-6 && destroys.Remove(d)) DestroyNow(d.obj);
            if (QuitRequested && !quitSent)
            {
                quitSent = true;
                SendAll("OnApplicationQuit", false);
            }
            inFrame = false;
        }

        public static int RunFrames(int count, float deltaTime = 1f / 60f)
        {
            int n = 0;
            for (; n < count && !QuitRequested; n++) Frame(deltaTime);
            return n;
        }

        public static void RunSeconds(float seconds, float deltaTime = 1f / 60f) =>
            RunFrames((int)Math.Ceiling(seconds / deltaTime - 1e-4), deltaTime);

        public static GameObject CreatePrefab(string name) => new GameObject(name, false);

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parentT == null) DestroyNow(go);
            objects.Clear(); comps.Clear(); routines.Clear(); invokes.Clear(); destroys.Clear(); pendingLoads.Clear();
            Time.Reset();
            now = 0;
            SceneManager.Reset();
            Application.targetFrameRate = -1;
            QuitRequested = quitSent = false;
            SceneBuilder = null;
            Debug.Logs.Clear();
            Input.Clear(); UnityEngine.AI.NavMesh.ClearAreas(); MediaHost.Reset();
        }

        // ---- object registry ----
        internal static void Register(GameObject go) => objects.Add(go);
        internal static void Register(Component c) => comps.Add(c);
        internal static void Unregister(Component c) => comps.Remove(c);
        internal static List<GameObject> SceneObjects() => objects.FindAll(g => g.inScene && !g.destroyed);
        internal static List<Component> SceneComponents() => comps.FindAll(c => c.owner.inScene && !c.destroyed);

        internal static Component Construct(Type t, GameObject go)
        {
            GameObject before = constructingFor;
            constructingFor = go;
            try { return (Component)Cloner.Defaults(Cloner.New(t), t, 0); }
            finally { constructingFor = before; }
        }

        internal static void MarkPrefab(GameObject go) => SetInScene(go, false);
        internal static void MarkScene(GameObject go) => SetInScene(go, true);
        static void SetInScene(GameObject go, bool inScene)
        {
            go.inScene = inScene;
            foreach (Transform c in go.transform.children) SetInScene(c.gameObject, inScene);
        }

        // ---- messages ----
        static bool Runs(Component c) =>
            c is MonoBehaviour mb && !c.destroyed && c.awoken && mb.enabledFlag && c.owner.inScene && c.owner.activeInHierarchy;

        static void SendAll(string message, bool onlyRunning = true)
        {
            foreach (Component c in comps.ToArray())
                if (onlyRunning ? Runs(c) && c.started : c is MonoBehaviour && !c.destroyed && c.owner.inScene) Send(c, message);
        }

        internal static object Send(Component c, string message)
        {
            MethodInfo m = FindMethod(c.GetType(), message, null);
            return m == null ? null : Call(c, m, null);
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            int n = m.GetParameters().Length;
            if (n != (args?.Length ?? 0)) args = n == 0 ? null : new object[n];
            try { return m.Invoke(target, args); }
            catch (Exception ex) { Debug.LogError(((ex as TargetInvocationException)?.InnerException ?? ex).ToString()); return null; }
        }

        // The method of that name on the most-derived type declaring it (any access): with one parameter
        // when a value is given, else without parameters.
        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            var key = (type, name, value != null);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                MethodInfo zero = null, one = null;
                foreach (MethodInfo m in t.GetMethods(f))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == 0) zero = m;
                    else if (n == 1 && (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value))) one = m;
                }
                found = value != null ? one ?? zero : zero ?? one;
            }
            return methods[key] = found;
        }

        // Brings every component of the object and its children up or down to match the active state.
        internal static void Refresh(GameObject go)
        {
            bool active = go.inScene && !go.destroyed && go.activeInHierarchy;
            foreach (Component c in go.components.ToArray()) Refresh(c, active);
            if (!active) routines.ForEach(r => { if (ReferenceEquals(r.owner.owner, go)) r.done = true; });
            foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static void Refresh(Component c) => Refresh(c, c.owner.inScene && !c.owner.destroyed && c.owner.activeInHierarchy);

        static void Refresh(Component c, bool active)
        {
            if (!(c is Behaviour mb) || c.destroyed) return;
            if (active && !c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
                active = c.owner.inScene && !c.destroyed && c.owner.activeInHierarchy;
            }
            bool on = active && c.awoken && mb.enabledFlag;
            if (on == c.enabledNow) return;
            c.enabledNow = on;
            Send(c, on ? "OnEnable" : "OnDisable");
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float t) => destroys.Add((obj, now + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Gather(go, all);
                foreach (GameObject g in all) foreach (Component c in g.components.ToArray()) Teardown(c);
                go.transform.parentT?.children.Remove(go.transform);
                go.transform.parentT = null;
                foreach (GameObject g in all)
                {
                    objects.Remove(g);
                    g.destroyed = true;
                    foreach (Component c in g.components) { comps.Remove(c); c.destroyed = true; }
                }
            }
            else if (obj is Component c)
            {
                Teardown(c);
                c.owner.components.Remove(c);
                comps.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void Gather(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform t in go.transform.children) Gather(t.gameObject, all);
        }

        static void Teardown(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            if (c.enabledNow) { c.enabledNow = false; Send(c, "OnDisable"); }
            StopCoroutines(mb, r => true);
            invokes.RemoveAll(i => ReferenceEquals(i.target, mb));
            if (c.awoken && !c.destroyed) Send(c, "OnDestroy");
        }

        // ---- coroutines and Invoke ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.owner.inScene || !owner.owner.activeInHierarchy || owner.destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine, methodName = name };
            co.stack.Push(routine);
            routines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.done = true; return; }
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogError(ex.ToString()); co.done = true; return; }
                if (co.done) return;
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitOn = y;
                co.due = y is WaitForSeconds w ? now + w.seconds : -1;
                co.endOfFrame = y is WaitForEndOfFrame;
                co.readyFrame = Time.frameCount + 1;
                co.endFrame = inFrame && !pastEndOfFrame ? Time.frameCount : Time.frameCount + 1;
                return;
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in routines)
                if (ReferenceEquals(co.owner, owner) && !co.done && match(co)) co.done = true;
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay) => invokes.Add((target, method, now + delay));
    }
}
