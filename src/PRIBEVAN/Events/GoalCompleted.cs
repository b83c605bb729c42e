/*
 * Invokes GoalCompleted on each IGoalCompleted handler of the target, passing args[0] cast to
 * string, so callers must supply one string argument.
 */
namespace PRIBEVAN.Events
{
    using PRIBEVAN;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class GoalCompleted : BaseMessageDispatcher
    {
        protected override void DispatchInternal(GameObject target, MessageData eventData, params object[] args)
        {
            ExecuteEvents.Execute<IGoalCompleted>(target, eventData, (handler, data) =>
            {
                handler.GoalCompleted((string)args[0]);
            });
        }
    }
}
