/*
 * Declares the one call that raises a notification.
 */
namespace Lanvivia.NotificationManagement
{
    public interface INotifier
    {
        void Trigger(INotification notification);
    }
}
