// A stand-in for the engine's device notification services, not the engine: the device grants the
// notification types asked for and keeps the scheduled local notifications; nothing is shown.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.iOS
{
    [Flags]
    public enum NotificationType
    {
        None = 0,
        Badge = 1,
        Sound = 2,
        Alert = 4
    }

    public class LocalNotification
    {
        public DateTime fireDate { get; set; }

        public string alertTitle { get; set; }

        public string alertBody { get; set; }

        public IDictionary userInfo { get; set; }
    }

    public static class NotificationServices
    {
        private static readonly List<LocalNotification> scheduled = new List<LocalNotification>();

        public static NotificationType enabledNotificationTypes { get; private set; }

        public static LocalNotification[] scheduledLocalNotifications
        {
            get { return scheduled.ToArray(); }
        }

        internal static void Reset()
        {
            scheduled.Clear();
            enabledNotificationTypes = NotificationType.None;
        }

        /// <summary>
        /// Unlike iOS, which asks the user and may have some types refused, this stub treats every
        /// type asked for as granted at once.
        /// </summary>
        public static void RegisterForNotifications(NotificationType notificationTypes)
        {
            enabledNotificationTypes = notificationTypes;
        }

        public static void ScheduleLocalNotification(LocalNotification notification)
        {
            scheduled.Add(notification);
        }

        public static void CancelLocalNotification(LocalNotification notification)
        {
            scheduled.Remove(notification);
        }

        public static void CancelAllLocalNotifications()
        {
            scheduled.Clear();
        }
    }
}
