using System.Collections.Generic;
using UnityEngine;

namespace PRIBEVAN.Events
{
    /// <summary>
    /// Base class for a trigger for the timing behaviour of a type of an event. THE GENERIC VERSIN IS THE ONE TO USE FOR TYPED EVENT TRIGGERS! E.G. if you want conditions to be tested.
    /// </summary>
    public class EventTypeTrigger : IEventTypeTrigger
    {
        protected GameEventController Owner { get; private set; }

        /// <summary>
        /// Owner must be set before the trigger is used, since subclasses fire through it.
        /// </summary>
        internal virtual void AddSettingTo(GameEventController owner, ICollection<EventTypeTrigger> collection)
        {
            Owner = owner;
            collection.Add(this);
        }

        /// <inheritdoc />
        internal virtual void LateUpdate()
        {
        }
    }
}
