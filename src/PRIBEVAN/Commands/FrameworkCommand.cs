/*
 * Inspector-configured command handler that builds a keyed list of commands from whichever fields
 * are filled in: gameplay actions, Behaviour switches, GameObject state, events, UI panels and
 * audio. CreateCommandList extends the base list, so each key exists only if the field it needs
 * was set when the list was built. GameObject commands are always added and fall back to this
 * component's own object. Each key starts with a group prefix that matches the Context attribute
 * on the field it uses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Audio;

namespace PRIBEVAN.Commands
{
	public class FrameworkCommand : AbstractCommandHandler
	{
		[Header("Command Params")]
		[MenuMethod("ClearEvent"), GameEvent(AllowNull = true, UsedInContext = "Event/"), Tooltip("The event raised by the 'FireEvent' Command"), SerializeField] private string _event;

        [Tooltip("The delay until the event is fired"), Context(UsedInContext = "Event/"), SerializeField] private float _eventDelay;
		[Tooltip("The unity component used by Behaviour Commands or the 'FireEvent' Command"), Context(UsedInContext = "Behaviour/"), SerializeField] private Behaviour _behaviour;
		[Tooltip("The gameobject used by GameObject Commands (Uses the current GameObject unless specified)"), SerializeField, Context(UsedInContext = "GameObject/")] private GameObject _gameObject;
		[Tooltip("The gameplay action (or goal plan) for the Action Commands (goals can complete or fail, they can also be paused, resumed and cancelled)"), SerializeField, Context(UsedInContext = "Action/")] private Gameplay _action;
		[Tooltip("Any type of UI panel. UI Commands will run its custom Enable or Disable behaviours (fade-out, hide, immediate, etc)"), SerializeField, Context(UsedInContext = "UI/")] private AbstractPanel _panel;
		[MenuMethod("ClearEvent"), Tooltip("The name of the sound event to play. Used by Audio Commands"), AudioEvent, SerializeField] private string _audioName;

		/// <summary>
		/// Named by the MenuMethod attributes. It resets _event to null, which leaves out the Event
		/// commands the next time the list is built.
		/// </summary>
		private void ClearEvent()
		{
			_event = null;
		}

		protected override Dictionary<string, ICommand> CreateCommandList()
		{
			// Dictionary.Add throws on a duplicate key, so none of the keys added below may
			// already be in the base list.
			var defaultCommands = base.CreateCommandList();

			if (_action != null)
			{
				defaultCommands.Add("Action/Run", new RunGameplayCommand(_action));
				defaultCommands.Add("Action/Cancel", new CancelGameplayCommand(_action));
				defaultCommands.Add("Action/Pause", new PauseGameplayCommand(_action));
				defaultCommands.Add("Action/Resume", new ResumeGameplayCommand(_action));
			}

			if (_behaviour != null)
			{
				defaultCommands.Add("Behaviour/Enable", new EnableBehaviourCommand(_behaviour));
				defaultCommands.Add("Behaviour/Disable", new DisableBehaviourCommand(_behaviour));
				defaultCommands.Add("Behaviour/Toggle", new ToggleBehaviourCommand(_behaviour));
			}

			// Unity's overloaded != treats a destroyed object as null, so a destroyed _gameObject
			// also falls back to this object. The choice is fixed when the list is built.
			var go = _gameObject != null ? _gameObject : gameObject;

			defaultCommands.Add("GameObject/Enable", new EnableGameObjectCommand(go));
			defaultCommands.Add("GameObject/Disable", new DisableGameObjectCommand(go));
			defaultCommands.Add("GameObject/Toggle", new ToggleGameObjectCommand(go));
			defaultCommands.Add("GameObject/Pool", new PoolGameObjectCommand(go));
			defaultCommands.Add("GameObject/Destroy", new DestroyGameObjectCommand(go));

			// Event commands need a non-empty event name and a ManagedBehaviour: _behaviour when
			// it is assigned, otherwise this component. An assigned _behaviour that is not a
			// ManagedBehaviour does not fall back to this component, so the Event keys are left
			// out.
			if (!string.IsNullOrEmpty(_event) && (_behaviour != null ? _behaviour : this) as ManagedBehaviour != null)
			{
				defaultCommands.Add("Event/FireEvent", new RaiseEventCommand(_event, (_behaviour != null ? _behaviour : this) as ManagedBehaviour));
				defaultCommands.Add("Event/FireDelayed", new RaiseDelayedEventCommand(_event, (_behaviour != null ? _behaviour : this) as ManagedBehaviour, _eventDelay));
			}

			if (_panel != null)
			{
				defaultCommands.Add("UI/Enable", new EnableUICommand(_panel));
				defaultCommands.Add("UI/Disable", new DisableUICommand(_panel));
				defaultCommands.Add("UI/Toggle", new ToggleUICommand(_panel));
			}
			if (!string.IsNullOrEmpty(_audioName))
			{
				defaultCommands.Add("Audio/Play", new PlayAudioCommand(_audioName, true));
				defaultCommands.Add("Audio/Stop", new StopAudioCommand(_audioName));
			}

			return defaultCommands;
		}
	}
}
