/*
 * Runs this handler's commands when EventFired reports a name equal to _eventName under
 * EqualsInvariant. Listeners on OnEventFiredMessage are told afterwards, so they see the state
 * after the commands have run.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PRIBEVAN
{
    public class EventFiredHandler : AbstractHandler, IEventFired
    {
        [SerializeField, Space, GameEvent(AllowNull = true), MenuMethod("Refresh")]
        private String _eventName;

        public Action<String> OnEventFiredMessage;

        public string GetEventName()
        {
            return _eventName;
        }

        public void EventFired( string eventName )
        {
            if ( !eventName.EqualsInvariant( _eventName) )
                return;

            Run();
            OnEventFiredMessage?.Invoke(eventName);
        }
    }
}
