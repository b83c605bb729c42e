/*
 * Singleton front end for game events: static helpers look events up in the framework rules, ask
 * whether an event may fire and fire it, and refuse quietly while no instance exists. A
 * GameEventController is built on Awake and rebuilt after each game reset, and it receives the
 * trigger settings once the game has loaded. FireASAP either fires an event at once or parks it in
 * three index-aligned lists of name, invoker and callback. LateUpdate then fires each parked event
 * as soon as it is allowed.
 */
using System;
using System.Collections.Generic;
using PRIBEVAN.Events;
using Partner;
using UnityEngine;

namespace PRIBEVAN
{
    public class GameEventService : AbstractGameEventService<GameEventService>
    {
        /// <summary>
        /// Looks the event up by the short name of the given type, so typeof(GameEvent) asks for
        /// the entry with id "GameEvent", and returns it as TGameEvent.
        /// </summary>
        public static TGameEvent Get<TGameEvent>(Type type) where TGameEvent : class, IObserveableGameEvent
        {
            return GameRules<FrameworkRules>.GetAs<IGameEvent, TGameEvent>(type.Name, true);
        }
        public static TGameEvent Get<TGameEvent>(string id) where TGameEvent : class, IObserveableGameEvent
        {
            return GameRules<FrameworkRules>.GetAs<IGameEvent, TGameEvent>(id, true);
        }

        protected override void OnAwake()
        {
            // Created before base.OnAwake so the controller already exists when the base logic and
            // later OnGameLoaded run.
            _controller = new GameEventController(this);
            base.OnAwake();
        }

        public override void PreGameReset()
        {
            // Between this reset and PostGameReset the controller is null. The waiting lists are
            // replaced with empty ones, so queued events are dropped without firing and their
            // callbacks never run.
            base.PreGameReset();
            _controller = null;
            Instance._waitingEvents = new List<string>();
            Instance._waitingEventsInvoker = new List<IUnique>();
            Instance._waitingEventsCallback = new List<Action<string>>();
        }

        public override void PostGameReset()
        {
            base.PostGameReset();
            _controller = new GameEventController(this);
        }

        protected override void OnGameLoaded()
        {
            // GameEvent triggers take plain GameEvents only, and MyChildEvent triggers take its
            // subtypes too.
            _controller.AddSetting(new EventTypeTrigger<GameEvent>(includeSubtypes: false));
            _controller.AddSetting(new EventTypeTrigger<MyChildEvent>(includeSubtypes: true));
            _controller.AddSetting(new DialogueEventTypeTrigger());
            base.OnGameLoaded();
        }

        public static bool CanFire(string eventName)
        {
            if (Instance == null)
            {
                return false;
            }
            return Instance.CanEventFire(eventName);
        }


        public static bool CanFire(IGameEvent gameEvent)
        {
            if (Instance == null)
            {
                return false;
            }
            return Instance.CanEventFire(gameEvent);
        }

        [Obsolete("Not implemented anymore - deprecated")]
        public static void FireDelayed(string eventName, float delay, IUnique invoker)
        {
            if (Instance == null) return;
            Log.Error("Events", "Nooo you're not supposed to be used :(", null);
            Instance.FireDelayedEvent(eventName, delay, invoker);
        }

        public static void Fire(string eventName, IUnique invoker)
        {
            if (Instance == null) return;
            Instance.FireEvent(eventName, invoker);
        }

        /// <summary>
        /// Will run the event as soon as it can fire; until then it is queued.
        /// Return true if the event was fired immediately.
        /// </summary>
        public static bool FireASAP(string eventName, IUnique invoker, Action<string> callback = null)
        {
            if (Instance == null) return false;

            if (Instance._waitingEvents == null)
            {
                Instance._waitingEvents = new List<string>();
            }
            if (Instance._waitingEventsInvoker == null)
            {
                Instance._waitingEventsInvoker = new List<IUnique>();
            }
            if (Instance._waitingEventsCallback == null)
            {
                Instance._waitingEventsCallback = new List<Action<string>>();
            }
            // A name that is already waiting is not queued twice: the call returns false and this
            // invoker and callback are discarded, so the earlier entry's ones are used when it
            // fires.
            if (Instance._waitingEvents.Contains(eventName))
            {
                return false;
            }
            // When the event can fire now, it fires synchronously and true is returned; the
            // callback is not invoked on this path, only for events fired later from the queue.
            if (CanFire(eventName))
            {
                Fire(eventName, invoker);
                return true;
            }
            // Dirty check
            if (Dialogue.Instance != null && Dialogue.Instance.IsRunning && Dialogue.Instance.implementation.LastDialogueGameEventRun != null && Dialogue.Instance.implementation.LastDialogueGameEventRun.Name == eventName)
            {
                return false;
            }
            // The event now waits in the queue, and false is returned here as for the refusals
            // above, so the result only tells whether the event fired immediately.
            Instance._waitingEvents.Add(eventName);
            Instance._waitingEventsInvoker.Add(invoker);
            Instance._waitingEventsCallback.Add(callback);

            return false;
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (!Game.IsReady()) return;

            if (CollectionExtension.IsNullOrEmpty(_waitingEvents)) return;

            // Walking backwards lets RemoveAt drop entry i without shifting entries still to be
            // visited; entries appended during this pass sit above the start index and wait for
            // the next frame.
            for (int i = _waitingEvents.Count - 1; i >= 0; --i)
            {
                string eventName = _waitingEvents[i];
                if (CanFire(eventName))
                {
                    IUnique invoker = _waitingEventsInvoker[i];
                    Action<string> callback = _waitingEventsCallback[i];
                    // The entry leaves all three lists before Fire, which keeps them aligned and
                    // lets code reached through Fire queue the same name again instead of being
                    // rejected as a duplicate.
                    _waitingEvents.RemoveAt(i);
                    _waitingEventsInvoker.RemoveAt(i);
                    _waitingEventsCallback.RemoveAt(i);
                    Fire(eventName, invoker);

                    if (callback != null) callback(eventName);
                }
            }
        }
        private List<string> _waitingEvents = null;
        private List<IUnique> _waitingEventsInvoker = null;
        private List<Action<string>> _waitingEventsCallback = null;
    }
}
