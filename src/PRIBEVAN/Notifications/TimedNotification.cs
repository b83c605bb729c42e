using System;
using System.Collections;

using Newtonsoft.Json;

using UnityEngine;

namespace PRIBEVAN.Notifications
{
	/// <summary>
	/// A notification shown on a modal panel for Duration seconds of game time, then completed. A
	/// cancellation requested through the panel ends it at the next frame.
	/// </summary>
	public class TimedNotification : AbstractNotification<ModalPanel>
	{
		[JsonProperty]
		public float Duration { get; protected set; }

		public override IEnumerator ShowNotification( ModalPanel panel, string ruleName, Action<INotificationConfig> onComplete, CancellationToken token )
		{
			float elapsed = 0f;
			while( elapsed < Duration )
			{
				if( token.IsRequestingCancellation )
				{
					token.Cancel();
					yield break;
				}

				elapsed += Time.deltaTime;
				yield return null;
			}

			onComplete( this );
		}
	}
}
