/*
 * Goal version of AbstractCommand: subclasses supply RunInternal, may override the empty process
 * hooks, and call Complete to report that they finished. Complete needs parent, which PreRun sets,
 * to implement IGoalCommandHandler. It then dispatches GoalCompleted from parent, using that
 * handler's child dispatch mode and targeting, and carries Name, which stays null unless it is
 * assigned.
 */
using PRIBEVAN.Events;
using UnityEngine;

namespace PRIBEVAN.Commands
{
    public abstract partial class AbstractGoalCommand : AbstractCommand, IGoal 
    {
        public AbstractGoalCommand(GameObject target) : base(target) {}
        
        /// <inheritdoc />
        public string Name { get; set; }
        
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
            // parent stays null until PreRun has run, so calling Complete earlier fails this check
            // and only logs.
            if (!(parent is IGoalCommandHandler handler))
            {
                Log.Error("Goal", "Goal cannot send its 'Complete' message without the parent's Command Handling, please implement IGoalCommandHandler upon the goal's parent");
                return;
            }
            MessengerExtensions.DispatchTargetted<GoalCompleted>(parent, handler.ChildDispatchMode, handler.ChildDispatchTargetting, Name);
        }

        public virtual void DoExternalCommand()
        {
            
        }
    }
}
