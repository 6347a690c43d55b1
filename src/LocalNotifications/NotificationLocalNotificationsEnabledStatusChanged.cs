/*
 * The manager sends this with the service's enabled state. The flag is true only on the first
 * registration ever recorded in PlayerPrefs, and false when a later run sees a changed state.
 */
using Lanvivia.NotificationManagement;

namespace Lanvivia.LocalNotifications
{
	public class NotificationLocalNotificationsEnabledStatusChanged : BaseNotification
	{
		public readonly NotificationsEnabledState NewStatus;
		public readonly bool IsRegisteringForServiceForFirstTime;

		// Methods
		public NotificationLocalNotificationsEnabledStatusChanged(NotificationsEnabledState newStatus, bool isRegisteringForServiceForFirstTime)
		{
			this.NewStatus = newStatus;
			this.IsRegisteringForServiceForFirstTime = isRegisteringForServiceForFirstTime;
		}
	}
}
