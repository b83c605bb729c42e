/*
 * Goal behaviour of the triggerable command: an override takes the overriding goal's category,
 * Cancel makes the goal Inactive, and Paused and Resumed do nothing unless a subclass overrides
 * them.
 */
namespace PRIBEVAN.Commands
{
    public abstract partial class AbstractTriggerableGoalCommand
    {
        /// <inheritdoc />
        public GoalState State { get; protected set; }

        /// <summary>
        /// Takes the category of the overriding goal.
        /// </summary>
        public virtual void Override(IGoal byGoal)
        {
            Category = byGoal.Category;
        }

        public virtual void Cancel()
        {
            State = GoalState.Inactive;
        }

        public virtual void Paused()
        {
        }

        public virtual void Resumed()
        {
        }
    }
}
