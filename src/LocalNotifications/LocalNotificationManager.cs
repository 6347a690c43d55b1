/*
 * Connects the app to one platform notification service, found at run time by reflection, and
 * raises notifications when the service's enabled state differs from the state saved on an earlier
 * run. OnInitialise acquires the TimingManager and then calls RegisterForNotifications. That
 * method creates every concrete ILocalNotificationServices type in the interface's assembly, keeps
 * the first one and initialises it with a callback. The callback compares the service's current
 * enabled state with the one saved in PlayerPrefs and then saves the new state. Scheduling and
 * cancelling do nothing until a service exists and registration has completed.
 */
using System;
using UnityEngine;

using Lanvivia.Collections.Generic;
using Lanvivia.Helper;
using Lanvivia.NotificationManagement;
using Lanvivia.Timing;

namespace Lanvivia.LocalNotifications
{
	public class LocalNotificationManager : Manager
	{
		TimingManager timingManager;

		const string HasInitialisedInThePastPrefsKey = "HasInitialisedSomeTimePrefsKey";
		const string LastRecordedNotificationsEnabledStatePrefsKey = "LastRecordedNotificationsEnabledStatePrefsKey";

		protected ILocalNotificationServices localNotificationServices;
		protected bool hasFullyInitialised = false;

		public LocalNotificationManager() {}

		public TimingManager TimingManager
		{
			get { return timingManager; }
		}

		/// <summary>
		/// Each write is followed by PlayerPrefs.Save, so the value goes to disk at once.
		/// </summary>
		bool HasInitialisedInThePast
		{
			get
			{
				return PlayerPrefsHelper.GetBoolValue(HasInitialisedInThePastPrefsKey);
			}

			set
			{
				PlayerPrefsHelper.SetBoolValue(HasInitialisedInThePastPrefsKey, value);
				PlayerPrefs.Save();
			}
		}

		NotificationsEnabledState LastRecordedNotificationsEnabledState
		{
			get
			{
				// A missing key reads as 0 and is converted to the enum value 0.
				int intValue = PlayerPrefs.GetInt(LastRecordedNotificationsEnabledStatePrefsKey, 0);
				return (NotificationsEnabledState)Enum.ToObject(typeof(NotificationsEnabledState), intValue);
			}

			set
			{
				PlayerPrefs.SetInt(LastRecordedNotificationsEnabledStatePrefsKey, (int)value);
				PlayerPrefs.Save();
			}
		}

		protected override void OnInitialise()
		{
			base.OnInitialise();

			timingManager = Initialiser.AcquireManager<TimingManager>();

			RegisterForNotifications();
		}

		protected override void OnShutdown()
		{
			base.OnShutdown();

			if (localNotificationServices != null)
				localNotificationServices.Shutdown();
		}

		public void RegisterForNotifications()
		{
			// The guard stops a second call from creating and initialising another service once
			// registration has completed.
			if (!hasFullyInitialised)
			{
				var implementations = new Collections.Generic.List<ILocalNotificationServices>();

				var allTypesInAssembly = typeof(ILocalNotificationServices).Assembly.GetTypes();
				foreach (var type in allTypesInAssembly)
				{
					// The interface itself counts as abstract, so it is skipped along with
					// abstract classes. Each remaining type needs a public parameterless
					// constructor, or Activator.CreateInstance throws.
					if (typeof(ILocalNotificationServices).IsAssignableFrom(type) && !type.IsAbstract)
						implementations.Add((ILocalNotificationServices)Activator.CreateInstance(type));
				}

				// With no implementation, hasFullyInitialised stays false. Each later call then
				// scans the assembly again, and scheduling stays a no-op.
				if (implementations.Count == 0)
					return;
				
				if (implementations.Count > 0)
				{
					// Example: the saved state is enabled and the service now reports disabled.
					// One notification is sent with the disabled state and false, and disabled is
					// saved.
					Action onInitialised = () =>
					{
						// First time, trigger notification from a initial base value
						if (!HasInitialisedInThePast)
						{
							Trigger(new NotificationLocalNotificationsEnabledStatusChanged(localNotificationServices.NotificationsEnabled, true));
							LastRecordedNotificationsEnabledState = localNotificationServices.NotificationsEnabled;
							HasInitialisedInThePast = true;
						}
						//Second time check if it's the same value as before
						else if (localNotificationServices.NotificationsEnabled != LastRecordedNotificationsEnabledState)
						{
							Trigger(new NotificationLocalNotificationsEnabledStatusChanged(localNotificationServices.NotificationsEnabled, false));
							LastRecordedNotificationsEnabledState = localNotificationServices.NotificationsEnabled;
						}
					};

					// The field is assigned before Initialise because the callback reads it and
					// could be invoked during Initialise itself.
					localNotificationServices = implementations[0];
					
					localNotificationServices.Initialise(this, onInitialised);

					if (implementations.Count > 1)
						throw new ApplicationException("More than one implementation of ILocalNotificationServices found. Only one implementation of ILocalNotificationServices should be available per platform");
				}

				hasFullyInitialised = true;
			}
		}

		public void ScheduleNotification(LocalNotification notification)
		{
			if (localNotificationServices == null)
				return;
			
			if (hasFullyInitialised)
			{
				// The scheduled notification is triggered before the request reaches the service,
				// and it carries only the title.
				var scheduledNotification = new NotificationLocalNotificationScheduled(notification.title);
				Trigger(scheduledNotification);
				localNotificationServices.ScheduleLocalNotification(notification);
			}
		}

		public void CancelNotification(int notificationId)
		{
			if (localNotificationServices == null)
				return;
			
			if (hasFullyInitialised)
			{
				localNotificationServices.CancelLocalNotification(notificationId);
			}
		}

		public void CancelAllNotifications()
		{
			if (localNotificationServices == null)
				return;
			
			if (hasFullyInitialised)
			{
				localNotificationServices.CancelAllLocalNotifications();
			}
		}
	}
}
