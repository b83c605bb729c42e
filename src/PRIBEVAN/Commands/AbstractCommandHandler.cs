using System;
using System.Collections.Generic;
using System.Linq;
using PRIBEVAN.Events;
using PRIBEVAN.Storage;
using UnityEngine;

namespace PRIBEVAN.Commands
{
    /// <inheritdoc cref="AbstractCommandHandler"/>
    public abstract class AbstractCommandHandler : TriggerCommandBehaviour, IGoalCommandHandler
    {
        /// <summary>
        /// Specify a command to run from the list. Commands will become available when you've set the neccessary 'Command Params' below.
        /// </summary>
        [Tooltip("Specify a command to run from the list. Commands will become available when you've set the neccessary 'Command Params' below.")]
        [Command]
        [SerializeField] protected string _runCommand;

        private Dictionary<string, ICommand> _commandList;

        /// <returns>true if the configured command is empty or "None", false otherwise</returns>
        public bool IsCommandNullOrEmpty()
        {
            // An empty value and "None" are both treated as no command selected.
            return string.IsNullOrEmpty(_runCommand) || _runCommand.EqualsInvariant(CommandAttribute.DefaultCommandName);
        }

        /// <inheritdoc />
        public override string Name
        {
            get
            {
                if (CommandList.IsNullOrEmpty()) 
                {
                    Log.Error("Command list is null!", this);
                    return string.Empty;
                }
                if (string.IsNullOrEmpty(_runCommand)) 
                {
                    Log.Error("run command is null on handler!", this);
                    return string.Empty;
                }
                if (!CommandList.ContainsKey(_runCommand)) 
                {
                    Log.Error("Run command '" + _runCommand + "' does not exist in the command list of the handler!", this);
                    return string.Empty;
                }

                // Commands that implement INamed supply their own name. Others fall back to their
                // class name.
                return CommandList[_runCommand] is INamed named ? named.Name : CommandList[_runCommand].GetType().Name;
            }
            set => throw new NotImplementedException("You can't set the Name at runtime");
        }
        
        public string RunCommand => _runCommand;
        
        /// <summary>
        /// The list is built lazily on first access and then cached for the life of the handler.
        /// </summary>
        protected Dictionary<string, ICommand> CommandList
        {
            get
            {
                if (_commandList == null)
                {
                    _commandList = CreateCommandList();
                }

                return _commandList;
            }
        }

        public string[] GetCommandListKeys()
        {
            // This reads the field directly, so it returns null until something has touched
            // CommandList or Commands.
            return _commandList?.Keys.ToArray();
        }

        public ICommand Command
        {
            get
            {
                // This reads the field without triggering a build, and the indexer throws when the
                // dictionary lacks _runCommand.
                return _commandList.IsNullOrEmpty() ? null : _commandList[_runCommand];
            }
        }

        public ICommand GetCommand(string key)
        {
            // This throws KeyNotFoundException for an unknown key when the list is not empty.
            return _commandList.IsNullOrEmpty() ? null : _commandList[key];
        }
        
        public DispatchMode ChildDispatchMode => DispatchMode.Parent;

        public DispatchTargetting ChildDispatchTargetting => DispatchTargetting.This;

        public GameObject GetDispatchTarget() => gameObject;
        public virtual Behaviour TargetComponent => this;

        public override bool HasPredefinedTarget()
        {
            if (string.IsNullOrEmpty(_runCommand) || !CommandList.ContainsKey(_runCommand))
            {
                return false;
            }
            // Commands that are not triggerable count as predefined. Triggerable ones defer to
            // their own flag.
            return !(CommandList[_runCommand] is ITriggerCommand triggerable) || triggerable.HasPredefinedTarget();
        }

        protected override void OnGameLoaded()
        {
            base.OnGameLoaded();
            
            Log.ErrorIf("Events", string.IsNullOrEmpty(_runCommand), "Handler '" + gameObject.name + "' did not specify a command to run!", gameObject);
        }

        private string[] _cachedCommandNames;

        /// <summary>
        /// Returns a list of registered commands for this handler, String Key 
        /// </summary>
        public string[] Commands
        {
            get
            {
                _commandList ??= CreateCommandList();
                // Names are cached after the first non-empty read, so commands added to the
                // dictionary later will not show up here.
                if (!_cachedCommandNames.IsNullOrEmpty())
                {
                    return _cachedCommandNames;
                }
                _cachedCommandNames = this._commandList.Keys.ToArray();
                return _cachedCommandNames;
            }
        }
        

        protected override void OnAwake()
        {
            base.OnAwake();

        }

        protected virtual Dictionary<string, ICommand> CreateCommandList()
        {
            // The base list holds only the "None" entry. Subclasses override this to add real
            // commands, usually keeping that entry.
            Dictionary<string, ICommand> simpleCommandList = new Dictionary<string, ICommand>
            {
                {CommandAttribute.DefaultCommandName, new NullObjectCommand(null)}
            };
            return simpleCommandList;
        }

        
        /// <summary>
        /// Use to determine if this component is able to run a given command, and if the command it has selected in
        /// the editor is setup properly.
        /// </summary>
        /// <param name="commandName">The name of the command</param>
        /// <param name="willError">By default this check does not print errors when not set, if you want this to error print out from a specific check, pass this true.</param>
        /// <returns></returns>
        public bool IsCommandValid(string commandName, bool willError = false)
        {
            // The commandName argument is ignored, and the check is always made against
            // _runCommand.
            if (string.IsNullOrEmpty(_runCommand))
            {
                Log.ErrorIf("Command", willError, "No command was specified for the command handler '" + this.GetType()+"'!");
                return false;
            }
            if (!CommandList.ContainsKey(_runCommand))
            {
                Log.ErrorIf("Command", willError, "Command did not exist '" + _runCommand+ "'");
                return false;
            }

            return true;
        }
        
        
        // This is for properties set in the inspector, there will be no gameobject context, because its prefab data.
        /// <inheritdoc />
        public override void Run()
        {
            if (!IsCommandValid(_runCommand, true))
            {
                return;
            }
            var cachedCommand = CommandList[_runCommand];
            
            if (cachedCommand is INestedCommand nestedCommand)
            {
                // PreRun must happen before Run so that the command has a parent and a fallback
                // target.
                nestedCommand.PreRun(this);
            }
            
            // Skipping the handler when it is its own command avoids endless recursion back into
            // this Run.
            if (cachedCommand != (ICommand)(this)) // Running Command handler itself while loop
            {
                cachedCommand.Run();
            }
            
            // The handler's own RunInternal runs after the command, even when the command's CanRun
            // returned false.
            RunInternal();
        }
        
        // This is for running triggerable with a given context.
        /// <inheritdoc />
        public override void Run(GameObject gameObject)
        {
            if (!IsCommandValid(_runCommand, true))
            {
                return;
            }
            var cachedCommand = CommandList[_runCommand];
            
            if (cachedCommand is INestedCommand nestedCommand)
            {
                nestedCommand.PreRun(this);
            }
            InvokeCommand(cachedCommand, gameObject);

            RunInternal();
        }

        protected void InvokeCommand(ICommand command, GameObject context)
        {
            if (command is ITriggerCommand triggerable)
            {
                // A missing context is logged but still passed on. The triggerable command then
                // records the null target and skips its RunInternal.
                Log.ErrorIf("Command", context == null, "Invoking triggerable command without its context!", gameObject);

                // The self-reference guard here is the same one used in Run: it prevents the
                // handler from invoking itself recursively.
                if (command != (ICommand)(this)) // Running Command handler itself while loop
                {
                    triggerable.Run(context);
                }
            }
            else
            {
                if (command != (ICommand)(this)) // Running Command handler itself while loop
                {
                    command.Run();
                }
            }
        }
        
        /// <summary>
        /// This allows Command Handlers to initialize their state with their data, its similar to <see cref="TriggerCommandBehaviour.Run()"/>
        /// but does not call base.Run() ever since its being run all the time by the command handler.
        /// </summary>
        protected virtual void RunInternal() { }
    }
}
