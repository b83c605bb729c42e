/*
 * Runs named game events for one owner object. It looks each event up in the framework rules,
 * checks its restrictions, invokes it, records the completion, and then passes the firing on to
 * child events and to an EventFired message on the root message group. Update must be called every
 * frame: it ticks a queue of delayed invocations each frame and, every half second of accumulated
 * time, lets each registered type trigger evaluate its events. Immediate firing goes FireEvent →
 * FireEventInternal → InvokeEvent. Events with their own Delay, and delayed requests, go through
 * FireDelayedEvent into the queue, and ProcessDelayedEvents later hands them to FireEventInternal.
 */
using Angora.Extension;
using PRIBEVAN.Loggers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

namespace PRIBEVAN.Events
{
    public class GameEventController : IController
    {
        #region Constructors

        public GameEventController()
        {
            _typeTriggers = new List<EventTypeTrigger>();
            _completedEvents = new List<string>();
            _delayedEvents = new List<GameEventInvocationInfo>();
        }

        /// <inheritdoc />
        public GameEventController(MonoBehaviour behaviour)
            : this()
        {
            Behaviour = behaviour;
            // Owner is the behaviour's GameObject; the parameterless constructor leaves both Owner
            // and Behaviour null.
            Owner = behaviour.gameObject;
        }

        #endregion Constructors

        #region Properties

        /// <inheritdoc />
        public IEnumerable<string> CompletedEvents => _completedEvents;

        /// <inheritdoc />
        public GameObject Owner { get; private set; }

        /// <inheritdoc />
        public MonoBehaviour Behaviour { get; private set; }

        #endregion Properties

        #region Methods

        /// <inheritdoc />
        [Conditional("UNITY_EDITOR")]
        public void AddMonitor(Predicate<GameEvent> monitor)
        {
            // Because of the Conditional attribute, calls to AddMonitor are removed from builds
            // without UNITY_EDITOR, so the list is created lazily and may stay null.
            if (_monitors.IsNull())
            {
                _monitors = new List<Predicate<GameEvent>>();
            }

            _monitors.Add(monitor);
        }

        /// <inheritdoc />
        public void AddSetting(EventTypeTrigger typeTrigger)
        {
            // With the base AddSettingTo, the trigger takes this controller as its Owner and joins
            // _typeTriggers, after which ProcessEventTriggers drives it. Registering the same
            // trigger twice adds it twice.
            typeTrigger.AddSettingTo(this, _typeTriggers);
        }

        /// <inheritdoc />
        public bool FireDelayedEvent(string eventName, float delay, object invoker)
        {
            // A non-positive delay takes the immediate path, which may come back here with
            // float.Epsilon if the event has its own Delay.
            if (delay <= 0.0f)
            {
                return FireEvent(eventName, invoker);
            }

            if (!GameRules<FrameworkRules>.Contains<IGameEvent>(eventName))
            {
                Log.Error(Logs.EVENTS, $"No game event of name: '{eventName}'");
                return false;
            }

            GameEvent gameEvent = (GameEvent)GameRules<FrameworkRules>.Get<IGameEvent>(eventName);

            // Only the event's own CanInvoke is checked when queuing. The OneShot and restriction
            // checks of this controller's CanInvoke run when the queued entry fires.
            if (!gameEvent.CanInvoke())
            {
                return false;
            }

            // The wait is the requested delay plus the event's own Delay, e.g. 2.0 + 0.5 gives 2.5
            // seconds.
            GameEventInvocationInfo invocationInfo = new GameEventInvocationInfo(gameEvent, delay + gameEvent.Delay, invoker);

            if (!invocationInfo.IsValid)
            {
                Log.Error(Logs.EVENTS,
                    $"The state of the invoker is not valid for the event '{gameEvent}'. Events that require an Invoker must implement the IUnique interface");
                return false;
            }

            // Nothing fires here; true only means the entry was queued for ProcessDelayedEvents to
            // count down.
            _delayedEvents.Add(invocationInfo);

            return true;
        }

        /// <inheritdoc />
        public bool FireEvent(string eventName, object invoker)
        {
            // Unlike FireDelayedEvent, an unknown name returns false without logging.
            if (!GameRules<FrameworkRules>.Contains<IGameEvent>(eventName))
            {
                return false;
            }


            GameEvent gameEvent = GameRules<FrameworkRules>.Get<IGameEvent>(eventName) as GameEvent;

            if (gameEvent.Delay > 0)
            {
                // float.Epsilon is above zero, so FireDelayedEvent queues the event instead of
                // returning here, and the total wait is effectively just the event's own Delay.
                return FireDelayedEvent(eventName, float.Epsilon, invoker);
            }

            return FireEventInternal(gameEvent, invoker);
        }

        /// <inheritdoc />
        private void InvokeAllChildEvents(GameEvent parent, object invoker)
        {
            // All ChildEvents share parent.ChildDelay, while each DelayedChildEvents entry carries
            // its own delay. Results are not checked, so one failing child does not stop the rest.
            foreach (string child in parent.ChildEvents)
            {
                if (parent.ChildDelay > 0.0f)
                {
                    FireDelayedEvent(child, parent.ChildDelay, invoker);
                }
                else
                {
                    FireEvent(child, invoker);
                }
            }

            foreach (DelayedEvent child in parent.DelayedChildEvents)
            {
                if (child.Delay > 0.0f)
                {
                    FireDelayedEvent(child.Name, child.Delay, invoker);
                }
                else
                {
                    FireEvent(child.Name, invoker);
                }
            }
        }

        /// <inheritdoc />
        private bool InvokeRandomChildEvent(GameEvent parent, object invoker)
        {
            // _ignoreList is a field shared across calls, so it is cleared before this call's
            // excluded indices are built.
            _ignoreList.Clear();

            int childCount = parent.ChildCount;

            for (int i = 0; i < childCount; i++)
            {
                string child = parent.GetChild(i);

                //Check whether it exists, ignore it if it does not
                if (!GameRules<FrameworkRules>.Contains<IGameEvent>(child))
                {
                    _ignoreList.Add(i);
                    Log.Error(Logs.EVENTS,
                        $"Child event does not exist '{child}'");
                }
            }

            // Only ChildEvents entries are candidates here; a non-zero DelayedChildCount is logged
            // as an error and those children are not fired.
            Log.ErrorIf(Logs.EVENTS,
                parent.DelayedChildCount != 0,
                "Delayed child found, but this is not implemented yet by the random choice event dispatch, yet");

            bool eventFired = false;

            // Picks a random index that is not yet excluded, tries it, and excludes it on failure,
            // stopping at the first success or once every index is excluded. For 3 children with
            // child 1 missing, {1} is excluded and the pick comes from {0, 2}. If 2 fails, only 0
            // remains; if 0 also fails, the count reaches 3 and false is returned.
            while (eventFired == false && _ignoreList.Count != childCount)
            {
                int index = Enumerable.Range(0, childCount).Except(_ignoreList).RandomElement();
                string child = parent.GetChild(index);

                if (parent.ChildDelay > 0.0f)
                {
                    // For a delayed child, success means it was queued, not that it ran.
                    eventFired = FireDelayedEvent(child, parent.ChildDelay, invoker);
                }
                else
                {
                    eventFired = FireEvent(child, invoker);
                }

                if (!eventFired)
                {
                    _ignoreList.Add(index);
                }
            }

            return eventFired;
        }

        internal void DispatchEventMessage(GameEvent gameEvent)
        {
            MessageManager.BroadcastStatic<EventFired>(gameEvent.Name);
        }

        /// <inheritdoc />
        internal bool FireEventInternal(GameEvent gameEvent, object invoker)
        {
            // A failed invocation skips both the children and the EventFired message.
            if (!InvokeEvent(gameEvent, invoker))
            {
                Log.Warn(Logs.EVENT, $"Event '{gameEvent.Name}' could not be run!");
                return false;
            }

            // Children run after the parent's Invoke but before its EventFired broadcast, so a
            // child fired immediately broadcasts its own message first.
            if (gameEvent.HasChildren())
            {
                switch (gameEvent.ChildHandling)
                {
                    case ChildEventHandling.All:
                        InvokeAllChildEvents(gameEvent, invoker);
                        break;
                    case ChildEventHandling.Random:
                        // The result is not used: the parent still counts as fired even if no
                        // child fired.
                        InvokeRandomChildEvent(gameEvent, invoker);
                        break;
                    default:
                        Log.Error(Logs.EVENT,
                            $"Child event handling not implemented: '{gameEvent.ChildHandling}'");
                        // The parent has already been invoked and recorded at this point; only its
                        // children and its message are skipped.
                        return false;
                }
            }

            // The broadcast goes to the root group with the event name as the only argument.
            DispatchEventMessage(gameEvent);

            return true;
        }

        /// <inheritdoc />
        private bool InvokeEvent(GameEvent gameEvent, object invoker)
        {
            // This covers the OneShot rule, the event's restrictions and the event's own
            // CanInvoke.
            if (!CanInvoke(gameEvent))
            {
                return false;
            }

            bool invoked = gameEvent.Invoke(invoker);

            if (invoked)
            {
                _completedEvents.AddOrUpdate(gameEvent.Name);
            }

            Log.InfoRelease(Log.LogVerbosity.INFO, Logs.EVENTS,
                $"Successfully invoked event '{gameEvent.Name}' - firing counter is now: '{gameEvent.InvocationCount}'.");

            return invoked;
        }

        /// <inheritdoc />
        public void Update()
        {
            // Frame time accumulates until it reaches 0.5 s, then resets to zero rather than being
            // reduced, so the surplus is dropped and triggers run at most once per Update. With
            // 0.3 s frames the total goes 0.3, then 0.6, which triggers a pass and resets to 0.
            _timeSinceLastInterval += Time.deltaTime;

            if (_timeSinceLastInterval >= TriggerProcessTimeInterval)
            {
                _timeSinceLastInterval = 0.0f;
                ProcessEventTriggers();
            }

            // Delayed events are ticked every frame, independent of the trigger interval.
            ProcessDelayedEvents();
        }

        /// <summary>
        /// Runs the late update of every registered event type trigger.
        /// </summary>
        public void ProcessEventTriggers()
        {
            // Triggers run in the order they were registered.
            foreach (EventTypeTrigger trigger in _typeTriggers)
            {
                trigger.LateUpdate();
            }
        }

        /// <summary>
        /// Called by <see cref="GameEventController.Update"/>. Processes the list of delayed events and then removes them from the list - or fires them if complete.
        /// </summary>
        public void ProcessDelayedEvents()
        {
            if (_delayedEvents.IsNullOrEmpty())
            {
                return;
            }

            // Walking backwards means RemoveAt(i) leaves unvisited entries in place. Entries
            // appended during this loop by events fired here sit above i and are first counted
            // down on the next call.
            for (int i = _delayedEvents.Count - 1; i >= 0; --i)
            {
                // At 60 frames per second, a 2.5 s entry reaches zero after about 150 frames.
                _delayedEvents[i].ExecutingAfterDelay -= Time.deltaTime;

                if (_delayedEvents[i].ExecutingAfterDelay <= 0.0f)
                {
                    int invokerID = _delayedEvents[i].InvokerID;
                    ManagedBehaviour managedBehaviour = Game.Instance.FindByInstanceID<ManagedBehaviour>(invokerID);

                    // An event that needs no invoker (ID -1) fires without one. If a required
                    // invoker can no longer be found, the event is dropped without firing, but it
                    // is still removed from the queue.
                    if (managedBehaviour != null || invokerID == -1)
                    {
                        // The event is fetched again by name and FireEventInternal applies
                        // CanInvoke now, so restrictions are judged at firing time, not at queue
                        // time. The invoker passed on is the behaviour that was found, or null for
                        // ID -1.
                        GameEvent gameEvent = GameRules<FrameworkRules>.Get<IGameEvent>(_delayedEvents[i].Name) as GameEvent;
                        FireEventInternal(gameEvent, managedBehaviour);
                    }

                    _delayedEvents.RemoveAt(i);
                }
            }
        }

        /// <inheritdoc />
        public bool CanInvoke(string eventName)
        {
            if (!GameRules<FrameworkRules>.Contains<IGameEvent>(eventName))
            {
                Log.Error(Logs.EVENTS, $"No game event of name: '{eventName}'");
                return false;
            }

            return CanInvoke(GameRules<FrameworkRules>.Get<IGameEvent>(eventName));
        }

        /// <inheritdoc />
        public bool CanInvoke(IGameEvent gameEvent)
        {
            // The cast throws InvalidCastException for an IGameEvent that is not a GameEvent.
            GameEvent gEvent = (GameEvent)gameEvent;

            // A OneShot event is blocked once its InvocationCount is non-zero.
            if (gEvent.Firing == EventFiring.OneShot && gEvent.InvocationCount != 0)
            {
                return false;
            }

            // && short-circuits, so the event's own CanInvoke runs only after its restrictions
            // pass.
            return ConditionsPass(gEvent.Restrictions) && gEvent.CanInvoke();
        }

        /// <inheritdoc />
        internal bool ConditionsPass(IEnumerable<EventCondition> conditions)
        {
            // All conditions must hold, and an empty set passes. A condition naming an unknown
            // global property fails the whole set and is logged once per property name.
            foreach (EventCondition eventCondition in conditions)
            {
                if (!GlobalProperties.Contains(eventCondition.Name))
                {
                    Log.ErrorOnce(Logs.EVENT, $"EventConditions.NameExists:{eventCondition.Name}",
                        $"No property exists with name '{eventCondition.Name}'. Condition invalid! Event will not fire!... Valid property names for conditions follow below:\n{string.Join(", ", GlobalProperties.GetKeys())}");
                    return false;
                }

                if (!GlobalProperties.Instance[eventCondition.Name].Evaluate(eventCondition))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion Methods

        #region Fields

        private List<string> _completedEvents;

        private List<GameEventInvocationInfo> _delayedEvents;

        private List<EventTypeTrigger> _typeTriggers;

        /// <summary>
        /// Scratch list of excluded child indices for InvokeRandomChildEvent.
        /// </summary>
        private List<int> _ignoreList = new List<int>();

        /// <summary>
        /// JsonIgnore keeps the monitors out of Newtonsoft.Json serialisation.
        /// </summary>
        [JsonIgnore] private List<Predicate<GameEvent>> _monitors;

        private float _timeSinceLastInterval;

        /// <summary>
        /// Seconds of accumulated frame time between trigger passes in Update.
        /// </summary>
        private const float TriggerProcessTimeInterval = 0.5f;

        #endregion Fields
    }
}
