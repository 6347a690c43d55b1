/*
 * Drives a full-screen Image's colour over a Timeline clip. Setup receives the curve, the image
 * and three colours from the asset. ProcessFrame blends from source to destination by the curve's
 * value at the clip's normalised time. The play and pause callbacks show and hide the image's
 * parent object.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace Lanvivia.Timeline
{
    [System.Serializable]
    public class FadeToBlackPlayable : PlayableBehaviour
    {
        private AnimationCurve fadeCurve;
        private Image fadeUi;
        private Color sourceColor;
        private Color destinationColor;
        private Color resetColor;

        public void Setup(AnimationCurve fadeCurve, Image fadeUi, Color sourceColor, Color destinationColor, Color resetColor)
        {
            this.fadeCurve = fadeCurve;
            this.fadeUi = fadeUi;

            this.sourceColor = sourceColor;
            this.destinationColor = destinationColor;
            this.resetColor = resetColor;
        }

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            if (fadeUi != null)
            {
                // The parent object is switched on, not just the image, so the whole overlay
                // appears when the clip starts.
                fadeUi.gameObject.transform.parent.gameObject.SetActive(true);
            }
        }

        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            if (fadeUi != null)
            {
                // Setting resetColor before hiding leaves the image in a known colour for the next
                // play, rather than the colour of the last frame.
                fadeUi.color = resetColor;
                fadeUi.gameObject.transform.parent.gameObject.SetActive(false);
            }
        }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (fadeUi != null)
            {
                // Clip time divided by clip duration runs from 0 at the start to 1 at the end. For
                // example, 0.75 s into a 1.5 s clip gives 0.5, which the curve then maps to the
                // blend weight.
                float normalized = (float)(playable.GetTime() / playable.GetDuration());
                Color color = Color.Lerp(sourceColor, destinationColor, fadeCurve.Evaluate(normalized));

                fadeUi.color = color;
            }
        }
    }
}
