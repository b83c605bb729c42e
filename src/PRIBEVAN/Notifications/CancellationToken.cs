/*
 * Tracks cancellation requests for the notification shown on a panel. RequestCancellation records
 * the requester and an optional callback and sets IsRequestingCancellation. Cancel then invokes
 * the registered callbacks with this token, or logs an error when none is registered. Registering
 * removes a callback before adding it, so one delegate is held once.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace PRIBEVAN.Notifications
{
	public class CancellationToken
	{
		private Action<CancellationToken> OnCancelled;

		public AbstractPanel Owner { get; private set; }
		public List<UnityEngine.Object> Requesters { get; private set; }

		public bool IsRequestingCancellation { get; private set; }
		public void Cancel()
		{
			if( OnCancelled == null )
			{
				Log.Error( "No handling by '" + Owner.name + "' for cancelling!", Owner );
				return;
			}

			OnCancelled( this );
		}

		public CancellationToken( AbstractPanel owner )
		{
			Owner      = owner;
			Requesters = new List<UnityEngine.Object>();
		}

		public void RegisterToCancelled( Action<CancellationToken> onCancellation )
		{
			// A null callback is logged but registration still goes ahead; combining or removing a
			// null delegate leaves OnCancelled unchanged.
			if( onCancellation == null )
			{
				Log.Error( "Register", "Callback is null", null );
			}

			OnCancelled -= onCancellation;
			OnCancelled += onCancellation;
		}

		public void DeregisterToCancelled( Action<CancellationToken> onCancellation )
		{
			OnCancelled -= onCancellation;
		}

		public void RequestCancellation( UnityEngine.Object requester, Action<CancellationToken> onCancellation = null )
		{
			RegisterToCancelled( onCancellation );
			Requesters.AddOrUpdate( requester );
			IsRequestingCancellation = true;
		}
	}
}
