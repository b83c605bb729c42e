/*
 * An observable game event that plays a named audio event through the audio manager, either
 * globally or on the invoker, the target or the player object. PlayMode chooses where it plays and
 * also sets which object the event targets.
 */
using PRIBEVAN.Events;
using Newtonsoft.Json;
using UnityEngine;

namespace PRIBEVAN
{
	public class PlayAudioEvent : ObserveableGameEvent<IAudioEvent>, IAudioEvent
	{
		public string AudioEvent { get; set; }
		public AudioPlayMode PlayMode { get; set; }


		protected override void OnInitialise()
		{
			base.OnInitialise();

			if (string.IsNullOrEmpty( AudioEvent ))
			{
				AudioEvent = GameEvent.Undefined;
			}

			// Player mode matches no branch here, so Targetting keeps its prior value.
			if (PlayMode == AudioPlayMode.OnInvoker)
			{
				Targetting = InvocationTarget.Invoker;
			}
			else if (PlayMode == AudioPlayMode.OnTarget)
			{
				Targetting = InvocationTarget.Target;
			}
			else if (PlayMode == AudioPlayMode.Global)
			{
				Targetting = InvocationTarget.Camera;
			}
		}

		protected override bool InvokeInternal()
		{
			if (GameEvent.IsNullOrUndefined( AudioEvent ))
			{
				Log.Error( "Events", $"AudioEvent '{AudioEvent}' was not specified." );
				return false;
			}

			var invoker = InvokingBehaviour;

			if (PlayMode == AudioPlayMode.Global)
			{
				Audio.AudioManager.Controller.PlayAudioEvent( AudioEvent, true );
			}
			else if (PlayMode == AudioPlayMode.OnInvoker)
			{
				Audio.AudioManager.Controller.PlayAudioEventOnObject( AudioEvent, InvokingBehaviour.gameObject );
			}
			else if (PlayMode == AudioPlayMode.OnTarget)
			{
				Audio.AudioManager.Controller.PlayAudioEventOnObject( AudioEvent, Target.gameObject );
			}
			else if (PlayMode == AudioPlayMode.Player)
			{
				Audio.AudioManager.Controller.PlayAudioEventOnObject( AudioEvent, Game.PlayerObject );
			}
			else
			{
				Log.Error( "Events", $"Audio Event '{AudioEvent}' did not implement the playmode: {PlayMode}" );
			}

			// An unhandled play mode is logged yet still returns true; only an undefined audio
			// name returns false.
			return true;
		}
	}
}
