/*
 * Invokes EventFired on each IEventFired handler of the target, passing args[0] cast to string as
 * the event name argument.
 */
namespace PRIBEVAN.Events
{
    using PRIBEVAN;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class EventFired : BaseMessageDispatcher
    {
        protected override void DispatchInternal(GameObject target, MessageData eventData, params object[] args)
        {
            ExecuteEvents.Execute<IEventFired>(target, eventData, (handler, data) =>
            {
                handler.EventFired((string)args[0]);
            });
        }
    }
}
