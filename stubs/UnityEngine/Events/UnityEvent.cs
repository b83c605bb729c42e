// Stand-in for UnityEngine.Events (the Unity engine is not available here): UnityAction
// delegates and UnityEvents that call their runtime listeners in the order they were added; with
// no inspector, the listeners wired to an event stand for its persistent ones.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] protected List<Delegate> listeners = new List<Delegate>();
        protected void Add(Delegate d) { if (d != null) (listeners ?? (listeners = new List<Delegate>())).Add(d); }
        /// <summary>
        /// Only the last listener equal to the given delegate is removed, so one added twice is
        /// still called once; Unity removes every runtime listener with the same target and method.
        /// </summary>
        protected void Remove(Delegate d)
        {
            if (listeners == null) return;
            int i = listeners.FindLastIndex(x => Equals(x, d));
            if (i >= 0) listeners.RemoveAt(i);
        }
        protected IEnumerable<Delegate> Snapshot() { return listeners == null ? Enumerable.Empty<Delegate>() : listeners.ToList(); }
        public void RemoveAllListeners() { if (listeners != null) listeners.Clear(); }
        /// <summary>There is no inspector: the listeners wired to the event stand for the persistent ones.</summary>
        public int GetPersistentEventCount() { return listeners == null ? 0 : listeners.Count; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { foreach (UnityAction d in Snapshot()) d(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> d in Snapshot()) d(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> d in Snapshot()) d(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (UnityAction<T0, T1, T2> d in Snapshot()) d(arg0, arg1, arg2); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) { foreach (UnityAction<T0, T1, T2, T3> d in Snapshot()) d(arg0, arg1, arg2, arg3); }
    }
}
