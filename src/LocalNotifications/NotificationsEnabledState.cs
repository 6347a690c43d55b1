namespace Lanvivia.LocalNotifications
{
	/// <summary>
	/// Whether the device shows the application's notifications. Unknown, the default, is what a
	/// run with nothing stored reads.
	/// </summary>
	public enum NotificationsEnabledState
	{
		Unknown,
		Disabled,
		Enabled
	}
}
