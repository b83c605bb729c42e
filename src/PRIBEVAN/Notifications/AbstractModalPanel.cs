/*
 * A base panel that queues modal notifications by priority and shows them one at a time.
 * QueueNotification normalises the type name and skips duplicates, checking both the queue and the
 * entry on screen. Update dequeues the next entry, looks up its config rule, creates a fresh
 * CancellationToken, calls Appear and raises the appeared event, then runs the config's
 * ShowNotification coroutine. Completion or cancellation raises the completed event and disables
 * the panel. OnDisabled clears the active flag, the token and the current entry so the next one
 * can start.
 */
using System;
using System.Collections.Generic;

using PRIBEVAN.Sorting;

using UnityEngine;
using UnityEngine.Events;

namespace PRIBEVAN.Notifications
{
	/// <summary>
	/// Raised with the looked-up config rule just after Appear, when a notification begins showing.
	/// </summary>
	public class NotificationAppeared : UnityEvent<INotificationConfig>
	{
	}

	/// <summary>
	/// Raised by Complete with the config the coroutine passes back, or by Cancelled with the
	/// config looked up again.
	/// </summary>
	public class NotificationCompleted : UnityEvent<INotificationConfig>
	{
	}

	public abstract class AbstractModalPanel : AbstractNamedPanel
	{
		[SerializeField]
		private bool _ignoringWaitTime;

		/// <summary>
		/// The entry currently shown. It has already left the queue and is cleared in OnDisabled.
		/// </summary>
		private ModalNotification next;
		public  bool              IgnoringWaitTime => _ignoringWaitTime;
		public  ModalNotification NextNotification => next;

		protected CancellationToken CancellationToken { get; private set; }

		/// <summary>
		/// Returns false when no notification is showing, because the token is null then. Otherwise
		/// it only records the requester and callback. The Cancelled method and the callback run
		/// later, when something calls the token's Cancel.
		/// </summary>
		public bool TryCancel( UnityEngine.Object requester, Action<CancellationToken> onCancelled )
		{
			if( CancellationToken == null )
			{
				return false;
			}

			CancellationToken.RequestCancellation( requester, onCancelled );
			return true;
		}


		[SerializeField]
		protected NotificationAppeared _onNotificationAppeared;

		[SerializeField]
		protected NotificationCompleted _onNotificationCompleted;

		private PriorityQueue<ModalNotification> _notifications;
		private float                            _counter;

		/// <summary>
		/// True from dequeue until OnDisabled; while it is set, Update dequeues nothing.
		/// </summary>
		public bool HasActivateNotification { get; private set; }

		/// <summary>
		/// Seconds of loaded game time, summed from Time.deltaTime, before the queue is first
		/// processed.
		/// </summary>
		protected virtual float NotificationInterval => 0.25f;

		private PriorityQueue<ModalNotification> Notifications
		{
			get
			{
				if( _notifications == null )
				{
					_notifications = new PriorityQueue<ModalNotification>();
				}

				return _notifications;
			}
		}

		protected override void OnRegister()
		{
			base.OnRegister();
			Game.Register( this, false );
			Game.RegisterByName( this, false );
		}

		/// <summary>
		/// Removing the callback first keeps it from being added twice. The null check covers an
		/// event not assigned in the inspector.
		/// </summary>
		public void AddNotificationCompletedListener( UnityAction<INotificationConfig> callback )
		{
			if( _onNotificationCompleted == null )
			{
				_onNotificationCompleted = new NotificationCompleted();
			}

			RemoveNotificationCompletedListener( callback );
			_onNotificationCompleted.AddListener( callback );
		}

		public void RemoveNotificationCompletedListener( UnityAction<INotificationConfig> callback )
		{
			_onNotificationCompleted.RemoveListener( callback );
		}


		public void AddNotificationAppearedListener( UnityAction<INotificationConfig> callback )
		{
			if( _onNotificationAppeared == null )
			{
				_onNotificationAppeared = new NotificationAppeared();
			}

			RemoveNotificationAppearedListener( callback );
			_onNotificationAppeared.AddListener( callback );
		}

		public void RemoveNotificationAppearedListener( UnityAction<INotificationConfig> callback )
		{
			_onNotificationAppeared.RemoveListener( callback );
		}


		/// <summary>
		/// Passes the type's name, for example "QuestNotification", which the string overload
		/// leaves unchanged.
		/// </summary>
		public void QueueNotification<TNotification>( string dataRuleName ) where TNotification : INotificationConfig, new()
		{
			Type notificationType = typeof( TNotification );
			QueueNotification( notificationType.Name, dataRuleName );
		}

		public void QueueNotification( string notificationTypeName, string notificationName )
		{
			// With this normalisation, every entry stored in the queue carries the full rule type
			// name.
			notificationTypeName = Notification.GetRuleTypeName( notificationTypeName );
			var notification = new ModalNotification( notificationTypeName, notificationName );
			if( IsQueued( notification ) == false )
			{
				Notifications.Enqueue( notification );
			}
		}

		public bool IsQueued<TNotification>( string notificationRule ) where TNotification : INotificationConfig, new()
		{
			Type notificationType = typeof( TNotification );
			return IsQueued( notificationType.Name, notificationRule );
		}

		/// <summary>
		/// The type name is normalised as in QueueNotification, so "Reward" finds a queued
		/// "RewardNotification".
		/// </summary>
		public bool IsQueued( string notificationType, string notificationRule )
		{
			notificationType = Notification.GetRuleTypeName( notificationType );
			List<ModalNotification> allQueued = Notifications.ToList();
			// Dequeue removes the entry on screen from the queue, so it is checked here through
			// next. Queueing the same type and rule again is refused until OnDisabled clears next.
			if( next != null
				&& notificationType.EqualsInvariant( next.NotificationTypeRuleName )
				&& notificationRule.EqualsInvariant( next.ContentRuleName ) )
			{
				return true;
			}

			foreach( ModalNotification queued in allQueued )
			{
				if( notificationType.EqualsInvariant( queued.NotificationTypeRuleName )
					&& notificationRule.EqualsInvariant( queued.ContentRuleName ) )
				{
					return true;
				}
			}

			return false;
		}

		public bool IsQueued( ModalNotification notification )
		{
			return IsQueued( notification.NotificationTypeRuleName, notification.ContentRuleName );
		}

		private void Update()
		{
			if( IsGameLoaded == false )
			{
				return;
			}

			// The counter is never reset, so once the interval has passed after loading, every
			// later frame goes on to the checks below.
			if( _counter < NotificationInterval )
			{
				_counter += Time.deltaTime;
				return;
			}

			// Overrides can hold back display; the default always allows it.
			if( CanProcess() == false )
			{
				return;
			}

			if( HasActivateNotification == false && Notifications.Count > 0 )
			{
				// Which entry comes out is decided by PriorityQueue using
				// ModalNotification.Priority.
				next = Notifications.Dequeue();
				var config = GameRules<FrameworkRules>.Get<INotificationConfig>( next.NotificationTypeRuleName, false );
				if( config != null )
				{
					HasActivateNotification = true;
					CancellationToken = new CancellationToken( this );
					// Registered before any TryCancel call can add callbacks, so Cancelled runs
					// first when the token cancels.
					CancellationToken.RegisterToCancelled( Cancelled );
					Appear( next );
					_onNotificationAppeared?.Invoke( config );
					// The config gets Complete as its completion callback, along with this token.
					// The coroutine runs on this panel.
					StartCoroutine( config.ShowNotification( this, next.ContentRuleName, Complete, CancellationToken ) );
				}
				else
				{
					// The entry is already dequeued and is dropped. next keeps pointing at it
					// until another entry is dequeued, and the active flag stays false so the next
					// frame can try the following entry.
					Log.Error( "Notification", "No notification to show '" + next.ContentRuleName + "' of type '" + next.NotificationTypeRuleName + "'", null );
				}
			}
		}

		protected virtual bool CanProcess()
		{
			return true;
		}

		protected virtual void Appear( ModalNotification notification )
		{
			Enable();
		}

		protected virtual void Disappear( ModalNotification notification ) {}

		/// <summary>
		/// Called through the callback given to ShowNotification. The queue moves on only once
		/// OnDisabled clears HasActivateNotification.
		/// </summary>
		protected virtual void Complete( INotificationConfig notification )
		{
			_onNotificationCompleted?.Invoke( notification );
			Disable();
		}

		/// <summary>
		/// Only the token arrives here, so the config is looked up again from next. That relies on
		/// next still being set when Cancel runs.
		/// </summary>
		protected virtual void Cancelled( CancellationToken token )
		{
			var config = GameRules<FrameworkRules>.Get<INotificationConfig>( next.NotificationTypeRuleName, false );
			_onNotificationCompleted?.Invoke( config );
			Disable();
		}

		/// <summary>
		/// Dropping the token makes TryCancel return false from now on. next is cleared before
		/// Disappear runs, so the entry reaches Disappear only as its argument.
		/// </summary>
		protected override void OnDisabled()
		{
			base.OnDisabled();
			HasActivateNotification = false;
			CancellationToken       = null;
			if( next != null )
			{
				ModalNotification current = next;
				next = null;
				Disappear( current );
			}
		}
	}
}
