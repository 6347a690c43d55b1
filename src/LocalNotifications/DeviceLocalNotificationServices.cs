using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.iOS;
using DeviceNotification = UnityEngine.iOS.LocalNotification;

namespace Lanvivia.LocalNotifications
{
	/// <summary>
	/// Local notifications through the device's notification services. A notification's id is
	/// kept in its user info, so it can be cancelled by id.
	/// </summary>
	public class DeviceLocalNotificationServices : ILocalNotificationServices
	{
		private const string IdKey = "id";

		public NotificationsEnabledState NotificationsEnabled
		{
			get { return NotificationServices.enabledNotificationTypes == NotificationType.None ? NotificationsEnabledState.Disabled : NotificationsEnabledState.Enabled; }
		}

		/// <summary>
		/// The device answers the registration by the next update.
		/// </summary>
		public void Initialise(LocalNotificationManager manager, Action onInitialised)
		{
			NotificationServices.RegisterForNotifications(NotificationType.Alert | NotificationType.Badge | NotificationType.Sound);
			manager.GetAsynchronousExecutors().DeferExecution(onInitialised);
		}

		public void ScheduleLocalNotification(LocalNotification notification)
		{
			var deviceNotification = new DeviceNotification
			{
				fireDate = notification.fireDate,
				alertTitle = notification.title,
				alertBody = notification.message,
				userInfo = new Dictionary<string, int> { { IdKey, notification.id } }
			};
			NotificationServices.ScheduleLocalNotification(deviceNotification);
		}

		public void CancelLocalNotification(int notificationId)
		{
			foreach (DeviceNotification scheduled in NotificationServices.scheduledLocalNotifications.Where(scheduled => (int)scheduled.userInfo[IdKey] == notificationId))
			{
				NotificationServices.CancelLocalNotification(scheduled);
			}
		}

		public void CancelAllLocalNotifications()
		{
			NotificationServices.CancelAllLocalNotifications();
		}

		public void Shutdown()
		{
		}
	}
}
