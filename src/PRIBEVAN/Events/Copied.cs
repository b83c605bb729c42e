/*
 * Invokes the Copied method on every ICopied handler found on the target object, using the Unity
 * EventSystem's ExecuteEvents dispatch.
 */
namespace PRIBEVAN.Events
{
    using PRIBEVAN;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class Copied : BaseMessageDispatcher
    {
        protected override void DispatchInternal(GameObject target, MessageData eventData, params object[] args)
        {
            ExecuteEvents.Execute<ICopied>(target, eventData, (handler, data) =>
            {
                handler.Copied();
            });
        }
    }
}
