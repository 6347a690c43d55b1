/*
 * Trigger that casts the notification to its action's type and calls the action with it; a
 * notification of another type fails the cast with InvalidCastException. Priority defaults to 0.
 */
using System;

namespace Lanvivia.NotificationManagement
{
    public class NotificationTriggerAction<TActionNotification> : BaseNotificationTrigger<TActionNotification> where TActionNotification : INotification
    {
        private Action<TActionNotification> action;

        public NotificationTriggerAction(Action<TActionNotification> action, int priority = 0) : base(priority) 
        {
            this.action = action;
        }

        public override void Invoke(INotification notification)
        {
            TActionNotification actionNotification = (TActionNotification)notification;
            action(actionNotification);
        }
    }
}
