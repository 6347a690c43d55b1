/*
 * Drives a legacy Animation from an animate node instead of letting the clip play by itself. Setup
 * gives the node the clip's length. Each refresh then poses the clip at the node's normalised time
 * and samples it.
 */
using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Shows the animation node's progress on an Animation: the node plays over the clip's length,
    /// and the clip is sampled at the node's normalised time.
    /// </summary>
    public class UiAnimatePopulator : UiPopulator
    {
        [NullPrefabSerialisation] [SerializeField] protected UiDataStorageNodeAnimate animationData;
        [SerializeField] protected Animation animationObject;

        public UiDataStorageNodeAnimate AnimationDataStorageNode
        {
            get { return animationData; }
        }

        public float NormalizedPlaybackTime
        {
            get { return animationData.NormalizedPlaybackTime; }
        }

        public override UiDataStorageNode Node
        {
            get { return animationData; }
        }

        public override void Register(UiDataStorageNode node)
        {
            // The explicit cast throws InvalidCastException when the node is not an animate node.
            animationData = (UiDataStorageNodeAnimate)node;
        }

        /// <summary>
        /// Setup still succeeds when the clip is missing. The node's time values are then left as
        /// they were, and Refresh skips sampling until a clip is set.
        /// </summary>
        protected override bool Setup()
        {
            if (animationData != null && animationObject != null)
            {
                if (animationObject.clip != null)
                    animationData.SetAnimationTimeValues(animationObject.clip.length);

                return true;
            }

            return false;
        }

        protected override void Refresh()
        {
            AnimationClip clip = animationObject.clip;

            if (clip != null)
            {
                // The clip's state is found by the clip's name. Sample poses the objects at that
                // time once. For example, 0.5 of a 2-second clip poses them at 1 second.
                animationObject[clip.name].normalizedTime = NormalizedPlaybackTime;
                animationObject.Sample();
            }
        }
    }
}
