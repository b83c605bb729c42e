/*
 * Wraps a Fabric EventTrigger as a command that posts it when run.
 */
using UnityEngine;

/// <summary>
/// This file contains all commands related to Unity Objects and Fabric Audio Objects,
/// AudioSources etc
/// </summary>

namespace PRIBEVAN.Commands
{
    public class RunFabricTriggerCommand : AbstractCommand
    {
        private Fabric.EventTrigger _fabricTrigger;

        private string _audioEvent;

        public RunFabricTriggerCommand(Fabric.EventTrigger fabricTrigger, string audioEvent) : base(null)
        {
            _audioEvent = audioEvent;
            _fabricTrigger = fabricTrigger;
            if (_fabricTrigger != null)
            {
                // The trigger's event name is overwritten when the command is built, not when it
                // runs, so building the command list changes the trigger even if the command never
                // runs.
                _fabricTrigger._eventName = _audioEvent;
            }
            else
            {
                Log.Error("Command", "Fabric '" + _audioEvent + "' trigger wall null.", null);
            }
        }

        protected override void RunInternal()
        {
            if (_fabricTrigger != null)
            {
                _fabricTrigger.PostEvent();
            }
        }
    }
}
