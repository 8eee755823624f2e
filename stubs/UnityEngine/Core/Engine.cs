// Stand-in for the Unity player loop: scenes, lifecycle messages, coroutines, Destroy and the frame step.
// This is the host's side of the engine: the player registers scene builders here and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultExecutionOrder : Attribute { public int order; public DefaultExecutionOrder(int order) { this.order = order; } }

    public static class Engine
    {
        internal class SceneData { public string name; public readonly List<GameObject> roots = new List<GameObject>(); }

        /// <summary>Seconds of game time that one frame advances.</summary>
        public const float FrameStep = 1f / 30f;
        public static string Version = "1.0.0";
        public static string DataPath = ".", PersistentDataPath = ".";
        public static bool InternetReachable = true;
        public static readonly List<string> OpenedUrls = new List<string>();
        public static readonly List<string> Errors = new List<string>();
        public static bool QuitRequested, Minimized;
        /// <summary>Engine systems that run once a frame after LateUpdate, before rendering (UI layout, tweens of plug-ins use their own MonoBehaviours).</summary>
        internal static event Action FrameLayout;
        /// <summary>Set to print every log line as it happens (the player does for errors).</summary>
        public static Action<LogType, string> OnLog;

        static readonly Dictionary<int, (string name, Action build)> _scenes = new Dictionary<int, (string, Action)>();
        static SceneData _active = new SceneData { name = "" };
        static readonly SceneData _kept = new SceneData { name = "DontDestroyOnLoad" };
        static int _assetDepth, _buildDepth;
        static readonly List<Behaviour> _startQueue = new List<Behaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<Object> _destroyQueue = new List<Object>();
        class SceneLoad { public int index; public AsyncOperation op; public int frames; }
        static readonly List<SceneLoad> _loads = new List<SceneLoad>();

        internal static SceneData NewObjectScene => _assetDepth > 0 ? null : _active;
        internal static SceneData ActiveScene => _active;

        // ---- host API ----
        public static void RegisterScene(int buildIndex, string name, Action build) => _scenes[buildIndex] = (name, build);
        public static int SceneIndex(string aName) => _scenes.Where(s => s.Value.name == aName).Select(s => s.Key).DefaultIfEmpty(-1).First();

        /// <summary>Objects made inside this scope are assets (prefabs): in no scene, never updated.</summary>
        public static IDisposable Assets() { _assetDepth++; return new Scope(() => _assetDepth--); }
        class Scope : IDisposable { readonly Action _a; public Scope(Action a) { _a = a; } public void Dispose() => _a(); }

        /// <summary>Loads a scene at once (the host's first scene).</summary>
        public static void LoadSceneNow(int aIndex)
        {
            foreach (GameObject g in _active.roots.ToArray()) DestroyNow(g);
            if (!_scenes.TryGetValue(aIndex, out var tScene)) throw new ArgumentException("No scene " + aIndex + " in the build");
            _active = new SceneData { name = tScene.name };
            _buildDepth++;
            try { tScene.build(); }
            finally { _buildDepth--; }
            foreach (GameObject g in _active.roots.ToArray()) if (g._activeSelf && !g._destroyed) Activate(g);
        }

        public static void RunFrames(int aCount) { for (int i = 0; i < aCount; i++) RunFrame(); }
        public static void RunSeconds(float aSeconds) => RunFrames(Mathf.CeilToInt(aSeconds / FrameStep));

        public static void RunFrame()
        {
            Time.Advance(FrameStep);
            Input.BeginFrame();
            RunStarts();
            foreach (Behaviour b in UpdateList()) if (b._started && !b._destroyed && b.isActiveAndEnabled) Call(b, "Update");
            RunStarts();
            StepCoroutines(false);
            foreach (Behaviour b in UpdateList()) if (b._started && !b._destroyed && b.isActiveAndEnabled) Call(b, "LateUpdate");
            Safe(() => FrameLayout?.Invoke());
            RunSceneLoads();
            StepCoroutines(true);
            Object[] tQueue = _destroyQueue.ToArray();
            _destroyQueue.Clear();
            foreach (Object o in tQueue) DestroyNow(o);
        }

        /// <summary>Host: the root objects of the open scene, then those kept across scenes.</summary>
        public static GameObject[] RootObjects() => _active.roots.Concat(_kept.roots).ToArray();

        // ---- scenes ----
        internal static IEnumerable<Component> SceneComponents(bool includeInactive) => RootObjects().SelectMany(r => r.All(includeInactive));
        static readonly Dictionary<Type, int> _order = new Dictionary<Type, int>();
        static int Order(Type t) => _order.TryGetValue(t, out int o) ? o : _order[t] = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
        static List<Behaviour> UpdateList() => SceneComponents(false).OfType<Behaviour>().OrderBy(b => Order(b.GetType())).ToList();

        internal static void LoadScene(int aIndex, AsyncOperation aOp, int aFrames)
        {
            if (!_scenes.ContainsKey(aIndex)) { Debug.LogError("Scene with build index " + aIndex + " couldn't be loaded because it has not been added to the build settings"); return; }
            _loads.Add(new SceneLoad { index = aIndex, op = aOp, frames = aFrames });
        }
        static void RunSceneLoads()
        {
            foreach (SceneLoad l in _loads.ToArray())
            {
                if (l.frames > 0) { l.frames--; continue; }
                if (!l.op.allowSceneActivation) continue;
                _loads.Remove(l);
                LoadSceneNow(l.index);
                l.op.isDone = true;
                l.op.InvokeCompleted();
            }
        }

        internal static void KeepOnLoad(Object o)
        {
            GameObject g = o as GameObject ?? (o as Component)?.gameObject;
            if (g == null) return;
            while (g.transform.parent != null) g = g.transform.parent.gameObject;
            if (g._scene == _kept) return;
            g._scene?.roots.Remove(g);
            SetScene(g, _kept);
            _kept.roots.Add(g);
        }

        internal static void SetScene(GameObject g, SceneData s)
        {
            g._scene = s;
            foreach (Transform t in g._transform._children) SetScene(t._go, s);
        }

        // ---- lifecycle ----
        internal static void ComponentAdded(Component c)
        {
            if (_buildDepth > 0 || c._go._scene == null) return;
            if (c is Behaviour b && c._go.activeInHierarchy) AwakeEnable(b);
        }

        internal static void ActivityChanged(GameObject g, bool aWas)
        {
            if (_buildDepth > 0) return;
            bool tNow = g.activeInHierarchy;
            if (!aWas && tNow) Activate(g);
            else if (aWas && !tNow) Deactivate(g);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (_buildDepth > 0 || b._go == null || !b._go.activeInHierarchy) return;
            if (b.m_Enabled) AwakeEnable(b);
            else if (b._onEnabled) { b._onEnabled = false; Call(b, "OnDisable"); }
        }

        static void AwakeEnable(Behaviour b)
        {
            if (!b._awoken) { b._awoken = true; Call(b, "Awake"); }
            if (b._destroyed || !b._go.activeInHierarchy) return;
            if (b.m_Enabled && !b._onEnabled)
            {
                b._onEnabled = true;
                Call(b, "OnEnable");
                if (!b._started && !b._startQueued) { b._startQueued = true; _startQueue.Add(b); }
            }
        }

        internal static void Activate(GameObject g)
        {
            foreach (Component c in g._components.ToArray())
            {
                if (!g.activeInHierarchy) return;
                if (c is Behaviour b && !b._destroyed) AwakeEnable(b);
            }
            foreach (Transform t in g._transform._children.ToArray())
                if (t._go._activeSelf && g.activeInHierarchy) Activate(t._go);
        }

        static void Deactivate(GameObject g)
        {
            foreach (Component c in g._components.ToArray())
                if (c is Behaviour b && b._onEnabled) { b._onEnabled = false; Call(b, "OnDisable"); }
            _coroutines.RemoveAll(co => co.owner._go == g);
            foreach (Transform t in g._transform._children.ToArray()) if (t._go._activeSelf) Deactivate(t._go);
        }

        static void RunStarts()
        {
            while (_startQueue.Count > 0)
            {
                Behaviour[] tList = _startQueue.ToArray();
                _startQueue.Clear();
                foreach (Behaviour b in tList)
                {
                    b._startQueued = false;
                    if (b._destroyed || b._started || !b.isActiveAndEnabled) continue;
                    b._started = true;
                    object r = Call(b, "Start");
                    if (r is IEnumerator e && b is MonoBehaviour mb) StartCoroutine(mb, e);
                }
            }
        }

        // ---- destroy ----
        internal static void Destroy(Object o)
        {
            if (o is null || o._destroyed) return;
            if (o is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            _destroyQueue.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o._destroyed) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy) Deactivate(g);
                foreach (Component c in g.All(true).ToArray()) if (c is Behaviour b && b._awoken && !c._destroyed) { b._awoken = false; Call(b, "OnDestroy"); }
                foreach (Component c in g.All(true).ToArray()) { c._destroyed = true; c._go._destroyed = true; }
                g._destroyed = true;
                Transform tTf = g._transform;
                if (tTf._parent != null) tTf._parent._children.Remove(tTf); else g._scene?.roots.Remove(g);
                _coroutines.RemoveAll(co => co.owner._destroyed);
            }
            else if (o is Component c)
            {
                if (c is Behaviour b)
                {
                    if (b._onEnabled) { b._onEnabled = false; Call(b, "OnDisable"); }
                    if (b._awoken) Call(b, "OnDestroy");
                }
                c._destroyed = true;
                c._go._components.Remove(c);
                _coroutines.RemoveAll(co => co.owner == (object)c);
            }
            else o._destroyed = true;
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static MethodInfo Find(Type aType, string aName)
        {
            if (_methods.TryGetValue((aType, aName), out MethodInfo m)) return m;
            for (Type t = aType; m == null && t != null && t != typeof(object); t = t.BaseType)
                m = t.GetMethods(ALL | BindingFlags.DeclaredOnly).Where(x => x.Name == aName && x.GetParameters().Length <= 1 && !x.IsGenericMethod)
                     .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return _methods[(aType, aName)] = m;
        }

        /// <summary>Calls a message by name (as SendMessage does); logs what it throws. Returns whether a receiver was found.</summary>
        internal static bool Call(Object o, string aName, object aValue)
        {
            MethodInfo m = Find(o.GetType(), aName);
            if (m == null) return false;
            object r = Invoke(o, m, aValue);
            if (r is IEnumerator e && o is MonoBehaviour mb) StartCoroutine(mb, e);
            return true;
        }
        internal static object Call(Object o, string aName) { MethodInfo m = Find(o.GetType(), aName); return m == null ? null : Invoke(o, m, null); }

        static object Invoke(Object o, MethodInfo m, object aValue)
        {
            try { return m.Invoke(o, m.GetParameters().Length == 0 ? null : new[] { aValue }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        /// <summary>Runs an engine callback into user code, logging an exception as Unity does.</summary>
        public static void Safe(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator e)
        {
            if (e == null) throw new NullReferenceException("routine is null");
            if (mb._destroyed || !mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = mb };
            co.stack.Push(e);
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour mb, Coroutine co)
        {
            foreach (Coroutine c in _coroutines.Where(c => c.owner == (object)mb && (co == null || c == co)).ToArray()) Finish(c);
        }

        static void Step(Coroutine co)
        {
            while (true)
            {
                IEnumerator tTop = co.stack.Peek();
                bool tMoved;
                try { tMoved = tTop.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(co); return; }
                if (co.done) return;
                if (!tMoved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = tTop.Current;
                if (y is IEnumerator ie && !(y is CustomYieldInstruction)) { co.stack.Push(ie); continue; }
                co.wait = y;
                co.yieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) co.wakeTime = Time.time + w.m_Seconds;
                if (y is WaitForSecondsRealtime wr) co.wakeTime = Time.unscaledTime + wr.waitTime;
                return;
            }
        }

        static void Finish(Coroutine co) { co.done = true; _coroutines.Remove(co); }

        static bool Ready(Coroutine co, bool aEndOfFrame)
        {
            if (co.wait is WaitForEndOfFrame) return aEndOfFrame;
            if (aEndOfFrame || Time.frameCount <= co.yieldFrame) return false;
            switch (co.wait)
            {
                case WaitForSeconds _: return Time.time + 1e-4f >= co.wakeTime;
                case WaitForSecondsRealtime _: return Time.unscaledTime + 1e-4f >= co.wakeTime;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine c: return c.done;
                case AsyncOperation a: return a.isDone;
                default: return true;
            }
        }

        static void StepCoroutines(bool aEndOfFrame)
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co.done || !_coroutines.Contains(co)) continue;
                if (co.owner._destroyed || !co.owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                bool tReady;
                try { tReady = Ready(co, aEndOfFrame); } catch (Exception ex) { Debug.LogException(ex); Finish(co); continue; }
                if (tReady) Step(co);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal bool done;
        internal int yieldFrame;
        internal float wakeTime;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    /// <summary>
    /// This is a plain YieldInstruction with an internal waitTime field, unlike Unity, where
    /// WaitForSecondsRealtime derives from CustomYieldInstruction and exposes waitTime as a public
    /// property; here Ready times the wait against Time.unscaledTime.
    /// </summary>
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal float waitTime;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
    }
    /// <summary>
    /// There is no progress property here, unlike Unity's AsyncOperation, which reports 0 to 1 and
    /// holds at 0.9 while allowSceneActivation is false.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// A handler added after the operation is done never runs in this stub, unlike Unity, which
        /// calls a handler registered after completion at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void InvokeCompleted() { Action<AsyncOperation> c = completed; if (c != null) Engine.Safe(() => c(this)); }
    }
}
