/*
 * A RuleAttribute subtype for notification rules. The type and includeChildClasses arguments go
 * straight to the base constructor, and includeChildClasses defaults to false here.
 */
using System;

namespace PRIBEVAN.Notifications
{
	public class NotificationAttribute: RuleAttribute
	{
		public NotificationAttribute()
		{
		}

		public NotificationAttribute( Type type, bool includeChildClasses = false ) : base( type, includeChildClasses )
		{
		}
	}
}
