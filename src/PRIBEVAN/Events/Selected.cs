/*
 * Invokes Selected on each ISelected handler found on the target object through ExecuteEvents,
 * ignoring any extra arguments.
 */
namespace PRIBEVAN.Events
{
    using PRIBEVAN;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class Selected : BaseMessageDispatcher
    {
        protected override void DispatchInternal(GameObject target, MessageData eventData, params object[] args)
        {
            ExecuteEvents.Execute<ISelected>(target, eventData, (handler, data) =>
            {
                handler.Selected();
            });
        }
    }
}
