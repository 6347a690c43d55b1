using System;

namespace Lanvivia.LocalNotifications
{
	/// <summary>
	/// The platform's local notifications. The manager finds the one implementation in its own
	/// assembly; onInitialised runs once the device has answered the registration.
	/// </summary>
	public interface ILocalNotificationServices
	{
		NotificationsEnabledState NotificationsEnabled { get; }

		void Initialise(LocalNotificationManager manager, Action onInitialised);

		void ScheduleLocalNotification(LocalNotification notification);

		void CancelLocalNotification(int notificationId);

		void CancelAllLocalNotifications();

		void Shutdown();
	}
}
