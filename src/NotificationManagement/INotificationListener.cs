namespace Lanvivia.NotificationManagement
{
    /// <summary>
    /// The owner that listeners are registered and stopped under.
    /// </summary>
    public interface INotificationListener
    {
    }
}
