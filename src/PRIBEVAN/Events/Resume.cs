/*
 * Invokes Resumed on each IPauseable handler of the target; it pairs with the Pause dispatcher,
 * which calls Paused on the same interface.
 */
namespace PRIBEVAN.Events
{
    using PRIBEVAN;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class Resume : BaseMessageDispatcher
    {
        protected override void DispatchInternal(GameObject target, MessageData eventData, params object[] args)
        {
            ExecuteEvents.Execute<IPauseable>(target, eventData, (handler, data) =>
            {
                handler.Resumed();
            });
        }
    }
}
