/*
 * Drives cutscene clips through a PlayableDirector and checks what each kind of clip does to the
 * scene objects bound to it. Each test builds its director, scene objects and clips inside the
 * asset scene through StartWithDirector, and binds objects by exposed name with SetReferenceValue.
 * It then plays the director and advances the host by a fixed number of quarter-second frames
 * before reading positions, colours, text or notifications. The StartWith helpers fix each clip's
 * start, length and parameters, so every expected value can be traced from elapsed time alone.
 */
using System;
using System.Collections.Generic;
using Game;
using Lanvivia.Timeline;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class TimelineTests : HostTest
    {
        /// <summary>
        /// Frame length in seconds for Host.Step; a step count times this gives the director time,
        /// so 5 steps reach 1.25 s.
        /// </summary>
        private const float Quarter = 0.25f;
        /// <summary>
        /// Set by StartWithDirector once the scene has started; the notification test uses its
        /// NotificationManager and binds it to the clips.
        /// </summary>
        private GameInitialiser initialiser;

        /// <summary>
        /// Starts the program as the example does, with a director named Cutscene in the asset scene;
        /// the builder adds the clips and the scene objects they refer to.
        /// </summary>
        private PlayableDirector StartWithDirector(Action<PlayableDirector> build)
        {
            // Assigned only when the builder runs during the asset scene's load, so the StepUntil
            // below waits for it to become non-null.
            PlayableDirector director = null;
            Host.AddScene(GameInitialiser.AssetSceneName, () =>
            {
                director = new GameObject("Cutscene").AddComponent<PlayableDirector>();
                build(director);
            });
            initialiser = StartScene<GameInitialiser>();
            // Because it steps until the builder has run, callers can use the director, and
            // everything their builder captured, as soon as this returns.
            StepUntil(() => director != null);
            return director;
        }

        /// <summary>
        /// Creates a named object with the given components under parent and returns one of them; a
        /// null parent leaves it at the scene root, as the subtitle uses.
        /// </summary>
        private static T Under<T>(string name, Transform parent, params Type[] components) where T : Component
        {
            var gameObject = new GameObject(name, components);
            gameObject.transform.SetParent(parent);
            return gameObject.GetComponent<T>();
        }

        private static RectTransform Bar(string name, Transform parent, float height)
        {
            RectTransform bar = Under<RectTransform>(name, parent, typeof(RectTransform));
            // Only the height is set; the expected bar positions in the tests are fractions of it.
            bar.sizeDelta = new Vector2(0f, height);
            return bar;
        }

        /// <summary>
        /// Bars 100 high on top and 50 below, with a clip from 1 s for 4 s that eases over 1 s.
        /// </summary>
        private PlayableDirector StartWithBars(CutsceneBarsPlayable.EaseType easing, out RectTransform root)
        {
            RectTransform bars = null;
            PlayableDirector director = StartWithDirector(built =>
            {
                bars = new GameObject("Bars", typeof(RectTransform)).GetComponent<RectTransform>();
                Bar("Top", bars, 100f);
                Bar("Bottom", bars, 50f);
                // The root starts inactive; the first test expects it active only while the clip
                // runs, from 1 s to 5 s.
                bars.gameObject.SetActive(false);
                var clip = ScriptableObject.CreateInstance<CutsceneBarsPlayableAsset>();
                // The exposed name ties the clip's reference to the object bound under the same
                // name on the director just below.
                clip.barsRoot.exposedName = "bars";
                clip.easingType = easing;
                built.SetReferenceValue("bars", bars);
                Host.AddTimelineClip(built, clip, 1, 4);
            });
            root = bars;
            return director;
        }

        private static float[] BarHeights(RectTransform root)
        {
            // Children are read by index, so 0 is Top and 1 is Bottom, in the order Bar created
            // them; the bottom value is negative because that bar is offset downward.
            return new[] { ((RectTransform)root.GetChild(0)).anchoredPosition.y, ((RectTransform)root.GetChild(1)).anchoredPosition.y };
        }

        [Fact]
        public void CutsceneBarsSlideInAndOutAndShowOnlyDuringTheClip()
        {
            RectTransform root;
            PlayableDirector director = StartWithBars(CutsceneBarsPlayable.EaseType.Linear, out root);

            director.Play();
            // Three quarter-second frames reach 0.75 s, before the clip starts at 1 s.
            Host.Step(3, Quarter);
            Assert.False(root.gameObject.activeSelf);
            // At 1.25 s the slide in is a quarter done, so the linear offsets are 100 × 0.75 = 75
            // up and 50 × 0.75 = 37.5 down.
            Host.Step(2, Quarter);
            Assert.True(root.gameObject.activeSelf);
            Assert.Equal(new[] { 75f, -37.5f }, BarHeights(root));
            // At 2.25 s the slide in is over and both bars rest at 0.
            Host.Step(4, Quarter);
            Assert.Equal(new[] { 0f, 0f }, BarHeights(root));
            // At 4.5 s the clip is half way through its last second, so each bar is out by half
            // its height: 50 and -25.
            Host.Step(9, Quarter);
            Assert.Equal(new[] { 50f, -25f }, BarHeights(root));
            // At 5 s the clip has ended, the root is hidden again and the offsets are back to 0.
            Host.Step(2, Quarter);

            Assert.False(root.gameObject.activeSelf);
            Assert.Equal(new[] { 0f, 0f }, BarHeights(root));
        }

        /// <summary>
        /// The top bar's height a quarter and half way through the slide in, then half and three
        /// quarters of the way through the slide out, which swaps easing in and out.
        /// </summary>
        [Theory]
        [InlineData(CutsceneBarsPlayable.EaseType.EaseIn, 56.25f, 25f, 75f, 93.75f)]
        [InlineData(CutsceneBarsPlayable.EaseType.EaseOut, 93.75f, 75f, 25f, 56.25f)]
        [InlineData(CutsceneBarsPlayable.EaseType.EaseInOut, 87.5f, 50f, 50f, 87.5f)]
        public void CutsceneBarsEaseEachSlide(CutsceneBarsPlayable.EaseType easing, float inQuarter, float inHalf, float outHalf, float outThreeQuarters)
        {
            RectTransform root;
            PlayableDirector director = StartWithBars(easing, out root);
            var heights = new List<float>();

            director.Play();
            // The cumulative frames reach 1.25 s, 1.5 s, 4.5 s and 4.75 s: a quarter and half way
            // into the slide in from 1 s, then half and three quarters into the slide out from 4
            // s.
            foreach (int frames in new[] { 5, 1, 12, 1 })
            {
                Host.Step(frames, Quarter);
                // Only the top bar is sampled; EaseIn expects 100 × 0.75² = 56.25 a quarter in,
                // and its slide out mirrors that with 100 × (1 − 0.25²) = 93.75 three quarters
                // out.
                heights.Add(BarHeights(root)[0]);
            }

            Assert.Equal(new[] { inQuarter, inHalf, outHalf, outThreeQuarters }, heights);
        }

        private PlayableDirector StartWithFade(FadeToBlackPlayableAsset.FadeType fadeType, out Image image)
        {
            Image fade = null;
            PlayableDirector director = StartWithDirector(built =>
            {
                // The image's parent starts inactive; the clip is expected to show it while it
                // runs and hide it at the end.
                var overlay = new GameObject("Overlay");
                fade = Under<Image>("Fade", overlay.transform, typeof(Image));
                overlay.SetActive(false);
                var clip = ScriptableObject.CreateInstance<FadeToBlackPlayableAsset>();
                clip.fadeUi.exposedName = "fade";
                clip.fadeType = fadeType;
                // A flat curve at 1; only the Custom case keeps it, so that case reads a constant
                // alpha of 1.
                clip.fadeCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
                // The starting colour is transparent white, so a quarter of the way to opaque
                // black gives (0.75, 0.75, 0.75, 0.25).
                clip.sourceColor = new Color(1f, 1f, 1f, 0f);
                // The colour the image is expected to hold after the clip ends.
                clip.resetColor = new Color(0f, 0f, 0f, 0f);
                built.SetReferenceValue("fade", fade);
                // The clip starts at 0 and lasts 2 s, so 2 frames are a quarter of it and 4 frames
                // are half.
                Host.AddTimelineClip(built, clip, 0, 2);
            });
            image = fade;
            return director;
        }

        [Fact]
        public void FadeToBlackFollowsTheCurveThenResetsAndHides()
        {
            Image image;
            PlayableDirector director = StartWithFade(FadeToBlackPlayableAsset.FadeType.FadeToBlack, out image);
            GameObject overlay = image.transform.parent.gameObject;

            director.Play();
            // 0.5 s is a quarter of the clip, so FadeToBlack weighs the target by 0.25.
            Host.Step(2, Quarter);
            Assert.True(overlay.activeSelf);
            Assert.Equal(new Color(0.75f, 0.75f, 0.75f, 0.25f), image.color);
            // Six more frames reach 2 s, the end of the clip.
            Host.Step(6, Quarter);

            Assert.False(overlay.activeSelf);
            Assert.Equal(new Color(0f, 0f, 0f, 0f), image.color);
        }

        /// <summary>
        /// The image's alpha a quarter and half way through the clip, as each fade type's curve
        /// weighs the target colour; Custom keeps the curve the asset holds.
        /// </summary>
        [Theory]
        [InlineData(FadeToBlackPlayableAsset.FadeType.FadeFromBlack, 0.75f, 0.5f)]
        [InlineData(FadeToBlackPlayableAsset.FadeType.FadeToFrom, 0.5f, 1f)]
        [InlineData(FadeToBlackPlayableAsset.FadeType.FadeFromTo, 0.5f, 0f)]
        [InlineData(FadeToBlackPlayableAsset.FadeType.Custom, 1f, 1f)]
        public void FadeTypesWeighTheTargetColourOverTheClip(FadeToBlackPlayableAsset.FadeType fadeType, float quarter, float half)
        {
            Image image;
            PlayableDirector director = StartWithFade(fadeType, out image);

            director.Play();
            Host.Step(2, Quarter);
            // Alpha is read after 2 frames (0.5 s) and after 4 frames (1 s); FadeToFrom reaches
            // full alpha half way, and FadeFromTo falls to 0 there.
            float atQuarter = image.color.a;
            Host.Step(2, Quarter);

            Assert.Equal(new[] { quarter, half }, new[] { atQuarter, image.color.a });
        }

        /// <summary>
        /// Types a letter each quarter second, fades in over 1 s, reads for 0.5 s after the typing or
        /// fade in, whichever ends later, and fades out over 1 s.
        /// </summary>
        private PlayableDirector StartWithTypewrite(string localisedText, out Text text)
        {
            Text subtitle = null;
            PlayableDirector director = StartWithDirector(built =>
            {
                // A null parent leaves the Text at the scene root, with no parent to activate.
                subtitle = Under<Text>("Subtitle", null, typeof(Text));
                var clip = ScriptableObject.CreateInstance<FadeTypewritePlayableAsset>();
                clip.textUi.exposedName = "subtitle";
                // For "Hi", typing ends at 0.5 s, before the 1 s fade in does, so the text holds
                // until 1.5 s and has faded out by 2.5 s.
                clip.parameters = new FadeTypewritePlayable.AnimationParameters { letterPause = 0.25f, fadeInTime = 1f, readDelay = 0.5f, fadeOutTime = 1f, targetAlpha = 1f };
                clip.SetLocalisedText(localisedText);
                built.SetReferenceValue("subtitle", subtitle);
                // A 5 s clip from 0, longer than either text needs to fade out.
                Host.AddTimelineClip(built, clip, 0, 5);
            });
            text = subtitle;
            return director;
        }

        [Fact]
        public void FadeTypewriteTypesTheLocalisedTextAndFollowsScrubbing()
        {
            Text text;
            PlayableDirector director = StartWithTypewrite("Hello", out text);

            director.Play();
            // At 0.5 s two letters are typed at 0.25 s each, and the 1 s fade in is half done.
            Host.Step(2, Quarter);
            Assert.Equal("He", text.text);
            Assert.Equal(0.5f, text.color.a);
            // At 1.25 s all five letters are typed and the fade in is complete.
            Host.Step(3, Quarter);
            Assert.Equal("Hello", text.text);
            Assert.Equal(1f, text.color.a);
            // With the director stopped, its time can be set and evaluated by hand.
            director.Stop();

            // Scrubbing to 0.75 s shows three letters at alpha 0.75.
            director.time = 0.75;
            director.Evaluate();
            Assert.Equal("Hel", text.text);
            Assert.Equal(0.75f, text.color.a);
            // Going back to 0.25 s takes letters away again, so the text follows the evaluated
            // time and not the frames played before.
            director.time = 0.25;
            director.Evaluate();
            Assert.Equal("H", text.text);
            // 6 s is past the clip's end at 5 s, where the text has fully faded.
            director.time = 6;
            director.Evaluate();
            Assert.Equal(0f, text.color.a);
        }

        /// <summary>
        /// The alpha as it fades in, holds to read, and fades out, timed from the end of the typing
        /// when that comes after the fade in ("Hello" takes 1.25 s) or from the fade in ("Hi").
        /// </summary>
        [Theory]
        [InlineData("Hello", new[] { 0.25f, 0.5f, 0.75f, 1f, 1f, 1f, 1f, 0.75f, 0.5f, 0.25f, 0f })]
        [InlineData("Hi", new[] { 0.25f, 0.5f, 0.75f, 1f, 1f, 1f, 0.75f, 0.5f, 0.25f, 0f, 0f })]
        public void FadeTypewriteFadesInHoldsThenFadesOut(string localisedText, float[] alphas)
        {
            Text text;
            PlayableDirector director = StartWithTypewrite(localisedText, out text);
            var seen = new List<float>();

            director.Play();
            // Each call advances one quarter-second frame per expected value, so the samples fall
            // at 0.25 s, 0.5 s and on up to 2.75 s.
            foreach (float alpha in alphas)
            {
                Host.Step(Quarter);
                seen.Add(text.color.a);
            }

            Assert.Equal(alphas, seen);
        }

        [Fact]
        public void AnimatorClipsEnableSetStatesAndPlayLegacyAnimations()
        {
            Animator door = null;
            Animator hatch = null;
            Animator lid = null;
            Animation flag = null;
            PlayableDirector director = StartWithDirector(built =>
            {
                door = new GameObject("Door").AddComponent<Animator>();
                hatch = new GameObject("Hatch").AddComponent<Animator>();
                // Hatch starts inactive; the checks after Play expect its setAndDisable entry to
                // activate the object as well as disable the Animator.
                hatch.gameObject.SetActive(false);
                lid = new GameObject("Lid").AddComponent<Animator>();
                flag = new GameObject("Flag").AddComponent<Animation>();
                // A clip given a length and added to the legacy Animation under the name "Wave",
                // which the last check expects to be playing.
                var wave = new AnimationClip { length = 2f };
                flag.AddClip(wave, "Wave");
                var states = ScriptableObject.CreateInstance<SetAnimatorStatePlayableAsset>();
                states.animatorStates = new List<SetAnimatorStatePlayableAsset.AnimatorStateReference>();
                foreach (string name in new[] { "hatch", "lid" })
                {
                    // Both entries target layer 1 and the Open state; only the hatch entry also
                    // disables its Animator.
                    var state = new SetAnimatorStatePlayableAsset.AnimatorStateReference { layer = 1, stateName = "Open", setAndDisable = name == "hatch" };
                    state.animator.exposedName = name;
                    states.animatorStates.Add(state);
                }
                built.SetReferenceValue("door", door);
                built.SetReferenceValue("hatch", hatch);
                built.SetReferenceValue("lid", lid);
                built.SetReferenceValue("flag", flag);
                // The door and flag are bound only by exposed name; the clips that act on them are
                // loaded from Resources, and their effect shows in the door and flag checks.
                Host.AddTimelineClip(built, Resources.Load<PlayableAsset>("Timeline/DisableDoor"), 0, 1);
                Host.AddTimelineClip(built, states, 0, 1);
                Host.AddTimelineClip(built, Resources.Load<PlayableAsset>("Timeline/WaveFlag"), 0, 1);
            });

            // All three clips start at 0 and the checks follow Play with no step, so the clips
            // have acted by the time Play returns.
            director.Play();

            Assert.False(door.enabled);
            Assert.True(hatch.gameObject.activeSelf);
            Assert.False(hatch.enabled);
            Assert.True(lid.enabled);
            foreach (Animator animator in new[] { hatch, lid })
            {
                Assert.True(animator.GetCurrentAnimatorStateInfo(1).IsName("Open"));
                // A normalized time of 1 puts each Animator at the end of the Open state.
                Assert.Equal(1f, animator.GetCurrentAnimatorStateInfo(1).normalizedTime);
            }
            Assert.True(flag.IsPlaying("Wave"));
        }

        [Fact]
        public void DestroyObjectsClipDestroysTheListedObjectsWhenItPlays()
        {
            GameObject crate = null;
            GameObject barrel = null;
            PlayableDirector director = StartWithDirector(built =>
            {
                crate = new GameObject("Crate");
                barrel = new GameObject("Barrel");
                var clip = ScriptableObject.CreateInstance<DestroyObjectsPlayableAsset>();
                clip.objectsToDestroy = new List<DestroyObjectsPlayableAsset.ObjectRef>();
                // The middle name has no object bound, so this also shows that an unresolved entry
                // does not stop the others from being destroyed.
                foreach (string name in new[] { "crate", "unbound", "barrel" })
                {
                    var reference = new DestroyObjectsPlayableAsset.ObjectRef();
                    reference.objectReference.exposedName = name;
                    clip.objectsToDestroy.Add(reference);
                }
                built.SetReferenceValue("crate", crate);
                built.SetReferenceValue("barrel", barrel);
                // The clip starts at 0.5 s, so after one quarter frame it has not begun, and the
                // second frame reaches its start.
                Host.AddTimelineClip(built, clip, 0.5, 1);
            });

            director.Play();
            Host.Step(1, Quarter);
            // Destroyed objects compare equal to null through Unity's overloaded equality, which
            // is what these checks rely on.
            Assert.True(crate != null);
            Host.Step(1, Quarter);

            Assert.True(crate == null);
            Assert.True(barrel == null);
        }

        [Fact]
        public void NotificationTriggerClipsSendTheTimelineStartAndEndWithTheDirectorsName()
        {
            var sent = new List<string>();
            PlayableDirector director = StartWithDirector(built =>
            {
                // The start clip plays from 0 s and the end clip from 1 s.
                foreach (var notification in new[] { NotificationTriggerPlayableAsset.NotificationType.TimelineStart, NotificationTriggerPlayableAsset.NotificationType.TimelineEnd })
                {
                    var clip = ScriptableObject.CreateInstance<NotificationTriggerPlayableAsset>();
                    clip.initialiser.exposedName = "initialiser";
                    clip.notification = notification;
                    // Casting the notification to int gives the clip's start second.
                    Host.AddTimelineClip(built, clip, (int)notification, 1);
                }
            });
            // Bound after StartWithDirector returns, because the initialiser field is set only
            // once the scene has started; it must be in place before Play.
            director.SetReferenceValue("initialiser", initialiser);
            // Each listener records the TimelineName the notification carries, which the asserts
            // expect to be the director's object name.
            initialiser.NotificationManager.Listen<NotificationTimelineStart>(new Listener(), start => sent.Add("start " + start.TimelineName));
            initialiser.NotificationManager.Listen<NotificationTimelineEnd>(new Listener(), end => sent.Add("end " + end.TimelineName));

            director.Play();
            // The start notification arrives within Play itself.
            Assert.Equal(new[] { "start Cutscene" }, sent);
            // Four quarter frames reach 1 s, where the end clip begins.
            Host.Step(4, Quarter);

            Assert.Equal(new[] { "start Cutscene", "end Cutscene" }, sent);
        }
    }
}
