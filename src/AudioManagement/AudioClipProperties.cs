using System;
using UnityEngine;
using UnityEngine.Audio;

namespace Lanvivia.AudioManagement
{
	/// <summary>
	/// Which clip to play and where its sound goes. Without a mixer the master mixer is used, and
	/// without a group the mixer's MasterSfx group.
	/// </summary>
	[Serializable]
	public class AudioClipProperties
	{
		public string clipName;
		public AudioMixer audioMixer;
		public AudioMixerGroup audioMixerGroup;
		public bool looped;
		public float spatialBlend;
	}

	/// <summary>
	/// A music track, whose volume is an exposed parameter of its mixer.
	/// </summary>
	[Serializable]
	public class MusicAudioClipProperties : AudioClipProperties
	{
		public string exposedVolumeParameter;
		public float regularVolumeValue;

		/// <summary>
		/// The name of the mixer the track plays through, as the audio manager keys its mixers.
		/// </summary>
		public string AudioMixerKey
		{
			get { return audioMixer == null ? AudioManager.MasterMixerName : audioMixer.name; }
		}
	}
}
