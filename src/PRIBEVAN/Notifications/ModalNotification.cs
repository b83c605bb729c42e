/*
 * A queue entry pairing a notification type rule name with a content rule name. Its priority is
 * read from the matching INotificationConfig rule each time it is asked for, and is 0 when no such
 * rule exists.
 */
using PRIBEVAN.Sorting;

namespace PRIBEVAN.Notifications
{
	public class ModalNotification: IPriority
	{
		private ModalNotification()
		{
		}

		public ModalNotification( string notificationRuleName, string contentRuleName )
		{
			NotificationTypeRuleName = notificationRuleName;
			ContentRuleName = contentRuleName;
		}

		public string NotificationTypeRuleName { get; private set; }
		public string ContentRuleName { get; private set; }

		public int Priority
		{
			get
			{
				if( GameRules<FrameworkRules>.Contains<INotificationConfig>( NotificationTypeRuleName ) == false )
				{
					return 0;
				}

				return GameRules<FrameworkRules>.Get<INotificationConfig>( NotificationTypeRuleName, false ).Priority;
			}
		}
	}
}
