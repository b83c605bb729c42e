/*
 * Invokes Paused on each IPauseable handler of the target; the Resume dispatcher calls Resumed on
 * the same interface.
 */
namespace PRIBEVAN.Events
{
    using PRIBEVAN;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class Pause : BaseMessageDispatcher
    {
        protected override void DispatchInternal(GameObject target, MessageData eventData, params object[] args)
        {
            ExecuteEvents.Execute<IPauseable>(target, eventData, (handler, data) =>
            {
                handler.Paused();
            });
        }
    }
}
