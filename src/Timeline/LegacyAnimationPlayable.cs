/*
 * Plays one named clip on a legacy Animation component when its Timeline clip starts; nothing
 * stops it on pause.
 */
using UnityEngine.Playables;

namespace Lanvivia.Timeline
{
    public class LegacyAnimationPlayable : PlayableBehaviour
    {
        public class LegacyAnimationPack
        {
            public UnityEngine.Animation legacyAnimation;
            public string animationName;
        }

        /// <summary>
        /// Null when the asset could not resolve the component or had no clip name, and play then
        /// does nothing.
        /// </summary>
        LegacyAnimationPack animation;

        public void Setup(LegacyAnimationPack animation)
        {
            this.animation = animation;
        }

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            if (animation != null)
            {
                animation.legacyAnimation.Play(animation.animationName);
            }
        }
    }
}
