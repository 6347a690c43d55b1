/*
 * Base for notification triggers: stores a priority fixed at construction, which the notification
 * manager uses to run higher-priority triggers first.
 */
namespace Lanvivia.NotificationManagement
{
    public abstract class BaseNotificationTrigger<TNotification> : INotificationTrigger<TNotification> where TNotification : INotification
    {
        public int priority { get; private set; }

        protected BaseNotificationTrigger(int priority)
        {
            this.priority = priority;
        }

        public abstract void Invoke(INotification notification);
    }
}
