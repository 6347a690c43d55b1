using System;
using Lanvivia.AssetManagement;
using Lanvivia.Execution;
using Lanvivia.Hierarchy;
using UnityEngine;

namespace Lanvivia.AudioManagement
{
	/// <summary>
	/// Plays a clip through an audio source added to the parent. The clip comes from the asset
	/// cache and the sound goes to the properties' mixer group. Once played, it reports complete
	/// on the first update after the clip ends, or cancel when cancelled; it can be played again.
	/// </summary>
	public class AudioSourceHandle : UnityBehaviour, IAudioHandle
	{
		private AudioSource source;
		private bool completionPending;

		public event Action<IAudioHandle> onComplete;
		public event Action<IAudioHandle> onCancel;

		public bool IsPlaying
		{
			get { return source.isPlaying; }
		}

		/// <summary>
		/// Without a parent the source goes on a new object named after the clip.
		/// </summary>
		public static AudioSourceHandle Create(IAssetCacheQuerying assetCacheQuerying, AudioClipProperties properties, GameObject parent, float delay, bool play = true)
		{
			if (parent == null)
			{
				parent = HierarchyHelper.CreateGameObject(properties.clipName);
			}

			var handle = parent.AddComponent<AudioSourceHandle>();
			handle.source = parent.AddComponent<AudioSource>();
			handle.source.clip = assetCacheQuerying.GetAsset<AudioClip>(properties.clipName);
			handle.source.outputAudioMixerGroup = properties.audioMixerGroup;
			handle.source.loop = properties.looped;

			if (play)
			{
				handle.Play(delay);
			}

			return handle;
		}

		public static AudioSourceHandle Create(IAssetCacheQuerying assetCacheQuerying, AudioClipProperties properties, IComponentLocator parent, float delay)
		{
			return Create(assetCacheQuerying, properties, parent.AcquireComponent<Transform>().gameObject, delay);
		}

		public void Play(float delay)
		{
			source.PlayDelayed(delay);
			completionPending = true;

			if (!IsRegisteredForUpdate(UpdateType.Update))
			{
				RegisterForUpdate(UpdateType.Update);
			}
		}

		public override UpdateState OnUpdate()
		{
			if (source.isPlaying)
			{
				return UpdateState.Updating;
			}

			if (completionPending)
			{
				completionPending = false;
				if (onComplete != null)
					onComplete(this);
			}

			return UpdateState.Finished;
		}

		/// <summary>
		/// Stops the sound; false when it is not playing.
		/// </summary>
		public bool Cancel()
		{
			if (!source.isPlaying)
			{
				return false;
			}

			source.Stop();
			completionPending = false;
			if (onCancel != null)
				onCancel(this);
			return true;
		}
	}
}
