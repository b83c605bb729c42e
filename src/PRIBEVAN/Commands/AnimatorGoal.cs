using PRIBEVAN;
using PRIBEVAN.Commands;
using PRIBEVAN.Storage;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

// This Goal Handler listens to callbacks from Unity Animations and its own internal commands sending callbacks to its parent sequence
// Make sure to specify a name of the animator's animationstate and 
// (unless its running callbacks to itself, any variable name or the variable name should 'name') 

namespace PRIBEVAN.Commands
{
    public partial class AnimatorGoal : AbstractCommandHandler, IAnimationCompleted, IGoal
    {
        /// <summary>
        /// Handler that exposes the animator goal and reports its completion to the nearest parent
        /// goal handler.
        /// </summary>
        [Header("Command Params")]
        [Context(RequiredInContext = "Trigger")]
        [SerializeField]
        protected Animator _animator;

        [Tooltip("The name of the variable thet is to be changed. Used by Animator Commands")]
        [MenuMethod("ClearEvent")]
        [SerializeField]
        protected string _variableName;

        // This is the animation state which includes layers e.g. "Interaction.Grab"
        [Tooltip("This is the animation state which includes layers e.g. 'Interaction.Grab'")]
        [SerializeField]
        private string _animatorState; // this is a reference point for when this is the final animation in a triggered chain of command - specified in the goal system to check which animation completed callback to accept

        [SerializeField]
        private bool _usePlayer;

        protected override System.Collections.Generic.Dictionary<string, ICommand> CreateCommandList()
        {
            var commandList = base.CreateCommandList();

            // SetTriggerAnimatorGoal needs a non-null Animator, so a null-object command stands in
            // when none is set.
            if (_animator != null)
            {
                commandList.Add("Animator/Triggerable/TriggerWithCallback", new SetTriggerAnimatorGoal(_animator, _variableName, _animatorState));
            }
            else
            {
                commandList.Add("Animator/Triggerable/TriggerWithCallback", new NullObjectCommand(null));
            }
            return commandList;
        }

        /// <summary>
        /// Looked up in OnAwake; a null value makes Complete log an error instead of dispatching.
        /// </summary>
        private IGoalCommandHandler _parentGoalHandler; // this will be retrieved onawake

        /// <summary>
        /// The state becomes Running first; a command that is not a goal completes at once because
        /// nothing will call back.
        /// </summary>
        public override void Run()
        {
            base.Run();
            State = GoalState.Running;
            // Goal should be completed NOW if there's no purpose in waiting
            if (!Command.IsGoal())
            {
                State = GoalState.Complete;
                this.Complete(_parentGoalHandler);
            }
        }

        public override void Run(GameObject gameObject)
        {
            base.Run(gameObject);
            State = GoalState.Running;
            // Goal should be completed NOW if there's no purpose in waiting
            if (!Command.IsGoal())
            {
                State = GoalState.Complete;
                this.Complete(_parentGoalHandler);
            }
        }

        /// <summary>
        /// The search starts above this object, since this handler is an IGoalCommandHandler itself.
        /// </summary>
        protected override void OnAwake()
        {
            base.OnAwake();

            _parentGoalHandler = transform.parent != null ? transform.parent.GetComponentInParent<IGoalCommandHandler>() : null;
        }

        protected override void OnStart()
        {
            base.OnStart();

            if (_usePlayer)
            {
                _animator = Game.PlayerObject.GetComponent<Animator>();
            }
        }

        /// <summary>
        /// The default run command key is the TriggerWithCallback key, which this handler's
        /// CreateCommandList registers.
        /// </summary>
        protected override void OnReset()
        {
            if (gameObject.GetComponent<Animator>())
            {
                _animator = gameObject.GetComponent<Animator>();
            }
            _runCommand = "Animator/Triggerable/TriggerWithCallback";
        }

        public string AnimatorState
        {
            get { return _animatorState; }
        }

        public void AnimationCompleted(Animator animator, AnimatorStateInfo animationInfo)
        {
            IAnimationCompleted command = Command as IAnimationCompleted;
            if (command != null)
            {
                command.AnimationCompleted(animator, animationInfo);
            }
        }

        #region Goal

        /// <summary>
        /// Completes only when the reported goal name matches the internal command's type name,
        /// e.g. "SetTriggerAnimatorGoal".
        /// </summary>
        public virtual void GoalCompleted(string goalName)
        {
            if (goalName.EqualsInvariant(Command.GetType().Name))
            {
                State = GoalState.Complete;
                this.Complete(_parentGoalHandler);
            }
        }

        #region IGoal

        public GoalState State { get; private set; }

        // Changing the Name of the actual goal to the internal command, 
        // allowing the parent to listen to the command which will transmit 
        // them on the behalf of this handler
        public override string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                throw new Exception("Can't set name of goal on handler");
            }
        }

        /// <summary>
        /// This goal belongs to no category, and the process hooks are left empty on purpose.
        /// </summary>
        public bool IsInCategory(string category)
        {
            return false;
        }

        public void PreProcess()
        {
        }

        public void Process()
        {
        }

        public void PostProcess()
        {
        }

        #endregion IGoal

        #endregion Goal
    }
}
