/*
 * A typed base for notification configs. The sealed ShowNotification checks the panel and rule
 * name, casts the panel to TPanel and runs the typed overload as a nested coroutine on that panel.
 * A null panel or a panel of the wrong type is logged, and an empty rule name ends silently. On
 * those paths nothing is shown and onComplete is not called.
 */
using System;
using System.Collections;

namespace PRIBEVAN.Notifications
{
	public abstract class AbstractNotification<TPanel>: NotificationConfig, INotificationConfig<TPanel> where TPanel : AbstractModalPanel, new()
	{
		public sealed override IEnumerator ShowNotification( AbstractModalPanel panel, string ruleName, Action<INotificationConfig> onComplete, CancellationToken token )
		{
			if( panel == null )
			{
				Log.Error( "Panel was null for notification rule: " + ruleName, null );
				yield break;
			}
			if( string.IsNullOrEmpty( ruleName ) )
			{
				yield break;
			}

			if( panel is TPanel pnl )
			{
				// Yielding the nested coroutine keeps the outer one, started by the panel's
				// Update, running until the typed show ends.
				yield return panel.StartCoroutine( ShowNotification( pnl, ruleName, onComplete, token ) );
			}
			else
			{
				Log.Error( "Panel '" + panel.GetType() + "' could not be cast to type " + typeof( TPanel ) + " for notification rule: " + ruleName, null );
				yield break;
			}
		}

		public abstract IEnumerator ShowNotification( TPanel panel, string ruleName, Action<INotificationConfig> onComplete, CancellationToken token );
	}
}
