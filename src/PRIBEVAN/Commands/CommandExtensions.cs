using PRIBEVAN.Storage;
using UnityEngine;

namespace PRIBEVAN.Commands
{
    public static class CommandExtensions
    {
        public static bool IsGoal(this ICommand command)
        {
            return command is IGoal;
        }

        /// <summary>
        /// Dispatches GoalCompleted with the goal's Name from the goal to the parent handler, whose
        /// dispatch mode and targetting settings decide who receives it.
        /// </summary>
        public static void Complete(this IGoal goal, IGoalCommandHandler parent)
        {
            Component parentComponent = parent as Component;
            if (parent == null)
            {
                Log.Error("Goal", "Goal had no parent handler to communicate to! A goal command must always be underneath the handler that owns it", parentComponent);
                return;
            }
            // A goal that is its own parent would receive its own completion and dispatch again
            // without end.
            if (parent == goal)
            {
                Log.Error("Goal", "Parent goal handler was self - this would cause recursion!", parentComponent);
                return;
            }

            (goal as Component ?? parentComponent).DispatchTargetted<PRIBEVAN.Events.GoalCompleted>(parent.ChildDispatchMode, parent.ChildDispatchTargetting, goal.Name);
        }
    }
}
