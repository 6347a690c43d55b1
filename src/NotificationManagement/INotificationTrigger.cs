namespace Lanvivia.NotificationManagement
{
    /// <summary>
    /// Invoked for each triggered notification of its type; higher priorities run first.
    /// </summary>
    public interface INotificationTrigger
    {
        int priority { get; }

        void Invoke(INotification notification);
    }

    public interface INotificationTrigger<TNotification> : INotificationTrigger where TNotification : INotification
    {
    }
}
