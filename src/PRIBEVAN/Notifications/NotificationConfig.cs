/*
 * Base rule for notifications, loaded from JSON with a Priority, which orders the modal queue
 * through ModalNotification, and a Panel name. The base ShowNotification ends at once without
 * calling onComplete; AbstractNotification seals an override of it. Pre-processing logs an error
 * when the class name lacks the suffix or when Panel is empty.
 */
using System;
using System.Collections;

using PRIBEVAN.Storage;

using Newtonsoft.Json;

namespace PRIBEVAN.Notifications
{
	public class NotificationConfig: AbstractRule, INotificationConfig
	{
		/// <summary>
		/// The same string that Notification.GetRuleTypeName appends to short type names.
		/// </summary>
		[JsonIgnore]
		public const string RuleNameSuffix = "Notification";

		[JsonProperty]
		public int Priority { get; protected set; }

		[JsonProperty]
		public string Panel { get; protected set; }


		public virtual IEnumerator ShowNotification( AbstractModalPanel panel, string ruleName, Action<INotificationConfig> onComplete, CancellationToken token )
		{
			yield break;
		}

		protected override void OnPreProcess()
		{
			Log.ErrorIf( RuleNameSuffix, GetType().Name.EndsWith( RuleNameSuffix ) == false, "Notification rule type name must end with the suffix 'Notification'", null );
			Log.ErrorIf( RuleNameSuffix, string.IsNullOrEmpty( Panel ), "Notification '" + Name + "' has no Panel.", null );
		}
	}
}
