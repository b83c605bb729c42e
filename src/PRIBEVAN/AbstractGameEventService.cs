/*
 * Gives a singleton service a name-based front end to game events registered in
 * GameRules<FrameworkRules>, plus a GameEventController that it advances every frame. The static
 * AddListener and RemoveListener overloads share one path: confirm the name exists, log and return
 * if not, fetch the event as an observable interface, and attach or detach the callback only when
 * that lookup is non-null. OnAwake must run before the protected fire and CanEventFire helpers,
 * since those dereference _controller without a null check.
 */
using System;
using PRIBEVAN.Events;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace PRIBEVAN
{
	public abstract class AbstractGameEventService<GameEventService> : Service<GameEventService> where GameEventService : ManagedBehaviour, ISingleton
	{
		/// <summary>
		/// Shared by LateUpdate and the protected helpers; OnAwake creates it only when it is still
		/// null, so a controller already assigned is kept.
		/// </summary>
		protected GameEventController _controller;

		public static bool Exists( string eventName )
		{
			return GameRules<FrameworkRules>.Contains<IGameEvent>( eventName );
		}

		/// <summary>
		/// The Conditional attribute removes calls to this method from builds where UNITY_EDITOR is
		/// not defined.
		/// </summary>
		[System.Diagnostics.Conditional( "UNITY_EDITOR" )]
		public void AddEventMonitor( Predicate<GameEvent> eventMonitor )
		{
		}

		public static void AddListener( string eventName, UnityAction onFire )
		{
			if (!Exists( eventName ))
			{
				Log.Error( "Event", $"Event '{eventName}' does not exist" );
				return;
			}

			// If the event cannot be returned as IObserveableGameEvent and the lookup yields null,
			// the call ends silently, unlike the logged missing-name case.
			var obs = GameRules<FrameworkRules>.GetAs<IGameEvent, IObserveableGameEvent>( eventName, true );

			if (obs != null)
			{
				obs.AddListener( onFire );
			}
		}

		public static void RemoveListener( string eventName, UnityAction onFire )
		{
			if (!Exists( eventName ))
			{
				Log.Error( "Event", $"Event '{eventName}' does not exist" );
				return;
			}

			var obs = GameRules<FrameworkRules>.GetAs<IGameEvent, IObserveableGameEvent>( eventName, true );

			if (obs != null)
			{
				obs.RemoveListener( onFire );
			}
		}

		public static void AddListener( string eventName, UnityAction<string> onFire )
		{
			if (!Exists( eventName ))
			{
				Log.Error( "Event", $"Event '{eventName}' does not exist" );
				return;
			}

			var obs = GameRules<FrameworkRules>.GetAs<IGameEvent, IObserveableGameEvent>( eventName, true );

			if (obs != null)
			{
				obs.AddListener( onFire );
			}
		}

		public static void RemoveListener( string eventName, UnityAction<string> onFire )
		{
			if (!Exists( eventName ))
			{
				Log.Error( "Event", $"Event '{eventName}' does not exist" );
				return;
			}

			var obs = GameRules<FrameworkRules>.GetAs<IGameEvent, IObserveableGameEvent>( eventName, true );

			if (obs != null)
			{
				obs.RemoveListener( onFire );
			}
		}

		public static void AddListener<TObserveableGameEvent>( string eventName, UnityAction<TObserveableGameEvent> onFire )
			where TObserveableGameEvent : class, IObserveableGameEvent<TObserveableGameEvent>
		{
			// A failed interface check is only logged; it does not return, so the existence check
			// and registration below still run.
			if (!GameEvent.IsObserveableGameEventInterface<TObserveableGameEvent>())
			{
				Log.Error( "Event", $"Event '{eventName}' is not a GameEvent interface derived from '{typeof( IObserveableGameEvent )}'" );
			}

			if (!Exists( eventName ))
			{
				Log.Error( "Event", $"Event '{eventName}' does not exist" );
				return;
			}

			var obs = GameRules<FrameworkRules>.GetAs<IGameEvent, TObserveableGameEvent>( eventName, true );

			if (obs != null)
			{
				obs.AddListener( onFire );
			}
		}

		public static void RemoveListener<TObserveableGameEvent>( string eventName, UnityAction<TObserveableGameEvent> onFire )
			where TObserveableGameEvent : class, IObserveableGameEvent<TObserveableGameEvent>
		{
			if (!GameEvent.IsObserveableGameEventInterface<TObserveableGameEvent>())
			{
				Log.Error( "Event", $"Event '{eventName}' is not a GameEvent interface derived from '{typeof( IObserveableGameEvent )}'" );
			}

			if (!Exists( eventName ))
			{
				Log.Error( "Event", $"Event '{eventName}' does not exist" );
				return;
			}

			var obs = GameRules<FrameworkRules>.GetAs<IGameEvent, TObserveableGameEvent>( eventName, true );

			if (obs != null)
			{
				obs.RemoveListener( onFire );
			}
		}

		protected override void OnAwake()
		{
			if (_controller == null)
			{
				_controller = new GameEventController( this );
			}
		}

		/// <summary>
		/// Events advance in LateUpdate, after every Update of the frame; not while a session reset
		/// has no controller.
		/// </summary>
		protected virtual void LateUpdate()
		{
			_controller?.Update();
		}


		/// <summary>
		/// Same lookup as the static Exists, offered to subclasses as an instance member.
		/// </summary>
		protected bool EventExists( string eventName )
		{
			return GameRules<FrameworkRules>.Contains<IGameEvent>( eventName );
		}

		/// <summary>
		/// Requires OnAwake to have created the controller; before that these calls throw a
		/// NullReferenceException.
		/// </summary>
		protected bool CanEventFire( string eventName )
		{
			return _controller.CanInvoke( eventName );
		}

		protected bool CanEventFire( IGameEvent gameEvent )
		{
			return _controller.CanInvoke( gameEvent );
		}

		protected void FireDelayedEvent( string eventName, float delay, IUnique invoker )
		{
			_controller.FireDelayedEvent( eventName, delay, invoker );
		}

		protected void FireEvent( string eventName, IUnique invoker )
		{
			_controller.FireEvent( eventName, invoker );
		}
	}
}
