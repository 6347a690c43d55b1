/*
 * Notification object that carries one public title string, set by its constructor.
 */
using Lanvivia.NotificationManagement;

namespace Lanvivia.LocalNotifications
{
	public class NotificationLocalNotificationOpened : BaseNotification
	{
		// Variables
		public string title;
		
		// Methods
		public NotificationLocalNotificationOpened(string title)
		{
			this.title = title;
		}
	}
}
