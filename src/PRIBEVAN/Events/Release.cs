/*
 * Invokes Release on each IRelease handler found on the target object through ExecuteEvents,
 * ignoring any extra arguments.
 */
namespace PRIBEVAN.Events
{
    using PRIBEVAN;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class Release : BaseMessageDispatcher
    {
        protected override void DispatchInternal(GameObject target, MessageData eventData, params object[] args)
        {
            ExecuteEvents.Execute<IRelease>(target, eventData, (handler, data) =>
            {
                handler.Release();
            });
        }
    }
}
