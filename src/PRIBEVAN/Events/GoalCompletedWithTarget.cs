/*
 * Invokes GoalCompletedWithTarget on each IGoalCompletedWithTarget handler of the target, passing
 * args[0] as a string and args[1] as a GameObject; both arguments are required.
 */
namespace PRIBEVAN.Events
{
    using PRIBEVAN;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class GoalCompletedWithTarget : BaseMessageDispatcher
    {
        protected override void DispatchInternal(GameObject target, MessageData eventData, params object[] args)
        {
            ExecuteEvents.Execute<IGoalCompletedWithTarget>(target, eventData, (handler, data) =>
            {
                handler.GoalCompletedWithTarget((string)args[0], (GameObject)args[1]);
            });
        }
    }
}
