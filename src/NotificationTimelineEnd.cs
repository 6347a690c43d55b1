using Lanvivia.NotificationManagement;

/// <summary>
/// Sent by a timeline's notification trigger clip, which finds this class by its name in the global
/// namespace.
/// </summary>
public class NotificationTimelineEnd : BaseNotification
{
    public readonly string TimelineName;

    public NotificationTimelineEnd(string timelineName)
    {
        TimelineName = timelineName;
    }
}
