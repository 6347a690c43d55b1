/*
 * Notification that the manager triggers before passing a notification to the service; it carries
 * the notification's title.
 */
using Lanvivia.NotificationManagement;

namespace Lanvivia.LocalNotifications
{
	public class NotificationLocalNotificationScheduled : BaseNotification
	{
		// Variables
		public string title;
		
		// Methods
		public NotificationLocalNotificationScheduled(string title)
		{
			this.title = title;
		}
	}
}
