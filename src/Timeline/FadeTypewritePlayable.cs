/*
 * Types a string into a UI Text over a Timeline clip while fading its alpha. Setup stores the
 * target, the text and the timing parameters. OnBehaviourPlay starts an AnimationTypewrite,
 * ProcessFrame advances it to the clip's time and sets the alpha, and OnBehaviourPause stops the
 * typing. Alpha rises from 0 to targetAlpha over fadeInTime and holds there. Once typing is
 * complete and readDelay has passed after the later of typing end and fade-in end, it falls to 0
 * over fadeOutTime.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace Lanvivia.Timeline
{
    [System.Serializable]
    public class FadeTypewritePlayable : PlayableBehaviour
    {
        /// <summary>
        /// All times are in seconds of clip time.
        /// </summary>
        [System.Serializable]
        public struct AnimationParameters
        {
            public float letterPause;

            public float fadeInTime;
            public float readDelay;
            public float fadeOutTime;

            [Range(0, 1)]
            public float targetAlpha;
        }

        private Text textUi;
        private string text;

        private AnimationParameters animParams;

        private AnimationTypewrite typewrite;

        public void Setup(Text textUi, string text, AnimationParameters parameters)
        {
            this.textUi = textUi;
            this.text = text;

            animParams = parameters;
        }

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            if (text != null)
            {
                // A new typewriter on each play restarts typing from the first letter. With null
                // text none is made, and ProcessFrame then does nothing.
                typewrite = new AnimationTypewrite(text, animParams.letterPause);
                typewrite.Play();
            }
        }

        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            if (typewrite != null)
            {
                typewrite.Stop();
            }

            // Alpha is cleared only when the pause comes from a seek during a manual Evaluate,
            // such as scrubbing, so the text is not left visible outside the clip.
            if (textUi != null && info.seekOccurred && info.evaluationType == FrameData.EvaluationType.Evaluate)
            {
                Color color = textUi.color;
                color.a = 0;
                textUi.color = color;
            }
        }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (typewrite != null && textUi != null)
            {
                float time = (float)playable.GetTime();

                // Typing follows clip time, so scrubbing shows the text typed by that time.
                typewrite.Update(time - typewrite.ElapsedTime);

                textUi.text = typewrite.Text;

                // Example: typing takes 3 s, fadeInTime is 1, readDelay 2 and fadeOutTime 1.
                // Fade-out starts after 5 s, and at 5.5 s the normalised value is 0.5, giving an
                // alpha halfway from targetAlpha to 0. Mathf.Lerp clamps its weight, so alpha
                // stays between 0 and targetAlpha outside each ramp.
                if (typewrite.Complete && time - Mathf.Max(typewrite.TotalDuration, animParams.fadeInTime) > animParams.readDelay)
                {
                    float fadeOutTimeNormalized = (time - Mathf.Max(typewrite.TotalDuration, animParams.fadeInTime) - animParams.readDelay) / animParams.fadeOutTime;

                    Color currentColor = textUi.color;
                    currentColor.a = Mathf.Lerp(animParams.targetAlpha, 0f, fadeOutTimeNormalized);
                    textUi.color = currentColor;
                }
                else
                {
                    float fadeInTimeNormalized = time / animParams.fadeInTime;

                    Color currentColor = textUi.color;
                    currentColor.a = Mathf.Lerp(0f, animParams.targetAlpha, fadeInTimeNormalized);
                    textUi.color = currentColor;
                }
            }
        }

        public override void OnPlayableDestroy(Playable playable)
        {
            // With the typewriter gone, any later ProcessFrame skips its work.
            typewrite = null;
        }
    }
}
