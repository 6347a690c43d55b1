/*
 * Holds one notification to schedule: its fire time, id, title and message. The TimeSpan
 * constructor fixes the fire time when the object is built, as local DateTime.Now plus the span.
 */
using System;
using UnityEngine;

namespace Lanvivia.LocalNotifications
{
	public class LocalNotification
	{
		public readonly DateTime fireDate;
		public readonly int id;
		public readonly string title;
		public readonly string message;

		public LocalNotification(DateTime setFireDate, int setId, string setTitle, string setMessage)
		{
			fireDate = setFireDate;
			id = setId;
			title = setTitle;
			message = setMessage;
		}

		public LocalNotification(TimeSpan timeSpan, int setId, string setTitle, string setMessage)
		{
			fireDate = DateTime.Now.Add(timeSpan);
			id = setId;
			title = setTitle;
			message = setMessage;
		}
	}
}
