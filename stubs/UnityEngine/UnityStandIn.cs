// The Unity stand-in's own host class (not a Unity API): the host (example, tests) resets the
// world, points it at the Assets and persistent-data folders, and drives the frame loop.
// It also holds what Unity's player loop does: messages found by name, coroutines, Invoke,
// delayed Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class UnityStandIn
    {
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<Object> looseObjects = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> delayedDestroys = new List<KeyValuePair<Object, float>>();
        static readonly List<InvokeRecord> invokes = new List<InvokeRecord>();
        static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        static readonly object EndOfFrame = new object();

        /// <summary>Seconds one frame lasts, before Time.timeScale.</summary>
        public static float FrameTime = 1f / 60f;
        /// <summary>Every exception a message, coroutine or Invoke threw (Unity logs and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Called by stand-in parts that keep state of their own, when the world is reset.</summary>
        public static event Action WorldReset;

        class InvokeRecord { public MonoBehaviour target; public string method; public float time; public float repeat; }
        class TimeWait { public float until; }

        /// <summary>Starts a fresh world: destroys every object, resets time and scenes, and points
        /// Application.dataPath and persistentDataPath at the given folders.</summary>
        public static void Reset(string dataPath, string persistentDataPath, params string[] buildScenes)
        {
            // Objects made while the world is torn down (a singleton's Instance read in OnDisable) go too.
            for (int pass = 0; pass < 10 && gameObjects.Any(g => !g.destroyed); pass++)
                foreach (GameObject go in gameObjects.Where(g => !g.destroyed && g.transform.parent == null).ToList()) go.DestroyNow();
            gameObjects.Clear(); looseObjects.Clear(); coroutines.Clear(); destroyQueue.Clear();
            delayedDestroys.Clear(); invokes.Clear(); operations.Clear(); Exceptions.Clear();
            Application.dataPath = dataPath;
            Application.persistentDataPath = persistentDataPath;
            Time.ResetClock();
            SceneManager.ResetScenes(buildScenes.Length == 0 ? new[] { "Main" } : buildScenes);
            if (WorldReset != null) WorldReset();
        }

        public static void RunFrame()
        {
            // Each frame advances time by the fixed FrameTime, whereas Unity's frame time follows
            // the real clock.
            Time.Advance(FrameTime);
            foreach (Component c in AllComponents())
            {
                if (c.started || !c.awakened || !(c is MonoBehaviour) || !((Behaviour)c).isActiveAndEnabled) continue;
                c.started = true;
                SendMessageTo(c, "Start");
            }
            foreach (Component c in AllComponents())
                if (c.started && c is MonoBehaviour && ((Behaviour)c).isActiveAndEnabled) SendMessageTo(c, "Update");
            // While operations wait on work off the frame loop, the frame lasts up to FrameTime of
            // real time for it, as a frame of the game would.
            Task[] working = operations.Where(op => op.work != null && !op.work.IsCompleted).Select(op => op.work).ToArray();
            // Unlike Unity, whose frames run on their own, a frame here blocks on pending work for
            // up to FrameTime of real time, at least 1 ms; at the default 1/60 s that is 16 ms.
            if (working.Length > 0) Task.WaitAny(working, Math.Max(1, (int)(FrameTime * 1000f)));
            foreach (var op in operations.ToList())
            {
                if (op.isDone) { operations.Remove(op); continue; }
                if (op.work != null && !op.work.IsCompleted) continue;
                if (!op.allowSceneActivation) { op.progress = 0.9f; continue; }
                // Once its work is done, an operation still completes only when framesLeft runs
                // out, and until then it reports a fixed progress of 0.5, where Unity reports the
                // real load progress.
                if (--op.framesLeft > 0) { op.progress = 0.5f; continue; }
                operations.Remove(op);
                op.Complete();
            }
            RunInvokes();
            StepCoroutines(false);
            foreach (Component c in AllComponents())
                if (c.started && c is MonoBehaviour && ((Behaviour)c).isActiveAndEnabled) SendMessageTo(c, "LateUpdate");
            StepCoroutines(true);
            foreach (var pair in delayedDestroys.ToList())
                if (Time.time >= pair.Value) { delayedDestroys.Remove(pair); QueueDestroy(pair.Key); }
            var queue = destroyQueue.ToList();
            destroyQueue.Clear();
            foreach (Object o in queue) o.DestroyNow();
        }

        public static void RunFrames(int count) { for (int i = 0; i < count; i++) RunFrame(); }

        /// <summary>Runs frames until the condition holds; false when it still fails after maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                RunFrame();
            }
            return condition();
        }

        /// <summary>Runs frames for the given seconds of scaled game time.</summary>
        public static void RunSeconds(float seconds)
        {
            float end = Time.time + seconds;
            int guard = 0;
            while (Time.time < end && guard++ < 1000000) RunFrame();
        }

        /// <summary>Calls OnGUI on every active behaviour, as Unity does when it lays out the GUI.</summary>
        public static void RunOnGUI() { foreach (Component c in AllComponents()) if (c is MonoBehaviour && ((Behaviour)c).isActiveAndEnabled) SendMessageTo(c, "OnGUI"); }
        public static void SendApplicationPause(bool paused) { Broadcast("OnApplicationPause", paused); }
        public static void SendApplicationFocus(bool focus) { Broadcast("OnApplicationFocus", focus); }
        public static void SendApplicationQuit() { Broadcast("OnApplicationQuit", null); }
        /// <summary>Physics is the host's: calls OnTriggerEnter / Stay / Exit (or any message) on the behaviours of one object.</summary>
        public static void SendTrigger(GameObject target, string message, Collider other) { foreach (Component c in target.LiveComponents.ToList()) if (c is MonoBehaviour && ((Behaviour)c).enabled) SendMessageTo(c, message, other); }
        /// <summary>Physics is the host's: calls OnCollisionEnter / Stay / Exit on the behaviours of one object.</summary>
        public static void SendCollision(GameObject target, string message, Collision collision) { foreach (Component c in target.LiveComponents.ToList()) if (c is MonoBehaviour && ((Behaviour)c).enabled) SendMessageTo(c, message, collision); }

        static void Broadcast(string message, object arg)
        {
            foreach (Component c in AllComponents())
                if (c is MonoBehaviour && ((Behaviour)c).isActiveAndEnabled) SendMessageTo(c, message, arg);
        }

        internal static IEnumerable<GameObject> AllGameObjects() { return gameObjects.Where(g => !g.destroyed).ToList(); }
        internal static IEnumerable<Object> LooseObjects() { return looseObjects.Where(o => !o.destroyed).ToList(); }
        static List<Component> AllComponents() { return gameObjects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.LiveComponents).ToList(); }
        internal static void Register(GameObject go) { gameObjects.Add(go); }
        internal static void Unregister(GameObject go) { gameObjects.Remove(go); }
        internal static void RegisterLoose(Object o) { looseObjects.Add(o); }
        internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }
        internal static void ScheduleDestroy(Object o, float t) { delayedDestroys.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }
        internal static void AddOperation(AsyncOperation op) { operations.Add(op); }

        internal static void ActivateComponent(Component c)
        {
            if (c.destroyed) return;
            if (!c.awakened)
            {
                c.awakened = true;
                SendMessageTo(c, "Awake");
            }
            if (!c.destroyed && c is Behaviour && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy) SendMessageTo(c, "OnEnable");
        }

        /// <summary>Finds an instance method by name on the most derived type that declares it, whatever its access.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            string key = type.AssemblyQualifiedName + ":" + name + ":" + parameterCount;
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition && !m.IsAbstract);
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        internal static bool SendMessageTo(Object c, string message, object arg = null)
        {
            MethodInfo m = arg != null ? FindMethod(c.GetType(), message, 1) : null;
            if (m != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)) m = null;
            object[] args = null;
            if (m != null) args = new[] { arg };
            else m = FindMethod(c.GetType(), message, 0);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(c, args);
                var routine = result as IEnumerator;
                if (routine != null && c is MonoBehaviour && ((MonoBehaviour)c).gameObject.activeInHierarchy) StartCoroutine((MonoBehaviour)c, routine, message);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
            return true;
        }

        internal static void LogException(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine(owner, routine, methodName);
            coroutines.Add(co);
            Step(co, false);
            co.steppedFrame = Time.frameCount;
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == owner && (c.root == routine || c.stack.Contains(routine))).ToList()) co.Stop();
        }
        internal static void StopCoroutine(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == owner && c.methodName == methodName).ToList()) co.Stop();
        }
        internal static void StopCoroutinesOf(Component owner)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == owner).ToList()) co.Stop();
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done || co.owner.destroyed) { co.done = true; coroutines.Remove(co); continue; }
                if (co.steppedFrame == Time.frameCount && !(endOfFrame && co.waitingOn == EndOfFrame)) continue;
                if (!Ready(co, endOfFrame)) continue;
                co.steppedFrame = Time.frameCount;
                Step(co, endOfFrame);
                if (co.done) coroutines.Remove(co);
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.waitingOn;
            if (w == EndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w == null) return true;
            var tw = w as TimeWait;
            if (tw != null) return Time.time >= tw.until;
            var other = w as Coroutine;
            if (other != null) return other.done;
            var op = w as AsyncOperation;
            if (op != null) return op.isDone;
            return true;
        }

        static void Step(Coroutine co, bool endOfFrame)
        {
            co.waitingOn = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { LogException(e); co.done = true; return; }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                object current = top.Current;
                if (current == null) return;
                var wait = current as WaitForSeconds;
                if (wait != null) { co.waitingOn = new TimeWait { until = Time.time + wait.seconds }; return; }
                if (current is WaitForEndOfFrame) { co.waitingOn = EndOfFrame; return; }
                var other = current as Coroutine;
                if (other != null) { if (other.done) continue; co.waitingOn = other; return; }
                var op = current as AsyncOperation;
                if (op != null) { if (op.isDone) continue; co.waitingOn = op; return; }
                var nested = current as IEnumerator;
                if (nested != null) { co.stack.Push(nested); continue; }
                return;
            }
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new InvokeRecord { target = target, method = method, time = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => i.target == target && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invokes.Any(i => i.target == target && (method == null || i.method == method));
        }
        static void RunInvokes()
        {
            foreach (InvokeRecord rec in invokes.ToList())
            {
                if (rec.target.destroyed) { invokes.Remove(rec); continue; }
                if (Time.time < rec.time || !invokes.Contains(rec)) continue;
                if (rec.repeat > 0f) rec.time += rec.repeat; else invokes.Remove(rec);
                SendMessageTo(rec.target, rec.method);
            }
        }
    }
}
