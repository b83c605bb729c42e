/*
 * Goal version of AbstractTriggerableCommand whose Name is always the concrete type name;
 * assigning Name does nothing. Complete checks that parent, which PreRun sets, implements
 * IGoalCommandHandler. If it does, Complete dispatches GoalCompleted from parent with that
 * handler's child dispatch mode and targeting, carrying the type name; otherwise it logs and sends
 * nothing.
 */
using PRIBEVAN.Events;
using UnityEngine;

namespace PRIBEVAN.Commands
{
    public abstract partial class AbstractTriggerableGoalCommand : AbstractTriggerableCommand, IGoal 
    {

        public AbstractTriggerableGoalCommand(GameObject target) : base(target) {}
        
        /// <inheritdoc />
        public string Name { get => this.GetType().Name; set { } }
        
        /// <inheritdoc />
        public virtual string Category { get; set; } = null;
        
        protected abstract override void RunInternal();
        
        public bool IsInCategory(string category)
        {
            return Category.EqualsInvariant(category);
        }

        public virtual void PreProcess()
        {
        }

        public virtual void Process()
        {
        }

        public virtual void PostProcess()
        {
        }

        public void Complete()
        {
            // This only logs; a null parent also fails the type check below, so a second error is
            // logged before returning.
            Log.ErrorIf("Goal", parent == null, "Parent is null for goal " + Name);
            
            if (!(parent is IGoalCommandHandler handler))
            {
                Log.Error("Goal", "Goal cannot send its 'Complete' message without the parent's Command Handling, please implement IGoalCommandHandler upon the goal's parent");
                return;
            }
            MessengerExtensions.DispatchTargetted<GoalCompleted>(parent, handler.ChildDispatchMode, handler.ChildDispatchTargetting, Name);
        }
    }
}
