/*
 * Holds a list of commands and runs them in parallel or one after another. Plain commands are
 * removed as soon as they run. IGoal commands stay listed until GoalCompleted reports their name,
 * and in sequence mode that report also starts the next command with the last target. When the
 * list becomes empty, Complete fires OnComplete, runs the _onCompleted commands and calls the
 * OnCompleted() hook. Goals can also be found, added, overridden or replaced, by name or by type.
 */
using System;
using System.Collections.Generic;
using PRIBEVAN.Commands;
using PRIBEVAN.Events;
using PRIBEVAN.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace PRIBEVAN
{
    public abstract class AbstractGoalHandler : AbstractHandler, IGoalCommandHandler, IGoalCompleted
    {
        /// <summary>
        /// Complete runs these after OnComplete has fired, in list order. A null entry logs an
        /// error and is skipped, so the remaining entries still run.
        /// </summary>
        [SerializeField]
        private List<CommandBehaviour> _onCompleted;
        
        /// <summary>
        /// Only InParallel and InSequence are handled. Any other value makes both Run overloads
        /// throw NotImplementedException, but only after the empty-list check, so an empty handler
        /// still completes.
        /// </summary>
        [SerializeField]
        private Execute _executionMode;

        [SerializeField]
        private GoalSorting _sortMode;
        
        /// <summary>
        /// OnAwake replaces this with a fresh UnityEvent, so any listener attached before OnAwake
        /// runs is dropped.
        /// </summary>
        [HideInInspector]
        public UnityEvent OnComplete;

        protected override void OnAwake()
        {
            base.OnAwake();

            OnComplete = new UnityEvent();
        }

        #region Dispatch
        
        public DispatchMode ChildDispatchMode => DispatchMode.Parent;
        public DispatchTargetting ChildDispatchTargetting => DispatchTargetting.This;

        public GameObject GetDispatchTarget()
        {
            return gameObject;
        }
        
        public virtual Behaviour TargetComponent => this;
        #endregion

        #region Goal Control

        public bool HasFirst => First != null;
        
        /// <summary>
        /// Null on an empty list. Finished commands are removed by OnCompleted, so index 0 holds
        /// the command that sequence mode runs next.
        /// </summary>
        public CommandBehaviour First
        {
            get
            {
                if(Command.Count == 0)
                    return null;
                
                return Command[0];
            }
        }

        /// <summary>
        /// Only Run(GameObject) sets this in sequence mode, and it clears it when it finds an empty
        /// list. Run() leaves it untouched, so a sequence started without a target can continue
        /// with a target from an earlier run.
        /// </summary>
        private GameObject _lastTarget;
        
        /// <summary>
        /// An empty list completes at once, firing OnComplete and the _onCompleted commands even
        /// though nothing ran. In sequence mode nothing happens while CanRun is false, and only the
        /// first command is invoked here; later ones follow through InvokeCommand's chain or
        /// through GoalCompleted.
        /// </summary>
        public override void Run()
        {
            if(Command.Count == 0)
            {
                Complete();
                return;
            }

            SortGoals();

            if(_executionMode == Execute.InParallel)
            {
                base.Run();
            }
            else if(_executionMode == Execute.InSequence)
            {
                if(CanRun())
                {
                    InvokeCommand(First, null);
                }
            }
            else
            {
                throw new NotImplementedException($"Execution {_executionMode} mode not implemented");
            }
        }

        public override void Run(GameObject target)
        {
            if(Command.Count == 0)
            {
                Complete();
                _lastTarget = null;
                return;
            }

            SortGoals();

            if(_executionMode == Execute.InParallel)
            {
                base.Run(target);
            }
            else if(_executionMode == Execute.InSequence)
            {
                if(CanRun())
                {
                    _lastTarget = target;
                    InvokeCommand(First, target);
                }
            }
            else
            {
                throw new NotImplementedException($"Execution {_executionMode} mode not implemented");
            }
        }

        /// <summary>
        /// Runs the chain from the given command's index to the end of the list. Each plain command
        /// is removed through OnCompleted right after it runs, while an IGoal stays listed and
        /// stops the chain. Example in sequence mode with [A, B, G, C], where only G is a goal: A
        /// and B run and are removed, G runs and the method returns, which leaves [G, C].
        /// </summary>
        protected override void InvokeCommand(ICommand command, GameObject context)
        {
            // Next all commands will be invoked until either one that should be awaited is encoutered or when all have ran
            var joined = Command.FindIndex(command);


            // An unknown command only logs an error; nothing runs and completion is not checked.
            if(joined == -1)
            {
                Log.Error("Goal", $"Command does not exist: {command}", gameObject);
                return;
            }
            
            foreach(var current in Command.GetRange(joined, Command.Count - joined))
            {
                base.InvokeCommand(current, context);

                // Returns before the emptiness check, so the handler cannot complete while a goal
                // is still pending.
                if(current is IGoal)
                {
                    return;
                }

                OnCompleted(current);

                // In parallel every command is invoked on its own, so the chain stops here.
                if(_executionMode == Execute.InParallel)
                {
                    break;
                }
            }

            // Reached when the chain ran past its last command or, in parallel mode, after one
            // plain command; the handler completes if that emptied the list.
            if(Command.Count == 0)
            {
                Complete();
            }
        }
        
        /// <summary>
        /// The empty-list guard makes a late or repeated notification do nothing, so Complete is
        /// not fired twice from here. Parallel mode removes the named goal and completes if it was
        /// the last one; sequence mode also starts the next command. Any other mode ignores the
        /// call.
        /// </summary>
        public void GoalCompleted( string goalName )
        {
            Log.Error("Goal", $"Heard about goal completion: {goalName}. Remaining goals are: {string.Join(", ", Command.GetNames() )}");

            if (Command.Count == 0)
            {
                return;
            }
            
            // Completion fires only once the list is empty.
            if(_executionMode == Execute.InParallel)
            {
                CompleteGoal(goalName);
            }
            else if(_executionMode == Execute.InSequence)
            {
                CompleteNextGoal(goalName);
            }
        }

        /// <summary>
        /// Looks the goal up by the type's simple name, so it finds only goals whose name equals
        /// the class name. The explicit cast throws InvalidCastException if a command with that
        /// name is of another type.
        /// </summary>
        public TGoal FindGoal<TGoal>() where TGoal : CommandBehaviour, IGoal
        {
            return (TGoal)Command.FindNamed(typeof(TGoal).Name);
        }

        /// <summary>
        /// Matches by type rather than by name, so it finds a goal whatever its name.
        /// </summary>
        public TGoal FindGoalOfType<TGoal>() where TGoal : CommandBehaviour, IGoal
        {
            return (TGoal)Command.FindFirstOfType(typeof(TGoal));
        }

        /// <summary>
        /// Tries three sources in order. First a listed goal named after the type, then a component
        /// of that type on a direct child, which is then added with the given mode. Last, a new
        /// child object is created through AddGoal.
        /// </summary>
        public TGoal FindOrAddGoal<TGoal>( GoalAggregationMode aggregationMode = GoalAggregationMode.Append ) where TGoal : CommandBehaviour, IGoal
        {
            var goal = FindGoal<TGoal>();
            if(goal == null)
            {
                // Quick fix for children
                goal = gameObject.GetComponentInDirectChildren<TGoal>();
                if(goal != null)
                {
                    AddGoal(goal, aggregationMode);
                }
            }

            if(goal == null)
            {
                goal = AddGoal<TGoal>(aggregationMode);
            }

            return goal;
        }

        /// <summary>
        /// Creates a child GameObject named after the type, adds the goal component to it, and
        /// registers the goal with the given mode.
        /// </summary>
        public TGoal AddGoal<TGoal>( GoalAggregationMode aggregationMode = GoalAggregationMode.Append) where TGoal : CommandBehaviour, IGoal
        {
            var goal = gameObject.AppendChild(typeof(TGoal).Name).AddComponent<TGoal>();

            return AddGoal(goal, aggregationMode);
        }

        /// <summary>
        /// Append adds the goal even when an equal one is already listed. Override calls Override
        /// with the new goal on an existing goal that has the type's name and leaves the list
        /// unchanged. In every mode the passed goal is returned, even when it was not added.
        /// Replace matches by exact runtime type, not by name.
        /// </summary>
        public TGoal AddGoal<TGoal>(TGoal goal, GoalAggregationMode aggregationMode = GoalAggregationMode.Append )
            where TGoal : CommandBehaviour, IGoal
        {
            switch(aggregationMode)
            {
                case GoalAggregationMode.Append:
                    AddGoalInternal(goal);
                    break;
                case GoalAggregationMode.Override:

                    var existing = FindGoal<TGoal>();

                    if(existing != null)
                    {
                        existing.Override(goal);
                    }
                    else
                    {
                        AddGoalInternal(goal);
                    }

                    break;
                case GoalAggregationMode.Replace:
                    var type = goal.GetType();

                    // Replace cancels and removes a command of the same exact type when one
                    // exists, then adds the goal.
                    foreach(var command in Commands)
                    {
                        if(command.GetType() == type)
                        {
                            if(command is IGoal existingGoal)
                            {
                                existingGoal.Cancel();
                            }

                            Command.Remove(command);
                            // Stops at the first match, so only one existing command of that type
                            // is cancelled and removed.
                            break;
                        }
                    }

                    AddGoalInternal(goal);
                break;
            }

            return goal;
        }

        /// <summary>
        /// Appends the goal, then calls SortGoals and the OnAdded hook, so subclasses see each goal
        /// after it is in the list.
        /// </summary>
        private void AddGoalInternal<TGoal>( TGoal goal ) where TGoal : CommandBehaviour, IGoal
        {
            Command.Add(goal);
            SortGoals();
            OnAdded(goal);
        }

        /// <summary>
        /// Moves the goal with the same name to index 0. That makes it First, the command that
        /// sequence mode runs next.
        /// </summary>
        protected void MoveToTop(IGoal goal)
        {
            var offender = Command.FindNamed(goal.Name);

            Log.ErrorIf("Goal", offender == null, $"Goal does not exist: {goal.Name}", gameObject);

            // With a missing goal only an error is logged, and the list stays as it is.
            if(offender == null)
                return;

            Command.Remove(offender);
            Command.Insert(0, offender);
        }

        private void StartOnRun( IGoal goal )
        {
            if(goal.State != GoalState.Running)
            {
                goal.Run();
            }
        }
        
        /// <summary>
        /// Parallel-mode step. An unknown name removes nothing; the list was non-empty when
        /// GoalCompleted called this, so the handler does not complete.
        /// </summary>
        private void CompleteGoal( String goalName )
        {
            var goal = Command.FindNamed( goalName);

            if(goal != null)
            {
                OnCompleted(goal);
            }

            if(Command.Count == 0)
            {
                Complete();
            }
        }
        
        /// <summary>
        /// Sequence-mode step, where an unknown name is ignored and the sequence does not advance.
        /// Example: with [G1, G2], completing G1 removes it and invokes G2 with _lastTarget;
        /// completing G2 then empties the list and calls Complete.
        /// </summary>
        private void CompleteNextGoal( String goalName )
        {
            var goal = Command.FindNamed( goalName);

            if(goal != null)
            {
                OnCompleted(goal);

                if(Command.Count == 0)
                {
                    Complete();
                }
                else
                {
                    // Continues the series from the first remaining command with the last target
                    // used.
                    InvokeCommand(First, _lastTarget);
                }
            }
        }

        /// <summary>
        /// The completed command leaves the list, so the handler completes once it is empty.
        /// </summary>
        protected virtual void OnCompleted(ICommand command)
        {
            Command.Remove((CommandBehaviour)command);
        }

        /// <summary>
        /// Called by AddGoalInternal after each goal is listed and sorted; it does nothing by
        /// default.
        /// </summary>
        protected virtual void OnAdded(ICommand command)
        {

        }

        /// <summary>
        /// Runs in this order: OnComplete listeners, then the _onCompleted commands, then the
        /// OnCompleted() hook for subclasses.
        /// </summary>
        private void Complete()
        {
            OnComplete.Invoke();
            foreach (var item in _onCompleted)
            {
                if (item == null)
                {
                    Log.Error("Goal", $"Goal handler '{this.name}''s on complete command was missing", gameObject);
                    continue;
                }
                item.Run(); // Here goes the things the game should do when one of the goals are done
            }

            OnCompleted();
        }

        /// <summary>
        /// Override point that runs last in Complete. It is separate from OnCompleted(ICommand),
        /// which removes one finished command.
        /// </summary>
        protected virtual void OnCompleted()
        {
            
        }

        public bool IsRunning()
        {
            return false;
        }

        /// <summary>
        /// True once every command has been removed, the same condition that leads to Complete.
        /// </summary>
        public bool IsComplete()
        {
            return Command.Count == 0;
        }
        #endregion


        private void SortGoals()
        {
            if(Command.Count == 0)
                return;
        }
    }
}
