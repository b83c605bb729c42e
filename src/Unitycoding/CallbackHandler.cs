using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Unitycoding
{
    public class StateTagAttribute : PropertyAttribute
    {
        public StateTagAttribute() : base() { }
    }

    public class CallbackEventData
    {
        /// <summary> 
        /// Constructor 
        /// </summary>
        public CallbackEventData() { }
    }

    public abstract class CallbackHandler : MonoBehaviour
    {
        public abstract string[] Callbacks { get; }

        [HideInInspector]
        public List<Entry> delegates;

        /// <summary>
        /// Call to make this handler dispatch a callback state event to all of
        /// its callback observers
        /// </summary>
        /// <param name="eventID">State to invoke callback of</param>
        /// <param name="eventData">Data to pass as argument</param>
        protected void Execute(string eventID, CallbackEventData eventData)
        {
            if (delegates != null)
            {
                // The count is fixed before looping, so entries added by a callback are not run in
                // this pass.
                for (int i = 0, count = delegates.Count; i < count; i++)
                {
                    var entry = delegates[i];

                    if (entry.eventID == eventID && entry.callback != null)
                    {
                        entry.callback.Invoke(eventData);
                    }
                }
            }
        }

        /// <summary>
        /// Call to register an observer of some state within this callback handler
        /// </summary>
        /// <param name="eventID">Event ID to register for</param>
        /// <param name="call">Callback action</param>
        public void RegisterListener(string eventID, UnityAction<CallbackEventData> call)
        {
            if (delegates == null)
            {
                delegates = new List<Entry>();
            }

            // Only one Entry is kept per eventID. Later registrations add listeners to that
            // Entry's existing event.
            Entry found = null;
            for (int i = 0; i < delegates.Count; i++)
            {
                var entry = delegates[i];
                if (entry.eventID == eventID)
                {
                    found = entry;
                    break;
                }
            }

            if (found == null)
            {
                found = new Entry();
                found.eventID = eventID;
                found.callback = new CallbackEvent();
                delegates.Add(found);
            }

            // Registering the same call twice adds it twice, so it runs twice per Execute.
            found.callback.AddListener(call);
        }

        /// <summary>
        /// Removes an observer from a state within this callback handler
        /// </summary>
        /// <param name="eventID">Event id to remove from</param>
        /// <param name="call">The specific action call that should be registered</param>
        public void RemoveListener(string eventID, UnityAction<CallbackEventData> call)
        {
            if (delegates == null)
            {
                return;
            }
            // Every entry with this ID is searched. An unknown ID or unregistered call does
            // nothing.
            for (int i = 0; i < delegates.Count; i++)
            {
                var entry = delegates[i];
                if (entry.eventID == eventID)
                {
                    entry.callback.RemoveListener(call);
                }
            }
        }

        /// <summary>
        /// Serializable so the list survives Unity serialization despite being hidden in the
        /// inspector.
        /// </summary>
        [Serializable]
        public class Entry
        {
            public string eventID;

            public CallbackEvent callback;
        }

        [Serializable]
        public class CallbackEvent : UnityEvent<CallbackEventData>
        {
            /// <summary>
            /// Constructor
            /// </summary>
            public CallbackEvent() { }
        }
    }
}
