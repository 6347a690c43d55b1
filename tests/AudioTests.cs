/*
 * Tests of the game's audio manager, run on a scene that GameInitialiser starts under the test
 * host. They cover clips played on a parent or on a mixer group, a pool of cached sources, mute
 * reasons per category and music fades. Host.Step moves the host clock, and each test then reads
 * the master mixer's parameters or the state of the returned handles. Most tests first step twice
 * so that the master mixer has loaded. The mute reasons are static on AudioManager, so the
 * constructor and Dispose both clear them, and each test starts unmuted.
 */
using System.Collections.Generic;
using Game;
using Lanvivia.AudioManagement;
using Lanvivia.NotificationManagement;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace Tests
{
    public class AudioTests : HostTest
    {
        /// <summary>
        /// One frame is a quarter second, so Host.Step(5, Frame) moves the clock 1.25 seconds.
        /// </summary>
        private const float Frame = 0.25f;
        private GameInitialiser initialiser;
        private AudioManager audio;

        public AudioTests()
        {
            // The reasons are cleared before the scene starts, so a reason left by another test
            // cannot mute this one.
            ForgetMuteReasons();
            Start();
        }

        /// <summary>
        /// The mute reasons are the audio manager's static state: every reason the tests set is
        /// cleared through the manager's own calls.
        /// </summary>
        private static void ForgetMuteReasons()
        {
            // Every category that the tests touch is cleared under both reason names that they
            // use.
            foreach (AudioManager.AudioCategory category in new[] { AudioManager.AudioCategory.All, AudioManager.AudioCategory.Music, AudioManager.AudioCategory.Sfx })
            {
                AudioManager.SetCategoryMuted(category, "PlayerPreferences", false);
                AudioManager.SetCategoryMuted(category, "Cutscene", false);
            }
        }

        private void Start()
        {
            // Start is called again after Host.Reset in the restart test, so both fields then
            // point at the new scene's objects.
            initialiser = StartScene<GameInitialiser>();
            audio = initialiser.AudioManager;
        }

        public override void Dispose()
        {
            ForgetMuteReasons();
            base.Dispose();
        }

        /// <summary>
        /// The assertion fails the test when the master mixer has no exposed parameter of that
        /// name.
        /// </summary>
        private float MasterParameter(string parameter)
        {
            float value;
            Assert.True(audio.GetMixer(AudioManager.MasterMixerName).GetFloat(parameter, out value));
            return value;
        }

        [Fact]
        public void SoundEffectsPlayOnTheirGroupAfterTheDelayUntilTheClipEnds()
        {
            // The master mixer loads within these two steps, so the source below can be routed to
            // its group.
            Host.Step(2);
            var parent = new GameObject("Speaker");
            var events = new List<string>();

            // The third argument delays the start by half a second. After five quarter frames
            // (1.25 s) the source has played only 0.75 s, which the assertion on source.time
            // checks.
            IAudioHandle handle = audio.PlayAudioClip(new AudioClipProperties { clipName = "click" }, parent, 0.5f);
            handle.onComplete += done => events.Add("complete");
            AudioSource source = parent.GetComponent<AudioSource>();
            Assert.Equal("click", source.clip.name);
            Assert.Same(audio.GetMixerGroup(AudioManager.MasterMixerName, AudioManager.MasterSfxMixerGroupName), source.outputAudioMixerGroup);
            Host.Step(5, Frame);
            Assert.True(handle.IsPlaying);
            Assert.Equal(0.75f, source.time);
            // Two more frames take the clip to its end: the handle stops playing and onComplete
            // has run exactly once.
            Host.Step(2, Frame);

            Assert.False(handle.IsPlaying);
            Assert.Equal(new[] { "complete" }, events);

            // Cancel returns true on a handle that is still playing; it stops the handle and
            // raises onCancel before returning.
            var cancelled = audio.PlayAudioClip(new AudioClipProperties { clipName = "click" });
            cancelled.onCancel += stopped => events.Add("cancel");
            Assert.True(cancelled.Cancel());
            Assert.False(cancelled.IsPlaying);
            Assert.Equal(new[] { "complete", "cancel" }, events);
        }

        [Fact]
        public void PlayNotificationPlaysTheClipOnTheGivenParent()
        {
            Host.Step(2);
            var parent = new GameObject("Speaker");

            // The clip is played through a notification instead of a call on the manager, and it
            // is already playing when Trigger returns.
            initialiser.NotificationManager.Trigger(new Lanvivia.NotificationPlayAudioClip(new AudioClipProperties { clipName = "hit" }, parent));

            AudioSource source = parent.GetComponent<AudioSource>();
            Assert.True(source.isPlaying);
            Assert.Equal("hit", source.clip.name);
        }

        [Fact]
        public void CachedClipsPlayFromThePoolUntilItIsFull()
        {
            Host.Step(2);
            // The pool for "coin" holds two sources.
            audio.CacheClip(new AudioClipProperties { clipName = "coin" }, 2);

            AudioSourceHandle first = audio.PlayCachedClip("coin");
            AudioSourceHandle second = audio.PlayCachedClip("coin");
            // A third request made while both sources are busy gets null, not a new source.
            AudioSourceHandle third = audio.PlayCachedClip("coin");
            Host.Step(5, Frame);

            Assert.NotSame(first, second);
            Assert.Null(third);
            // After 1.25 s the first source has finished, so the pool hands the same handle out
            // again. A name that was never cached throws.
            Assert.Same(first, audio.PlayCachedClip("coin"));
            Assert.Throws<KeyNotFoundException>(() => audio.PlayCachedClip("unknown"));
        }

        [Fact]
        public void MutingFollowsEveryReasonAndIsAnnounced()
        {
            Host.Step(2);
            var statuses = new List<string>();
            initialiser.NotificationManager.Listen<NotificationUpdateAudioMuteStatus>(new Listener(), status => statuses.Add(status.category + " " + status.muted));

            // Traced: each of the next three calls is announced as "Music True", because music
            // stays muted while any reason holds. The repeated Cutscene call returns false and is
            // not announced. Clearing Cutscene gives "Music False", and AllMuted gives "All True".
            audio.MusicMuted = true;
            AudioManager.SetCategoryMuted(AudioManager.AudioCategory.Music, "Cutscene", true);
            audio.MusicMuted = false;
            Assert.Equal(AudioManager.MixerMutedVolume, MasterParameter(AudioManager.MasterMusicVolumeParameterKey));
            Assert.True(AudioManager.IsCategoryMuted(AudioManager.AudioCategory.Music));
            Assert.False(AudioManager.SetCategoryMuted(AudioManager.AudioCategory.Music, "Cutscene", true));
            AudioManager.SetCategoryMuted(AudioManager.AudioCategory.Music, "Cutscene", false);
            audio.AllMuted = true;

            // All has its own parameter: muting it leaves the music and sfx volumes at the regular
            // value.
            Assert.Equal(AudioManager.MixerRegularVolume, MasterParameter(AudioManager.MasterMusicVolumeParameterKey));
            Assert.Equal(AudioManager.MixerMutedVolume, MasterParameter(AudioManager.MasterVolumeParameterKey));
            Assert.Equal(AudioManager.MixerRegularVolume, MasterParameter(AudioManager.MasterSfxVolumeParameterKey));
            Assert.Equal(new[] { "Music True", "Music True", "Music True", "Music False", "All True" }, statuses);
        }

        [Fact]
        public void MuteBeforeTheMixersLoadIsAppliedOnceTheyLoadAndSurvivesARestart()
        {
            // The mute is set before any step, while the mixers are still loading, and it is
            // applied once they load.
            audio.SfxMuted = true;
            Host.Step(2);
            Assert.Equal(AudioManager.MixerMutedVolume, MasterParameter(AudioManager.MasterSfxVolumeParameterKey));

            // The mute survives Quit and Reset and reaches the new scene's mixer.
            Host.Quit();
            Host.Reset();
            Start();
            Host.Step(2);

            Assert.True(audio.SfxMuted);
            Assert.Equal(AudioManager.MixerMutedVolume, MasterParameter(AudioManager.MasterSfxVolumeParameterKey));
        }

        [Fact]
        public void MusicFadesInAndOut()
        {
            var loaded = new List<AudioMixer>();
            audio.OnMixerLoaded += loaded.Add;
            Host.Step(2);
            Assert.Equal(AudioManager.MasterMixerName, Assert.Single(loaded).name);
            // The fade runs toward regularVolumeValue, here 0.
            audio.InitialiseMusic(new[] { new MusicAudioClipProperties { clipName = "theme", exposedVolumeParameter = "MusicVolume", regularVolumeValue = 0f } });

            // Traced from the asserts below: the fade starts at -80 and moves 40 per second. After
            // one second the volume is -40, and after three seconds it is held at 0 rather than
            // going past it.
            audio.PlayMusic("theme", -80f, 40f);
            Assert.True(audio.IsMusicPlaying("theme"));
            Host.Step(4, Frame);
            Assert.Equal(-40f, MasterParameter("MusicVolume"));
            Host.Step(8, Frame);
            Assert.Equal(0f, MasterParameter("MusicVolume"));
            Assert.True(audio.IsMusicPlaying("theme"));

            // At 80 per second, the fade from 0 down to -80 takes a second. Music still plays at
            // 0.5 s and has stopped by 1.25 s.
            audio.StopAllMusic(80f);
            Host.Step(2, Frame);
            Assert.True(audio.IsMusicPlaying("theme"));
            Host.Step(3, Frame);
            Assert.False(audio.IsMusicPlaying("theme"));

            audio.PlayMusic("theme");
            // Without a fade, StopMusic stops the music at once.
            audio.StopMusic("theme");
            Assert.False(audio.IsMusicPlaying("theme"));
        }
    }
}
