/*
 * Drives the on-screen keyboard and local notification managers through the test host and checks
 * the callbacks they make. The host plays the user, typing and closing the keyboard, and each step
 * lets the managers report what happened. The scheduled notifications are read straight from
 * NotificationServices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Lanvivia.LocalNotifications;
using UnityEngine;
using UnityEngine.iOS;
using Xunit;
using LocalNotification = Lanvivia.LocalNotifications.LocalNotification;

namespace Tests
{
    public class DeviceTests : HostTest
    {
        private readonly GameInitialiser initialiser;

        public DeviceTests()
        {
            initialiser = StartScene<GameInitialiser>();
        }

        [Fact]
        public void KeyboardCallsBackWithTheTypedTextOrTheCancel()
        {
            var keyboard = initialiser.KeyboardManager;
            var events = new List<string>();

            // The first request opens the keyboard and returns true, and a second request while it
            // is open returns false.
            Assert.True(keyboard.OpenKeyboard("name", text => events.Add("done " + text), () => events.Add("cancelled")));
            Assert.False(keyboard.OpenKeyboard("other", text => events.Add("other done"), () => events.Add("other refused")));
            Host.TypeOnKeyboard("Ada");
            Host.Step();
            // The refused request has its cancel callback called, while the open keyboard has not
            // reported yet.
            Assert.Equal(new[] { "other refused" }, events);
            // Closing with true delivers the typed text to the first keyboard's done callback.
            Host.CloseKeyboard(true);
            Host.Step();
            // Once the first keyboard is closed, a new one can open, here through the overload
            // that takes a keyboard type.
            Assert.True(keyboard.OpenKeyboard("again", TouchScreenKeyboardType.Default, text => events.Add("again done"), () => events.Add("again cancelled")));
            // Closing with false runs the cancel callback instead of the done callback.
            Host.CloseKeyboard(false);
            Host.Step();

            Assert.Equal(new[] { "other refused", "done Ada", "again cancelled" }, events);
        }

        [Fact]
        public void LocalNotificationsRegisterScheduleAndCancel()
        {
            var notifications = initialiser.LocalNotificationManager;
            var events = new List<string>();
            initialiser.NotificationManager.Listen<NotificationLocalNotificationsEnabledStatusChanged>(new Listener(), changed => events.Add(changed.NewStatus + " " + changed.IsRegisteringForServiceForFirstTime));
            initialiser.NotificationManager.Listen<NotificationLocalNotificationScheduled>(new Listener(), scheduled => events.Add("scheduled " + scheduled.title));
            // The step lets registration finish, which raises the "Enabled True" status change as
            // a first-time registration.
            Host.Step();

            DateTime date = new DateTime(2030, 1, 2, 3, 4, 5);
            notifications.ScheduleNotification(new LocalNotification(date, 1, "Daily", "Come back"));
            // A TimeSpan schedules relative to now, so the two-hour fire date falls just under two
            // hours from the moment it is checked.
            notifications.ScheduleNotification(new LocalNotification(TimeSpan.FromHours(2), 2, "Later", "Soon"));
            notifications.ScheduleNotification(new LocalNotification(TimeSpan.FromHours(3), 3, "Last", "Sooner"));
            Assert.Equal(date, NotificationServices.scheduledLocalNotifications[0].fireDate);
            Assert.InRange(NotificationServices.scheduledLocalNotifications[1].fireDate, DateTime.Now.AddHours(1.9), DateTime.Now.AddHours(2));
            // Cancelling by id 2 removes only "Later" and keeps the other two in their order.
            notifications.CancelNotification(2);
            Assert.Equal(new[] { "Daily", "Last" }, NotificationServices.scheduledLocalNotifications.Select(scheduled => scheduled.alertTitle));
            notifications.CancelAllNotifications();

            Assert.Empty(NotificationServices.scheduledLocalNotifications);
            // Scheduling raises one event per notification, while cancelling raises none.
            Assert.Equal(new[] { "Enabled True", "scheduled Daily", "scheduled Later", "scheduled Last" }, events);
        }
    }
}
