using Lanvivia.NotificationManagement;

namespace Lanvivia.AudioManagement
{
	/// <summary>
	/// Sent when a category's mute status reaches the mixer.
	/// </summary>
	public class NotificationUpdateAudioMuteStatus : BaseNotification
	{
		public readonly AudioManager.AudioCategory category;
		public readonly bool muted;

		public NotificationUpdateAudioMuteStatus(AudioManager.AudioCategory category, bool muted)
		{
			this.category = category;
			this.muted = muted;
		}
	}
}
