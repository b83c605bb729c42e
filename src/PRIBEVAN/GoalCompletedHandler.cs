/*
 * Runs its commands when a completed goal's name equals _goalName under EqualsInvariant.
 * GoalCompleted runs the commands without a target, while GoalCompletedWithTarget passes the
 * target to Run and to its own listener. Each path raises only its own callback, so subscribers to
 * one callback are not told about the other.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PRIBEVAN
{
    public class GoalCompletedHandler : AbstractHandler, IGoalCompleted, IGoalCompletedWithTarget
    {
        [SerializeField, Space, Goal(AllowNull = true), MenuMethod("Refresh")]
        private String _goalName;

        public Action<String> OnGoalCompletedMessage;

        // Hacked to add target
        public Action<String, GameObject> OnGoalCompletedMessageWithTarget;

        public void GoalCompleted( string goalName )
        {
            if ( !goalName.EqualsInvariant( _goalName) )
                return;

            Run();
            OnGoalCompletedMessage?.Invoke(goalName);
        }

        public void GoalCompletedWithTarget( string goalName, GameObject target )
        {
            if ( !goalName.EqualsInvariant( _goalName) )
                return;

            Run( target );
            OnGoalCompletedMessageWithTarget?.Invoke(goalName, target);
        }
    }
}
