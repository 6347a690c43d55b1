namespace Lanvivia.NotificationManagement
{
    /// <summary>
    /// Anything that can be triggered through the notification manager.
    /// </summary>
    public interface INotification
    {
    }
}
