/*
 * Central audio service that plays clips through handles routed to mixer groups, keeps pools of
 * pre-created sources, runs named music tracks with mixer-volume fades, and tracks mute state per
 * category. Mute state is static and keyed by category. It is built from PlayerPrefs on first
 * access, and a category stays muted while any reason string is held for it. Changes are pushed to
 * the master mixer's volume parameters once that mixer has loaded. OnInitialise sets the static
 * instance, the cache and per-frame updates. OnLoadSceneAssets then loads the mixers
 * asynchronously and, when the last one arrives, applies the current mute states. Mixer lookups
 * and default routing need that step done, and the music calls need InitialiseMusic first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lanvivia.AssetManagement;
using Lanvivia.Execution;
using Lanvivia.Hierarchy;
using Lanvivia.NotificationManagement;
using Lanvivia.Utilities;
using Lanvivia.Utilities.Collections;
using UnityEngine;
using UnityEngine.Audio;

namespace Lanvivia.AudioManagement
{
	/// <summary>
	/// Only one manager is reachable through the static instance at a time. The static mute API
	/// works before any instance exists, but it only writes to a mixer when one does.
	/// </summary>
	public class AudioManager : Manager
	{
		/// <summary>
		/// All is its own mute state with its own master volume parameter, not a combination of the
		/// other two. Muting All leaves the Sfx and Music reason sets untouched.
		/// </summary>
		public enum AudioCategory
		{
			Sfx = 0,
			Music = 1,
			All = 2
		}

		protected AssetManager assetManager;
		private static AudioManager instance;
		

		/// <summary>
		/// A category counts as muted while its set holds at least one reason, so independent
		/// callers can mute without undoing each other. Example: Sfx muted for "PlayerPreferences"
		/// and for "Pause" holds two reasons. Removing "Pause" leaves one, so Sfx stays muted until
		/// "PlayerPreferences" is removed too.
		/// </summary>
		private class MuteReasons
		{
			protected readonly Lanvivia.Collections.Generic.HashSet<string> reasons = new Lanvivia.Collections.Generic.HashSet<string>();
			
			
			public MuteReasons() { }
			
			
			public virtual bool AddReason(string reason)
			{
				return reasons.Add(reason);
			}
			
			
			public virtual bool RemoveReason(string reason)
			{
				return reasons.Remove(reason);
			}
			
			
			/// <summary>
			/// Routes to AddReason or RemoveReason, so overrides of those two also apply here.
			/// </summary>
			public bool SetReason(string reason, bool muted)
			{
				if (muted)
				{
					return AddReason(reason);
				}
				else
				{
					return RemoveReason(reason);
				}
			}
			
			
			public bool IsMutedForReason(string reason)
			{
				return reasons.Contains(reason);
			}
			

			public bool isMuted
			{
				get { return reasons.Count > 0; }
			}
		}
		
		
		/// <summary>
		/// Reason used for the player's own saved choices. AllMuted, SfxMuted and MusicMuted read
		/// and write only this reason.
		/// </summary>
		private const string muteReason = "PlayerPreferences";
		/// <summary>
		/// Static so mute state outlives any single manager and can be queried before one
		/// initialises. Always reach it through muteReasonsByCategory.
		/// </summary>
		private static Lanvivia.Collections.Generic.Dictionary<AudioCategory, MuteReasons> internalMuteReasonsByCategory = null;


		/// <summary>
		/// Builds all three entries on first access. The field is assigned before
		/// InitialiseCategory runs because that method adds straight into the field.
		/// </summary>
		private static Lanvivia.Collections.Generic.Dictionary<AudioCategory, MuteReasons> muteReasonsByCategory
		{
			get
			{
				if (internalMuteReasonsByCategory == null)
				{
					internalMuteReasonsByCategory = new Lanvivia.Collections.Generic.Dictionary<AudioCategory, MuteReasons>();
					
					InitialiseCategory(AudioCategory.All);
					InitialiseCategory(AudioCategory.Music);
					InitialiseCategory(AudioCategory.Sfx);
				}
				
				return internalMuteReasonsByCategory;
			}
		}


		/// <summary>
		/// PlayerPrefs keys holding 1 for muted and 0 for unmuted, as written by
		/// SetPlayerPrefsCategoryMuted.
		/// </summary>
		private static string GetKeyForCategory(AudioCategory category)
		{
			switch (category)
			{
				case AudioCategory.Sfx: return "muteSfxKey";
				case AudioCategory.Music: return "muteMusicKey";
				case AudioCategory.All: return "muteAllKey";
				
				default: throw new ArgumentException("Invalid category=" + category);
			}
		}


		private static void InitialiseCategory(AudioCategory category)
		{
			// Initialise category as muted based on player preferences.
			MuteReasons muteReasons = new MuteReasons();
			
			// Outside play mode PlayerPrefs are not read, so edit-time access starts every
			// category unmuted.
			if (Application.isPlaying)
			{
				string playerPrefKey = GetKeyForCategory(category);

				if (PlayerPrefs.HasKey(playerPrefKey))
				{
					int playerPrefValue = PlayerPrefs.GetInt(playerPrefKey);
					// Any non-zero stored value counts as muted. A stored 0 only removes from an
					// empty set, which leaves the category unmuted.
					bool value = (playerPrefValue == 0 ? false : true);

					muteReasons.SetReason(muteReason, value);
				}
			}
			
			internalMuteReasonsByCategory.Add(category, muteReasons);
		}
		
		
		public static bool SetCategoryMuted(AudioCategory category, string reason, bool muted)
		{
			MuteReasons muteReasons = muteReasonsByCategory[category];
			bool existingReason = muteReasons.IsMutedForReason(reason);
			
			// Returns early when the reason is already in the requested state, so a no-op writes
			// nothing to the mixer and raises no notification. Example: muting Music for "Pause"
			// twice changes state only on the first call.
			if (existingReason == muted)				
			{
				return false;
			}

			bool changed = muteReasons.SetReason(reason, muted);
			
			// Before the master mixer loads there is nothing to write to, and
			// LoadAndCacheAudioMixers applies the stored states later. The mixer gets the
			// category's overall state, so removing one reason while another is held writes the
			// muted value again.
			if (instance != null && instance.mixerParameterControls != null && instance.mixerParameterControls.ContainsKey(MasterMixerName))
			{
				instance.UpdateMasterMixerMute(category, muteReasons.isMuted);
			}
			
			return changed;
		}


		public static bool IsCategoryMuted(AudioCategory category)
		{
			MuteReasons muteReasons = muteReasonsByCategory[category];
			return muteReasons.isMuted;
		}
		
		
		public static bool IsCategoryMuted(AudioCategory category, string reason)
		{
			MuteReasons muteReasons = muteReasonsByCategory[category];
			return muteReasons.IsMutedForReason(reason);
		}
		
		
		/// <summary>
		/// Persists the choice first, then applies it under the player-preference reason. Returns
		/// false when that reason was already in the requested state.
		/// </summary>
		private static bool SetPlayerPrefsCategoryMuted(AudioCategory category, bool muted)
		{
			string playerPrefKey = GetKeyForCategory(category);
			int val = (muted ? 1 : 0);
			
			PlayerPrefs.SetInt(playerPrefKey, val);

			return SetCategoryMuted(category, muteReason, muted);
		}


		/// <summary>
		/// Writes the muted or regular value to the category's master volume parameter at once.
		/// Then it raises a notification with the category and its overall state.
		/// </summary>
		private void UpdateMasterMixerMute(AudioCategory category, bool muted)
		{
			float value = (muted ? MixerMutedVolume : MixerRegularVolume);
			string key = GetMasterMixerVolumeParameterKey(category);
			MixerParameterControl mixerParameterControl = mixerParameterControls[MasterMixerName];
			mixerParameterControl.SetParameterValue(key, value);

			Trigger(new NotificationUpdateAudioMuteStatus(category, muted));
		}
		
		
		/// <summary>
		/// Reflects only the player-preference reason, so it can read false while the category is
		/// muted for another reason. IsCategoryMuted without a reason gives the overall state.
		/// </summary>
		public bool AllMuted
		{
			get { return IsCategoryMuted(AudioCategory.All, muteReason); }
			set { SetPlayerPrefsCategoryMuted(AudioCategory.All, value); }
		}


		public bool SfxMuted
		{
			get { return IsCategoryMuted(AudioCategory.Sfx, muteReason); }
			set { SetPlayerPrefsCategoryMuted(AudioCategory.Sfx, value); }
		}


		public bool MusicMuted
		{
			get { return IsCategoryMuted(AudioCategory.Music, muteReason); }
			set { SetPlayerPrefsCategoryMuted(AudioCategory.Music, value); }
		}

		
		/// <summary>
		/// The static instance is set first so static mute changes can reach this manager. The
		/// assetManager acquired here is the one the PlayAudioClip overloads use when they get no
		/// cache argument.
		/// </summary>
		protected override void OnInitialise()
		{
			base.OnInitialise();
			
			instance = this;

			assetManager = Initialiser.AcquireManager<AssetManager>();

			InitialiseCache();

			Listen<NotificationPlayAudioClip>(this, OnNotificationPlayAudioClip);

			RegisterForUpdate(UpdateType.Update);
		}
		
		
		/// <summary>
		/// Always reports Updating so the manager stays registered, ticking the mixer controls once
		/// per frame.
		/// </summary>
		public override UpdateState OnUpdate()
		{
			UpdateMixerParameters();
			
			return UpdateState.Updating;
		}


		/// <summary>
		/// Mixers load here, with the scene's assets under parentHandle, not in OnInitialise.
		/// </summary>
		public override void OnLoadSceneAssets(AssetManager.IHandle parentHandle)
		{
			base.OnLoadSceneAssets(parentHandle);
			
			LoadAndCacheAudioMixers(parentHandle);
		}


		/// <summary>
		/// Clearing the static instance stops SetCategoryMuted from writing to this manager's
		/// mixers. The static mute state itself is kept.
		/// </summary>
		protected override void OnShutdown()
		{
			instance = null;
			
			base.OnShutdown();
		}


		/// <summary>
		/// Finished and cancelled handles leave the handles list through this method and
		/// OnHandleCancelled.
		/// </summary>
		protected void OnHandleCompleted(IAudioHandle handle)
		{
			handles.Remove(handle);
		}
		
		
		protected void OnHandleCancelled(IAudioHandle handle)
		{
			handles.Remove(handle);
		}


		protected virtual void OnNotificationPlayAudioClip(NotificationPlayAudioClip notification)
		{
			PlayAudioClip(notification.properties, notification.parent, notification.delay);
		}
		

		#region Cache
		/// <summary>
		/// Pools of pre-created sources per clip name. They are parented under cachedAudioParent so
		/// WipeCache can drop them all at once.
		/// </summary>
		private Dictionary<string, List<AudioSourceHandle>> cachedAudioHandles;
		private Transform cachedAudioParent;


		private void InitialiseCache()
		{
			WipeCache();
		}


		/// <summary>
		/// Replaces the pools and destroys the previous parent together with every cached source
		/// below it.
		/// </summary>
		public void WipeCache()
		{
			cachedAudioHandles = new Dictionary<string, List<AudioSourceHandle>>();
			
			if (cachedAudioParent != null)
			{
				Destroy(cachedAudioParent.gameObject);
			}
			
			cachedAudioParent = new GameObject("CachedAudio").transform;
			cachedAudioParent.parent = this.transform;
			cachedAudioParent.localPosition = Vector3.zero;
		}


		/// <summary>
		/// Adds numberOfInstances more sources to the clip's pool, so repeated calls accumulate.
		/// The index in each object name restarts at 0 on every call, so names can repeat. Sources
		/// are created through the scene initialiser's asset manager, not the assetManager field.
		/// </summary>
		public void CacheClip(AudioClipProperties properties, int numberOfInstances)
		{
			if (!cachedAudioHandles.ContainsKey(properties.clipName))
			{
				cachedAudioHandles.Add(properties.clipName, new List<AudioSourceHandle>());
			}
			
			for (int i = 0; i < numberOfInstances; i++)
			{
				GameObject go = new GameObject("CachedAudio_" + properties.clipName + "_" + i);
				go.transform.parent = cachedAudioParent;
				
				AudioSourceHandle newAudioSourceHandle = AudioSourceHandle.Create(AssetManager, properties, go, 0f, false);
				cachedAudioHandles[properties.clipName].Add(newAudioSourceHandle);
			}
		}


		/// <summary>
		/// Starts and returns the first pooled source that is not playing, or returns null when all
		/// are busy. The clip must have been cached first, since the dictionary indexer throws
		/// KeyNotFoundException for an unknown name.
		/// </summary>
		public AudioSourceHandle PlayCachedClip(string clipName, float delay = 0f)
		{
			// Find an unused instance of the specified clip..
			List<AudioSourceHandle> cachedInstances = cachedAudioHandles[clipName];
				
			for (int i = 0; i < cachedInstances.Count; i++)
			{
				if (!cachedInstances[i].IsPlaying)
				{
					cachedInstances[i].Play(delay);
					
					return cachedInstances[i];
				}
			}
			
			return null;
		}
		#endregion


		#region AudioMixers
		/// <summary>
		/// Keyed by mixer asset name. It stays null until scene assets load, so lookups through it
		/// need that step done.
		/// </summary>
		private Lanvivia.Collections.Generic.Dictionary<string, MixerParameterControl> mixerParameterControls;


		/// <summary>
		/// Raised once per mixer as it finishes loading. For the last mixer, this comes after the
		/// mute states have been applied.
		/// </summary>
		public event Action<AudioMixer> OnMixerLoaded;
		
		
		// If your audio mixer asset names are different to "MasterMixer" then use this to override it.
		protected virtual string[] AudioMixerAssetNames
		{
			get { return new string[] { MasterMixerName }; }
		}
		
		
		/// <summary>
		/// Explicit cast that throws InvalidCastException when the initialiser is not a
		/// SceneInitialiser.
		/// </summary>
		protected SceneInitialiser SceneInitialiser
		{
			get { return (SceneInitialiser)Initialiser; }
		}


		private AssetManager AssetManager
		{
			get { return SceneInitialiser.AssetManager; }
		}


		/// <summary>
		/// Runs once per manager, because the field is never reset to null. Loads complete
		/// asynchronously, and the shared counter detects the last arrival, so mute states are
		/// applied only after the master mixer is surely present. Only muted categories are
		/// written, and unmuted ones keep the asset's own value. Example: with two asset names, the
		/// states are applied on the second completion.
		/// </summary>
		private void LoadAndCacheAudioMixers(AssetManager.IHandle parentHandle)
		{
			if (mixerParameterControls == null)
			{
				mixerParameterControls = new Lanvivia.Collections.Generic.Dictionary<string, MixerParameterControl>();

				int totalMixerControlsCreated = 0;
				
				foreach (string assetName in AudioMixerAssetNames)
				{
					DefaultAsynchronousOperation<AudioMixer> op = new DefaultAsynchronousOperation<AudioMixer>();
					
					op.completionAction += (AudioMixer loadedAudioMixer) =>
					{
						mixerParameterControls.Add(assetName, new MixerParameterControl(loadedAudioMixer));

						totalMixerControlsCreated++;
						
						if (totalMixerControlsCreated == AudioMixerAssetNames.Length)
						{
							// Initialise mixer values to current states.
							Array values = Enum.GetValues(typeof(AudioCategory));

							foreach (AudioCategory category in values)
							{
								bool isMuted = IsCategoryMuted(category);
								
								if (isMuted)
								{
									string parameterKey = GetMasterMixerVolumeParameterKey(category);
									SetMixerParameterFloat(MasterMixerName, parameterKey, MixerMutedVolume);
								}
							}
						}
						
						if (OnMixerLoaded != null)
						{
							OnMixerLoaded(loadedAudioMixer);
						}
					};
					
					AssetManager.LoadAsset(assetName, op, parentHandle);	
				}
			}
		}
		#endregion


		#region AudioMixer Utility
		/// <summary>
		/// Sets the value at once. A mixer must be loaded under mixerKey.
		/// </summary>
		public void SetMixerParameterFloat(string mixerKey, string parameter, float floatValue)
		{
			MixerParameterControl mixerParameterControl = mixerParameterControls[mixerKey];
			mixerParameterControl.SetParameterValue(parameter, floatValue);
		}


		/// <summary>
		/// Negative rates are rejected up front. The transition and onComplete are handed to the
		/// control, which UpdateMixerParameters ticks every frame.
		/// </summary>
		public void SetMixerParameterFloat(string mixerKey, string parameter, float floatValue, float transitionDeltaPerSecond, Action onComplete = null)
		{
			if (transitionDeltaPerSecond < 0f)
			{
				throw new InvalidOperationException("Cannot transition audio mixer parameter with a delta speed of less than '0'. " +
				                                    "The value will not change. " +
				                                    "Mixer: " + mixerKey + ". " +
				                                    "Parameter: " + parameter);
			}
			
			MixerParameterControl mixerParameterControl = mixerParameterControls[mixerKey];
			mixerParameterControl.TransitionParameterFloat(parameter, floatValue, transitionDeltaPerSecond, onComplete);
		}


		/// <summary>
		/// The same onComplete is handed to every loaded mixer, once per mixer.
		/// </summary>
		public void SetAllMixersParameterFloat(string parameter, float floatValue, float transitionDeltaPerSecond, Action onComplete = null)
		{
			foreach (string mixerKey in mixerParameterControls.Keys)
			{
				SetMixerParameterFloat(mixerKey, parameter, floatValue, transitionDeltaPerSecond, onComplete);
			}
		}


		/// <summary>
		/// The null check covers frames before mixers load, since updates are registered in
		/// OnInitialise.
		/// </summary>
		private void UpdateMixerParameters()
		{
			if (mixerParameterControls == null)
			{
				return;
			}

			foreach (string mixerKey in mixerParameterControls.Keys)
			{
				MixerParameterControl mixerParameterControl = mixerParameterControls[mixerKey];
				mixerParameterControl.Update();
			}
		}


		public AudioMixer GetMixer(string mixerName)
		{
			MixerParameterControl mixerParameterControl = mixerParameterControls[mixerName];
			return mixerParameterControl.AudioMixer;
		}
		
		
		/// <summary>
		/// FindMatchingGroups can return several groups for one query, so only a group whose name
		/// equals mixerGroupName exactly is returned. With no exact match it throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public AudioMixerGroup GetMixerGroup(AudioMixer mixer, string mixerGroupName)
		{
			AudioMixerGroup[] matchingMixerGroups = mixer.FindMatchingGroups(mixerGroupName);
				
			foreach (AudioMixerGroup eachMixerGroup in matchingMixerGroups)
			{
				if (eachMixerGroup.name == mixerGroupName)
				{
					return eachMixerGroup;
				}
			}
			
			throw new ArgumentOutOfRangeException("mixerGroupName", "Cannot find mixer-group " + mixerGroupName);
		}
		
		
		public AudioMixerGroup GetMixerGroup(string mixerName, string mixerGroupName)
		{
			AudioMixer mixer = GetMixer(mixerName);

			return GetMixerGroup(mixer, mixerGroupName);
		}


		private static string GetMasterMixerGroupName(AudioCategory category)
		{
			switch (category)
			{
				case AudioCategory.Sfx: return MasterSfxMixerGroupName;
				case AudioCategory.Music: return MasterMusicMixerGroupName;
				case AudioCategory.All: return MasterMixerGroupName;
				
				default: throw new ArgumentException("Invalid category=" + category);
			}
		}


		private AudioMixerGroup GetMasterMixerGroup(AudioCategory category)
		{
			string masterMixerGroupName = GetMasterMixerGroupName(category);
			return GetMixerGroup(MasterMixerName, masterMixerGroupName);
		}


		/// <summary>
		/// Names of the exposed master volume parameters that the mute code writes to.
		/// </summary>
		private static string GetMasterMixerVolumeParameterKey(AudioCategory category)
		{
			switch (category)
			{
				case AudioCategory.Sfx: return MasterSfxVolumeParameterKey;
				case AudioCategory.Music: return MasterMusicVolumeParameterKey;
				case AudioCategory.All: return MasterVolumeParameterKey;
			
				default: throw new ArgumentException("Invalid category=" + category);
			}
		}
		
		
		/// <summary>
		/// Clip properties without a mixer fall back to the master mixer.
		/// </summary>
		private AudioMixer GetSfxMixer(AudioClipProperties properties)
		{
			AudioMixer mixer = properties.audioMixer;

			if (mixer == null)
			{
				mixer = GetMixer(MasterMixerName);
			}

			return mixer;
		}


		/// <summary>
		/// GetSfxMixer runs even when a group is given, so properties without a mixer need the
		/// master mixer loaded. Without an explicit group, the chosen mixer must contain a group
		/// named MasterSfx.
		/// </summary>
		private AudioMixerGroup GetSfxMixerGroup(AudioClipProperties properties)
		{
			AudioMixer mixer = GetSfxMixer(properties);
			AudioMixerGroup mixerGroup = properties.audioMixerGroup;

			if (mixerGroup == null)
			{
				mixerGroup = GetMixerGroup(mixer, MasterSfxMixerGroupName);
			}

			return mixerGroup;
		}


		/// <summary>
		/// Every PlayAudioClip overload comes through here. The group is resolved into the
		/// properties before the factory runs. The handle is then subscribed for removal on cancel
		/// or completion and added to handles.
		/// </summary>
		private IAudioHandle CreateAudioHandle(AudioClipProperties properties, Func<IAudioHandle> createAudioHandle)
		{
			properties.audioMixerGroup = GetSfxMixerGroup(properties);

			IAudioHandle handle = createAudioHandle();

			handle.onCancel += OnHandleCancelled;
			handle.onComplete += OnHandleCompleted;

			handles.Add(handle);

			return handle;
		}


		/// <summary>
		/// This overload and the properties-only one create a fresh GameObject named after the clip
		/// as the parent. The GameObject and IComponentLocator overloads reuse the caller's parent.
		/// </summary>
		public IAudioHandle PlayAudioClip(IAssetCacheQuerying assetCacheQuerying, AudioClipProperties properties, float delay = 0f)
		{
			GameObject parent = HierarchyHelper.CreateGameObject(properties.clipName);

			Func<IAudioHandle> createHandle = () =>
			{
				return AudioSourceHandle.Create(assetCacheQuerying, properties, parent, delay);
			};

			return CreateAudioHandle(properties, createHandle);
		}


		public IAudioHandle PlayAudioClip(IAssetCacheQuerying assetCacheQuerying, AudioClipProperties properties, GameObject parent, float delay = 0f)
		{
			Func<IAudioHandle> createHandle = () =>
			{
				return AudioSourceHandle.Create(assetCacheQuerying, properties, parent, delay);
			};

			return CreateAudioHandle(properties, createHandle);
		}


		public IAudioHandle PlayAudioClip(IAssetCacheQuerying assetCacheQuerying, AudioClipProperties properties, IComponentLocator parent, float delay = 0f)
		{
			Func<IAudioHandle> createHandle = () =>
			{
				return AudioSourceHandle.Create(assetCacheQuerying, properties, parent, delay);
			};

			return CreateAudioHandle(properties, createHandle);
		}


		/// <summary>
		/// Overloads without an IAssetCacheQuerying load through the assetManager field acquired in
		/// OnInitialise.
		/// </summary>
		public IAudioHandle PlayAudioClip(AudioClipProperties properties, float delay = 0f)
		{
			GameObject parent = HierarchyHelper.CreateGameObject(properties.clipName);

			Func<IAudioHandle> createHandle = () =>
			{
				return AudioSourceHandle.Create(assetManager, properties, parent, delay);
			};

			return CreateAudioHandle(properties, createHandle);
		}


		public IAudioHandle PlayAudioClip(AudioClipProperties properties, GameObject parent, float delay = 0f)
		{
			Func<IAudioHandle> createHandle = () =>
			{
				return AudioSourceHandle.Create(assetManager, properties, parent, delay);
			};

			return CreateAudioHandle(properties, createHandle);
		}


		public IAudioHandle PlayAudioClip(AudioClipProperties properties, IComponentLocator parent, float delay = 0f)
		{
			Func<IAudioHandle> createHandle = () =>
			{
				return AudioSourceHandle.Create(assetManager, properties, parent, delay);
			};

			return CreateAudioHandle(properties, createHandle);
		}
		#endregion


		#region Music
		public static readonly string logCategory = "AudioManager";
		
		
		/// <summary>
		/// A struct, so each dictionary read gives a copy. Changes to the copy must be stored back,
		/// as PlayMusic does.
		/// </summary>
		private struct MusicSourceInfo
		{
			public GameObject sourceGameObject;
			public MusicAudioClipProperties clipProperties;
			public IAudioHandle audioHandle;
		}
		
		protected GameObject MusicParentObject { get; set; }

		/// <summary>
		/// Null until InitialiseMusic runs. The stop methods check for that and throw
		/// UnassignedReferenceException.
		/// </summary>
		private Dictionary<string, MusicSourceInfo> musicSourceInfos;


		/// <summary>
		/// Creates a holder GameObject per track under a new Music object, and handles only come
		/// later from PlayMusic. Clip names must be unique, since Dictionary.Add throws on a
		/// duplicate.
		/// </summary>
		public void InitialiseMusic(IEnumerable<MusicAudioClipProperties> allMusicAudioClipProperties)
		{
			MusicParentObject = HierarchyHelper.CreateGameObject("Music");
			MusicParentObject.transform.parent = this.transform;
			
			musicSourceInfos = new Dictionary<string, MusicSourceInfo>();
			
			foreach (MusicAudioClipProperties eachMusicProperty in allMusicAudioClipProperties)
			{
				GameObject gameObject = HierarchyHelper.CreateGameObject(eachMusicProperty.clipName);
				gameObject.transform.parent = MusicParentObject.transform;
				
				MusicSourceInfo musicSourceInfo = new MusicSourceInfo();
				
				musicSourceInfo.sourceGameObject = gameObject;
				
				musicSourceInfo.clipProperties = eachMusicProperty;
				
				musicSourceInfos.Add(eachMusicProperty.clipName, musicSourceInfo);
			}
		}


		/// <summary>
		/// audioHandle stays null until the track has been played, so this expects an earlier
		/// PlayMusic.
		/// </summary>
		public bool IsMusicPlaying(string musicName)
		{
			return musicSourceInfos[musicName].audioHandle.IsPlaying;
		}


		/// <summary>
		/// Sets the loop flag on the track's clip properties and returns the copied entry.
		/// </summary>
		private MusicSourceInfo UpdateAndGetMusicSourceInfo(string musicName, bool loop)
		{
			MusicSourceInfo musicSourceInfo = musicSourceInfos[musicName];
			
			musicSourceInfo.clipProperties.looped = loop;

			return musicSourceInfo;
		}


		/// <summary>
		/// Stores the new handle and writes the struct back, since the assignment only reaches the
		/// local copy.
		/// </summary>
		private void PlayMusic(MusicSourceInfo musicSourceInfo)
		{
			musicSourceInfo.audioHandle = PlayAudioClip(musicSourceInfo.clipProperties, musicSourceInfo.sourceGameObject);

			musicSourceInfos[musicSourceInfo.clipProperties.clipName] = musicSourceInfo;
		}


		public void PlayMusic(string musicName, bool loop = true)
		{
			MusicSourceInfo musicSourceInfo = UpdateAndGetMusicSourceInfo(musicName, loop);

			PlayMusic(musicSourceInfo);
		}


		/// <summary>
		/// Starts a transition of the track's exposed volume toward its regular value, then plays.
		/// The ramp begins from whatever value the parameter already holds.
		/// </summary>
		public void PlayMusic(string musicName, float fadeDeltaPerSecond, bool loop = true)
		{
			MusicSourceInfo musicSourceInfo = UpdateAndGetMusicSourceInfo(musicName, loop);
			
			SetMixerParameterFloat(musicSourceInfo.clipProperties.AudioMixerKey, 
			                       musicSourceInfo.clipProperties.exposedVolumeParameter, 
			                       musicSourceInfo.clipProperties.regularVolumeValue,
			                       fadeDeltaPerSecond);

			PlayMusic(musicSourceInfo);
		}
		
		
		/// <summary>
		/// Sets the volume to fromVolume at once so the fade started by the other overload begins
		/// there.
		/// </summary>
		public void PlayMusic(string musicName, float fromVolume, float fadeDeltaPerSecond, bool loop = true)
		{
			MusicSourceInfo musicSourceInfo = UpdateAndGetMusicSourceInfo(musicName, loop);
			
			SetMixerParameterFloat(musicSourceInfo.clipProperties.AudioMixerKey, 
			                       musicSourceInfo.clipProperties.exposedVolumeParameter, 
			                       fromVolume);

			PlayMusic(musicName, fadeDeltaPerSecond, loop);	
		}


		/// <summary>
		/// Cancels the handle if the track has ever played. The entry keeps that handle afterwards.
		/// </summary>
		public void StopMusic(string musicName)
		{
			if (musicSourceInfos == null)
			{
				throw new UnassignedReferenceException("Trying to stop music: " + musicName + 
				                                       " but AudioManager.InitialiseMusic() has not been called yet");
			}
			
			MusicSourceInfo musicSourceInfo = musicSourceInfos[musicName];

			if (musicSourceInfo.audioHandle != null)
			{
				musicSourceInfo.audioHandle.Cancel();
			}
		}


		/// <summary>
		/// Cancels only handles that are playing and not named in excludeList. It does no fading
		/// and no mixer change.
		/// </summary>
		public virtual void StopAllMusic(List<string> excludeList = null)
		{
			// Inheriting classes should override this if they have no dictionary of music!!?
			
			if (musicSourceInfos == null)
			{
				throw new UnassignedReferenceException("Trying to stop all music but AudioManager.InitialiseMusic() " +
					"has not been called yet");
			}
			
			foreach (MusicSourceInfo i in musicSourceInfos.Values)
			{
				if (i.audioHandle != null)
				{
					bool handleIsPlaying = i.audioHandle.IsPlaying;
					bool hasRestrictions = excludeList != null;
					bool shouldStop = (!hasRestrictions) || (!excludeList.Contains(i.clipProperties.clipName));
					
					if (handleIsPlaying && shouldStop)
					{
						i.audioHandle.Cancel();
					}
				}
			}
		}


		/// <summary>
		/// Fades every non-excluded track's volume to MixerMutedVolume, playing or not, and stops
		/// it when its transition completes. A rate of 0 passes the negative-rate check. The
		/// parameter is left at the muted value, and only the fading PlayMusic overloads raise it
		/// again.
		/// </summary>
		public void StopAllMusic(float fadeDeltaPerSecond = 0f, List<string> excludeList = null)
		{
			if (musicSourceInfos == null)
			{
				throw new UnassignedReferenceException("Trying to fade and stop all music but AudioManager.InitialiseMusic() " +
				                                       "has not been called yet");
			}
			
			foreach (string i in musicSourceInfos.Keys)
			{
				bool hasRestrictions = excludeList != null;
				bool shouldFade = (!hasRestrictions) || (!excludeList.Contains(i));

				if (shouldFade)
				{
					string musicKey = i;		// Prevent iterator being captured in closure
					
					Action onComplete = () =>
					{
						StopMusic(musicKey);
					};

					MusicAudioClipProperties properties = musicSourceInfos[i].clipProperties;
					
					SetMixerParameterFloat(properties.AudioMixerKey, 
					                       properties.exposedVolumeParameter, 
					                       MixerMutedVolume, 
					                       fadeDeltaPerSecond, 
					                       onComplete);
				}
			}
		}
		#endregion
		
		
		#region AudioMixer Fields
		/// <summary>
		/// Default mixer asset name, and the key the mute code looks up in mixerParameterControls.
		/// </summary>
		public const string MasterMixerName = "MasterMixer";
		
		public const string MasterMixerGroupName = "Master";
		public const string MasterSfxMixerGroupName = "MasterSfx";
		public const string MasterMusicMixerGroupName = "MasterMusic";
		
		public const string MasterVolumeParameterKey = "MasterVolume";
		public const string MasterMusicVolumeParameterKey = "MasterMusicVolume";
		public const string MasterSfxVolumeParameterKey = "MasterSfxVolume";
		
		/// <summary>
		/// Values written to the master volume parameters for muted and unmuted categories.
		/// </summary>
		public const float MixerMutedVolume = -80f;
		public const float MixerRegularVolume = 0f;
		#endregion


		/// <summary>
		/// Every handle created through CreateAudioHandle, held until its complete or cancel event
		/// removes it.
		/// </summary>
		private readonly Lanvivia.Collections.Generic.List<IAudioHandle> handles = new Lanvivia.Collections.Generic.List<IAudioHandle>();
	}
}
