// Stand-in for Unity's player loop and Time. EngineLoop is stand-in only (not Unity API): Frame() runs one
// frame: new behaviours' Start, Update, coroutine steps, Invoke timers, Ticked handlers (tweens, clips,
// ...), then the destroys due at the end of the frame. The clock is simulated: FrameStep per frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameStep = 1f / 30f;
        // Raised once per frame after Update, the coroutines and the Invoke timers.
        public static event Action Ticked;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<(Object obj, double at)> timedDestroy = new List<(Object, double)>();
        internal static int suspend; // > 0 while objects are being built or cloned: no messages
        // Stand-in only: run by Reset() (the tweens clear themselves here).
        public static event Action ResetHook;

        internal sealed class Invocation { public MonoBehaviour target; public string method; public double at; }

        // Stand-in only: runs build (code that creates objects and sets their fields, as a scene file
        // would) with the messages held back, then sends Awake/OnEnable to everything now live, root by root
        // in hierarchy order. SceneManager.LoadScene runs its builder this way.
        public static void Build(Action build)
        {
            suspend++;
            try { build(); }
            finally { suspend--; }
            if (suspend > 0) return;
            foreach (var go in objects.ToArray())
                if (go.Alive && go.transform.parent == null) go.RefreshTree();
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Ceiling(seconds / FrameStep - 1e-3);
            for (int i = 0; i < n; i++) Frame();
        }

        public static void Frame()
        {
            Time.Advance();
            Input.NextFrame();
            var snapshot = components.ToArray();
            foreach (var c in snapshot)
                if (c is MonoBehaviour b && !b.destroyed && b.enableSent && !b.started)
                {
                    b.started = true;
                    if (Call(b, "Start") is IEnumerator e && b.Alive) b.StartCoroutine(e);
                }
            foreach (var c in snapshot)
                if (c is MonoBehaviour b && !b.destroyed && b.enableSent && b.started) Call(b, "Update");

            foreach (var co in coroutines.ToArray())
                if (!co.done && co.lastFrame != Time.frameCount && Ready(co)) Step(co);
            coroutines.RemoveAll(co => co.done);

            foreach (var inv in invokes.ToArray())
                if (Time.timeAsDouble >= inv.at - 1e-6 && invokes.Remove(inv) && inv.target.Alive) Call(inv.target, inv.method);

            if (Ticked != null)
                foreach (Action h in Ticked.GetInvocationList())
                    try { h(); } catch (Exception e) { Debug.LogError(e); }

            foreach (var d in timedDestroy.ToArray())
                if (Time.timeAsDouble >= d.at - 1e-6) { timedDestroy.Remove(d); pendingDestroy.Add(d.obj); }
            for (int guard = 0; pendingDestroy.Count > 0 && guard < 100; guard++)
            {
                var list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        // Stand-in for quitting the application: OnApplicationQuit to the live behaviours, then every
        // object is destroyed (OnDisable, OnDestroy).
        public static void Quit()
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour b && b.Alive && b.gameObject.IsLive) Call(b, "OnApplicationQuit");
            DestroyAll();
        }

        // Destroys every GameObject (prefab assets too), clears the queues, resets the clock,
        // Time.timeScale = 1, Input and the tweens.
        public static void Reset()
        {
            DestroyAll();
            coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear(); timedDestroy.Clear();
            objects.Clear(); components.Clear();
            suspend = 0;
            Time.ResetClock();
            Input.ResetState();
            ResetHook?.Invoke();
        }

        static void DestroyAll()
        {
            foreach (var go in objects.ToArray())
                if (go.Alive && go.transform.parent == null) DestroyNow(go);
            objects.RemoveAll(o => o.destroyed); components.RemoveAll(c => c.destroyed);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj is null || obj.destroyed) return;
            if (t > 0) timedDestroy.Add((obj, Time.timeAsDouble + t));
            else if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                void Walk(GameObject g) { all.Add(g); foreach (var ch in g.transform.children) Walk(ch.gameObject); }
                Walk(go);
                foreach (var g in all)
                    foreach (var c in g.components.ToArray())
                        if (c is Behaviour b && b.enableSent) { b.enableSent = false; Call(b, "OnDisable"); }
                foreach (var g in all)
                    foreach (var c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.CancelInvoke(); }
                        if (c is Behaviour b && b.awoken && !b.destroyed) Call(b, "OnDestroy");
                    }
                foreach (var g in all)
                {
                    foreach (var c in g.components) c.destroyed = true;
                    g.destroyed = true;
                }
                go.transform.parentField?.children.Remove(go.transform);
                go.transform.parentField = null;
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying the Transform component is not permitted."); return; }
                if (c is Behaviour b && b.enableSent) { b.enableSent = false; Call(b, "OnDisable"); }
                if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.CancelInvoke(); }
                if (c is Behaviour behaviour && behaviour.awoken) Call(behaviour, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        // Scene unload: every root object not kept by DontDestroyOnLoad, and not a prefab asset, goes now.
        internal static void UnloadScene()
        {
            foreach (var go in objects.ToArray())
                if (go.Alive && go.transform.parent == null && !go.dontDestroyOnLoad && !go.isAsset) DestroyNow(go);
            objects.RemoveAll(o => o.destroyed); components.RemoveAll(c => c.destroyed);
        }

        // Runs one coroutine until its next yield; a yielded IEnumerator runs nested at once.
        internal static void Step(Coroutine co)
        {
            co.lastFrame = Time.frameCount;
            co.wait = null;
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.done = true; return; }
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogError(e); co.done = true; return; }
                if (!more) { co.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (y is WaitForSeconds w) co.wakeAt = Time.timeAsDouble + w.seconds;
                co.wait = y;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            if (!co.owner.Alive || !co.owner.gameObject.IsLive) { co.done = true; return false; }
            switch (co.wait)
            {
                case WaitForSeconds _: return Time.timeAsDouble >= co.wakeAt - 1e-6;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, bool allowArg)
        {
            var key = (type, allowArg ? name + "/1" : name);
            if (methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null && t != typeof(Component); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && !x.IsGenericMethodDefinition && (x.GetParameters().Length == 0 || allowArg && x.GetParameters().Length == 1))
                     .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            methods[key] = m;
            return m;
        }

        // Calls a message or an invoked method by name; exceptions are logged. A returned IEnumerator is
        // returned (callers start it as a coroutine where Unity would).
        internal static object Call(Behaviour target, string name) => Call(target, name, null, false);
        internal static object Call(Behaviour target, string name, object arg, bool startCoroutine)
        {
            var m = Find(target.GetType(), name, arg != null || startCoroutine);
            if (m == null) return null;
            try
            {
                var ps = m.GetParameters();
                var r = m.Invoke(target, ps.Length == 0 ? null : new[] { arg });
                if (startCoroutine && r is IEnumerator e && target is MonoBehaviour mb) { mb.StartCoroutine(e); return null; }
                return r;
            }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogError(e); }
            return null;
        }
    }

    public class Time
    {
        internal static double timeAsDouble;
        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            deltaTime = EngineLoop.FrameStep * timeScale;
            timeAsDouble += deltaTime;
        }
        internal static void ResetClock() { timeAsDouble = 0; deltaTime = 0; timeScale = 1; frameCount = 0; }
    }
}
