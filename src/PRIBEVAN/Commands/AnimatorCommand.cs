using PRIBEVAN;
using PRIBEVAN.Commands;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PRIBEVAN.Commands
{
    // Proxy class for all animator commands (all unity animations)
    // Those can callbacks and sends that callback to its internal command - which can trigger its parent sequence
    public class AnimatorCommand : AbstractCommandHandler, IAnimationCompleted
    {
        [Header("Command Params")]
        [Context(RequiredInContext = "!Triggerable")]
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

        [Tooltip("Set a variable of type bool")]
        [Context(UsedInContext = "Bool")]
        [SerializeField]
        protected bool _setBool;

        [Tooltip("Set a variable of type integer")]
        [Context(UsedInContext = "Int")]
        [SerializeField]
        protected int _setInt;

        [Tooltip("Set a variable of type float")]
        [Context(UsedInContext = "Float")]
        [SerializeField]
        protected float _setFloat;

        [Context(UsedInContext = "Trigger")]
        [SerializeField]
        private bool _usePlayer;

        protected override System.Collections.Generic.Dictionary<string, ICommand> CreateCommandList()
        {
            var commandList = base.CreateCommandList();

            // The three setters are built even when _animator is null; running one then throws,
            // since they call the Animator directly.
            commandList.Add("Animator/SetBool", new SetAnimatorBool(_animator, _variableName, _setBool));
            commandList.Add("Animator/SetInt", new SetAnimatorInt(_animator, _variableName, _setInt));
            commandList.Add("Animator/SetFloat", new SetAnimatorFloat(_animator, _variableName, _setFloat));

            // SetAnimatorTrigger reads target.gameObject in its constructor, so a null animator
            // must get the null-object command instead.
            if (_animator != null)
            {
                commandList.Add("Animator/ActivateTrigger", new SetAnimatorTrigger(_animator, _variableName, _usePlayer));
            }
            else
            {
                commandList.Add("Animator/ActivateTrigger", new NullObjectCommand(null));
            }

            // Built without a target object; at run time it uses the player's Animator or the
            // Animator on its own gameObject.
            commandList.Add("Animator/Triggerable/Trigger", new TriggerableSetAnimatorTrigger(_variableName, _usePlayer));

            return commandList;
        }

        /// <summary>
        /// With _usePlayer set, the player's Animator replaces the serialized one at start.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            if (_usePlayer)
            {
                _animator = Game.PlayerObject.GetComponent<Animator>();
            }
        }

        /// <summary>
        /// Picks up a sibling Animator only if one exists and defaults the run command to the
        /// trigger action.
        /// </summary>
        protected override void OnReset()
        {
            if (gameObject.GetComponent<Animator>())
            {
                _animator = gameObject.GetComponent<Animator>();
            }
            _runCommand = "Animator/ActivateTrigger";
        }

        public string AnimatorState
        {
            get { return _animatorState; }
        }

        /// <summary>
        /// Forwards animation-completed callbacks only to a selected command that can consume them,
        /// such as a goal command.
        /// </summary>
        public void AnimationCompleted(Animator animator, AnimatorStateInfo animationInfo)
        {
            IAnimationCompleted command = Command as IAnimationCompleted;
            if (command != null)
            {
                command.AnimationCompleted(animator, animationInfo);
            }
        }
    }
}
