/*
 * Runs an ordered list of commands as one triggerable unit, gated by a run-mode flag set. OnAwake
 * fills in defaults, an empty list and ByCode mode, so Run and Name still work when nothing was
 * serialized. Each Run overload checks CanRun and then passes every command to InvokeCommand.
 * InvokeCommand prepares nested commands and forwards a context only to commands that accept one.
 */
using System;
using System.Collections.Generic;
using PRIBEVAN.Commands;
using UnityEngine;

namespace PRIBEVAN
{
    public abstract class AbstractHandler : TriggerCommandBehaviour
    {
        [HideInInspector]
        [SerializeField]
        private HandlerRunMode _runMode;
        [SerializeField]
        protected List<CommandBehaviour> Command;

        public IEnumerable<CommandBehaviour> Commands => Command;

        /// <summary>
        /// Returns the first command's name, or an empty string when there are no commands; setting
        /// it always throws.
        /// </summary>
        public override string Name
        {
            get
            {
                if (Command.IsNullOrEmpty())
                {
                    return string.Empty;
                }
                return Command[0].Name;
            }
            set => throw new NotImplementedException(
                "You can't set the Name at runtime");
        }

        public virtual HandlerMessageType GetHelpTextType()
        {
            return HandlerMessageType.Info;
        }

        public virtual string GetHelpText()
        {
            return string.Empty;
        }

        /// <summary>
        /// Every bit of mode must also be set in _runMode, so ByCode passes when _runMode holds
        /// ByCode plus other flags. Unset is refused with a warning.
        /// </summary>
        public virtual bool CanRunInMode(HandlerRunMode mode)
        {
            if (mode == HandlerRunMode.Unset)
            {
                Log.Warn("Commands", 
                         $"Runnable handler can't run while '{mode.ToString()}'", null);
                return false;
            }

            return (_runMode & mode) == mode;
        }

        public virtual bool CanRun()
        {
            return CanRunInMode(_runMode);
        }

        protected override void OnAwake()
        {
            base.OnAwake();

            if (Command == null)
            {
                Command = new List<CommandBehaviour>();
            }
            if (_runMode == HandlerRunMode.Unset)
            {
                _runMode = HandlerRunMode.ByCode;
            }
        }

        public override void Run()
        {
            if (!CanRun())
            {
                return;
            }

            // Loops over a copy, so commands that change Command while running, such as GoalStack
            // removing completed ones, don't break the enumeration.
            foreach (var command in new List<CommandBehaviour>(Commands))
            {
                InvokeCommand(command, null);
            }
        }

        public override void Run(GameObject gameObject)
        {
            if (!CanRun())
            {
                return;
            }

            foreach (var command in new List<CommandBehaviour>(Commands))
            {
                InvokeCommand(command, gameObject);
            }
        }

        /// <summary>
        /// PreRun with this handler comes before the run. With no context, or for a command that
        /// isn't an ITriggerCommand, plain Run is called and the context is dropped; a null entry
        /// is only logged.
        /// </summary>
        protected virtual void InvokeCommand(ICommand command, GameObject context)
        {
            if (command is INestedCommand nestedCommand)
            {
                nestedCommand.PreRun(this);
            }

            if (command == null)
            {
                Log.Warn("Command", "Command was null", this.gameObject);
            }
            else if (context == null)
            {
                command.Run();
            }
            else if (command is ITriggerCommand triggerCommand)

            {
                triggerCommand.Run(context);
            }
            else
            {
                command.Run();
            }
        }

        public override bool HasPredefinedTarget()
        {
            return false;
        }
    }
}
