/*
 * A game event that brings a named scene in additively, loading it only when it is not already
 * loaded, then broadcasts SceneLoaded and fires each event listed under OnReady with the same
 * invoker.
 */
using System.Collections.Generic;
using PRIBEVAN.Events;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PRIBEVAN
{
	public class AddSceneEvent : GameEvent, IAddSceneEvent
	{
		[JsonProperty( PropertyName = "OnReady" )]
		private List<string> _onReady;

		public string SceneName { get; set; }
		public IEnumerable<string> OnReady { get { return _onReady; } }


		protected override void OnInitialise()
		{
			base.OnInitialise();

			// These defaults keep the OnAddedSceneReady loop and the CanInvoke check from meeting
			// nulls when the config omits these fields.
			if (_onReady == null)
			{
				_onReady = new List<string>();
			}

			if (string.IsNullOrEmpty( SceneName ))
			{
				SceneName = GameEvent.Undefined;
			}
		}

		public override bool CanInvoke()
		{
			if (IsNullOrUndefined( SceneName ))
			{
				Log.Error( "Events", $"AddSceneEvent '{SceneName}' was not specified in GameEvent: '{Name}'" );
				return false;
			}

			if (!Singleton<SceneService>.Instance.IsLoaded)
			{
				Log.Error( "Events", $"AddSceneEvent '{Name}' could not load scene, because the service wasn't loaded yet." );
				return false;
			}

			return true;
		}

		protected override bool InvokeInternal()
		{
			if (!SceneService.IsSceneLoaded( SceneName ))
			{
				// The load runs as a coroutine on the invoker, so InvokeInternal reports success
				// before the scene is ready and OnAddedSceneReady runs later.
				InvokingBehaviour.StartCoroutine( SceneService.LoadScene( SceneName, OnAddedSceneReady, LoadSceneMode.Additive ) );
			}
			else
			{
				OnAddedSceneReady( SceneName );
			}

			return true;
		}

		protected virtual void OnAddedSceneReady( string scene )
		{
			MessageManager.BroadcastStatic<SceneLoaded>( scene );

			foreach (var onReadyEvent in _onReady)
			{
				GameEventService.Fire( onReadyEvent, InvokingBehaviour );
			}
		}
	}
}
