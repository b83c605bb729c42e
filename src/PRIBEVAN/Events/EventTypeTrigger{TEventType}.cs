/*
 * Periodically checks every game event of one type against its triggers and fires the events that
 * qualify through the owning controller. The controller calls LateUpdate on each registered
 * trigger, and LateUpdate runs EvaluateEvents. Each passing trigger leads to OnConditionsPass,
 * which by default fires the event at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIBEVAN.Events
{
    /// <summary>
    /// The evaluation of this type trigger is implemented in this class and only events that pass their restrictions are used within OnConditionsPass.
    /// </summary>
    public class EventTypeTrigger<TEventType> : EventTypeTrigger
        where TEventType : GameEvent, new()
    {
        public EventTypeTrigger()
            : this(false)
        {
        }

        public EventTypeTrigger(bool includeSubtypes)
        {
            EventType = typeof(TEventType);
            // _events is assigned only here, at construction, from the framework rules.
            _events = GameRules<FrameworkRules>.GetAs<IGameEvent, TEventType>(includeSubtypes);
        }

        internal sealed override void LateUpdate()
        {
            EvaluateEvents();
        }

        protected void FireImmediate(TEventType gameEvent, GameEventController owner)
        {
            // Owner is set only when the trigger is registered through
            // GameEventController.AddSetting, so this must not run before that. The controller's
            // Behaviour is passed as the invoker.
            Owner.FireEventInternal(gameEvent, Owner.Behaviour);
        }

        protected virtual void OnIntialise()
        {
        }

        protected virtual void EvaluateEvents()
        {
            foreach (TEventType gameEvent in _events)
            {
                foreach (EventTrigger trigger in gameEvent.Triggers)
                {
                    // Both checks run once per trigger, so OnConditionsPass can run once for each
                    // passing trigger. CanInvoke is re-evaluated every time, so it sees any firing
                    // earlier in the same pass.
                    if (Owner.ConditionsPass(trigger.Conditions) && Owner.CanInvoke(gameEvent))
                    {
                        OnConditionsPass(gameEvent, Owner);
                    }
                }
            }
        }

        protected virtual void OnConditionsPass(TEventType gameEvent, GameEventController owner)
        {
            FireImmediate(gameEvent, Owner);
        }

        protected List<TEventType> _events;

        public Type EventType { get; private set; }
    }
}
