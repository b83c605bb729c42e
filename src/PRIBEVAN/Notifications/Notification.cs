/*
 * Static helpers for the notification system: suffix normalisation of type names, config lookup,
 * and queueing or queue checks against a modal panel found by name through Game.Find. When the
 * panel is missing, the name-based helpers log an error and do nothing or return false. Generic
 * overloads pass typeof(TNotification).Name, which the panel normalises again.
 */
using System;

using UnityEngine;

namespace PRIBEVAN.Notifications
{
	public static class Notification
	{
		/// <summary>
		/// For example "Quest" becomes "QuestNotification" and "QuestNotification" is unchanged.
		/// The check is case-sensitive, so a name ending in "notification" gets the suffix added.
		/// </summary>
		public static string GetRuleTypeName( string niceTypename )
		{
			if( niceTypename.EndsWith( "Notification" ) == false )
			{
				niceTypename += "Notification";
			}

			return niceTypename;
		}

		public static INotificationConfig GetConfig( string niceTypename )
		{
			niceTypename = GetRuleTypeName( niceTypename );
			return GameRules<FrameworkRules>.Get<INotificationConfig>( niceTypename, false );
		}

		public static void Queue<TNotification>( AbstractModalPanel panel, string notificationRule ) where TNotification : INotificationConfig, new()
		{
			panel.QueueNotification<TNotification>( notificationRule );
		}

		public static void Queue<TNotification>( string modalPanelName, string notificationRule ) where TNotification : INotificationConfig, new()
		{
			Type notificationType = typeof( TNotification );
			if( TryFindPanel( out AbstractModalPanel panel, modalPanelName ) )
			{
				panel.QueueNotification( notificationType.Name, notificationRule );
			}
			else
			{
				Log.Error( "Notification", "Failed to find panel of type '" + typeof( AbstractModalPanel ).Name + "' named: " + modalPanelName, null );
			}
		}

		/// <summary>
		/// notificationType may be the short or the full name, because the panel normalises it.
		/// </summary>
		public static void Queue( string modalPanelName, string notificationType, string notificationRule )
		{
			if( TryFindPanel( out AbstractModalPanel panel, modalPanelName ) )
			{
				panel.QueueNotification( notificationType, notificationRule );
			}
			else
			{
				Log.Error( "Notification", "Failed to find panel of type '" + typeof( AbstractModalPanel ).Name + "' named: " + modalPanelName, null );
			}
		}

		public static bool IsQueued<TNotification>( string modalPanelName, string notificationRule ) where TNotification : INotificationConfig, new()
		{
			Type notificationType = typeof( TNotification );
			return IsQueued( modalPanelName, notificationType.Name, notificationRule );
		}

		/// <summary>
		/// A missing panel is logged and reported as not queued.
		/// </summary>
		public static bool IsQueued( string modalPanelName, string notificationType, string notificationRule )
		{
			if( TryFindPanel( out AbstractModalPanel panel, modalPanelName ) == false )
			{
				Log.Error( "Notification", "Failed to find panel of type '" + typeof( AbstractModalPanel ).Name + "' named: " + modalPanelName, null );
				return false;
			}

			return panel.IsQueued( notificationType, notificationRule );
		}

		/// <summary>
		/// Convenience overload that logs on failure.
		/// </summary>
		public static bool TryFindPanel( out AbstractModalPanel panel, string modalPanelName )
		{
			return TryFindPanel( out panel, modalPanelName, true );
		}

		public static bool TryFindPanel( out AbstractModalPanel panel, string modalPanelName, bool willError )
		{
			panel = Game.Find<AbstractModalPanel>( modalPanelName );
			if( panel != null )
			{
				return true;
			}

			// Only when willError is set, the message lists the names of every AbstractModalPanel
			// that Game.FindAll returns.
			Log.ErrorIf(
				"Notification",
				willError,
				"Failed to find panel of name '" + modalPanelName + "'. Registered named panels follow:\n" + String.Join( "\n", NamedUtils.GetNames( Game.FindAll<AbstractModalPanel>() ) ),
				null
			);
			return false;
		}
	}
}
