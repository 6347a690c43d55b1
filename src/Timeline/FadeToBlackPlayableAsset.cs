/*
 * Timeline clip asset that builds a FadeToBlackPlayable. CreatePlayable picks a fade curve from
 * fadeType, resolves the scene Image through the graph's exposed-reference resolver, and hands the
 * curve, image and colours to the behaviour's Setup. The curve value is the weight toward
 * destinationColor, so 0 shows sourceColor and 1 shows destinationColor.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace Lanvivia.Timeline
{
    public class FadeToBlackPlayableAsset : PlayableAsset
    {
        /// <summary>
        /// Preset shapes for the blend curve; Custom keeps whatever curve is already stored in
        /// fadeCurve.
        /// </summary>
        public enum FadeType
        {
            FadeToBlack,
            FadeFromBlack,
            FadeToFrom,
            FadeFromTo,
            Custom
        }

        public ExposedReference<Image> fadeUi;

        public Color sourceColor = Color.black;
        public Color destinationColor = Color.black;
        public Color resetColor = Color.black;

        public FadeType fadeType = FadeType.FadeToBlack;

        /// <summary>
        /// Hidden from the Inspector, and replaced by a preset on every CreatePlayable unless
        /// fadeType is Custom.
        /// </summary>
        [HideInInspector]
        public AnimationCurve fadeCurve;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            // Because the result is stored back, a Custom curve comes back unchanged while a
            // preset overwrites whatever was stored.
            fadeCurve = GetAnimationCurve();

            ScriptPlayable<FadeToBlackPlayable> playable = ScriptPlayable<FadeToBlackPlayable>.Create(graph);
            FadeToBlackPlayable fadeableAssetBehaviour = playable.GetBehaviour();

            IExposedPropertyTable exposedPropertyTable = graph.GetResolver();
            fadeableAssetBehaviour.Setup(fadeCurve, fadeUi.Resolve(exposedPropertyTable), sourceColor, destinationColor, resetColor);

            return playable;
        }

        public AnimationCurve GetAnimationCurve()
        {
            AnimationCurve curve = new AnimationCurve();

            // FadeToBlack rises linearly from 0 to 1 and FadeFromBlack falls from 1 to 0.
            // FadeToFrom reaches 1 at the midpoint and returns to 0; FadeFromTo does the reverse.
            // For example, FadeToFrom at normalised time 0.5 shows full destinationColor.
            switch (fadeType)
            {
                case FadeType.FadeToBlack:
                    curve = AnimationCurve.Linear(0, 0, 1, 1);
                    break;
                case FadeType.FadeFromBlack:
                    curve = AnimationCurve.Linear(0, 1, 1, 0);
                    break;
                case FadeType.FadeToFrom:
                    curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
                    curve.keys[1].outTangent = curve.keys[1].inTangent = 0;
                    break;
                case FadeType.FadeFromTo:
                    curve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 0), new Keyframe(1, 1));
                    curve.keys[1].outTangent = curve.keys[1].inTangent = 0;
                    break;
                case FadeType.Custom:
                    curve = fadeCurve;
                    break;
            }

            return curve;
        }
    }
}
