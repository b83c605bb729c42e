/*
 * Macro coroutine that queues a notification on its panel and then waits until that notification
 * is no longer queued. tokens[1] is the notification type and tokens[2] its text. The static
 * IsActive flag is true while a wait is in progress and is cleared on each return path. An unknown
 * type logs an error and stops, and a panel that cannot be found stops without a message of its
 * own.
 */
using System;
using System.Collections;
using PRIBEVAN.Notifications;

namespace PRIBEVAN
{
    public class WaitForNotificationExecutor : MacroExecutor
    {
        /// <summary>
        /// Static, so it is shared by every instance of this executor.
        /// </summary>
        public static bool IsActive { get; private set; }
        
        public WaitForNotificationExecutor(String keyword, int tokenRange) : base(keyword, null, tokenRange )
        {
        }

        public override IEnumerator Execute( String[] tokens )
        {
            IsActive = true;
            // Requires at least three tokens, the keyword followed by type and text.
            var type = tokens[1];
            var text = tokens[2];

            var config = Notification.GetConfig(type);

            if (config == null)
            {
                IsActive = false;
                Log.Error( "Panel", $"Can't find the notification type: {type} so skipping showing the panel", DialogueService.Instance);
                yield break;
            }
            
            var panel = config.Panel;

            // An empty panel name only logs an error; the panel lookup is still attempted with it.
            Log.ErrorIf("Panel", String.IsNullOrEmpty(panel), $"Notification type '{type}' did not specify which panel the notification should display in");

            if (!Notification.TryFindPanel(out var uiNotificationPanel, panel, true))
            {
                IsActive = false;
                yield break;
            }
            
            uiNotificationPanel.QueueNotification(type, text);

            // Waits until the notification is no longer queued.
            while (uiNotificationPanel.IsQueued(type, text))
            {
                 yield return null;
            }
            
            IsActive = false;
        }
    }
}
