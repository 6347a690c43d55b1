using System;

namespace Lanvivia.AudioManagement
{
	/// <summary>
	/// A sound that is playing: it reports once when it completes or is cancelled.
	/// </summary>
	public interface IAudioHandle : IHandle
	{
		event Action<IAudioHandle> onComplete;
		event Action<IAudioHandle> onCancel;

		bool IsPlaying { get; }
	}
}
