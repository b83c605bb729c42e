// Stand-in for UnityEngine.EventSystems.ExecuteEvents (the Unity engine is not available here):
// sends an event to the components of one object that implement a handler interface, or to the
// first object up the hierarchy that has one. As in Unity, a Behaviour only receives while it is
// active and enabled, and an exception thrown by a handler is logged and does not stop the others.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);

        static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
        {
            var found = new List<T>();
            if (go == null || !go.activeInHierarchy) return found;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (!(c is T)) continue;
                var b = c as Behaviour;
                if (b != null && !b.isActiveAndEnabled) continue;
                found.Add((T)(object)c);
            }
            return found;
        }

        /// <summary>Calls the functor on every live component of target implementing T; true when there was at least one.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            foreach (T handler in handlers)
            {
                try { functor(handler, eventData); }
                catch (Exception e) { UnityStandIn.LogException(e); }
            }
            return handlers.Count > 0;
        }
    }
}
