/*
 * Swaps the clip on the sibling Animation component for a given display type and orientation.
 * Playback keeps its relative position from the sibling UiAnimatePopulator. Both components are
 * looked up once, when the base Awake runs. Each swap plays the new clip and samples it straight
 * away, so the new clip's pose is applied at once.
 */
using Lanvivia.Linq;
using UnityEngine;

namespace Lanvivia.Ui.UiAdjust {
    public class UiAdjustAnimation : UiAdjustGeneric<AnimationClip> {
        [System.Serializable]
        protected class AdjustInfoAnimationClip : AdjustInfo {
            
        }

        private Animation animationComponent;

        private UiAnimatePopulator uiAnimatePopulator;

        [SerializeField]
        private AdjustInfoAnimationClip[] adjustInfos;

        protected override void CacheUiComponent() {
            animationComponent = GetComponent<Animation>();
            uiAnimatePopulator = GetComponent<UiAnimatePopulator>();
        }

        protected override Lanvivia.Collections.Generic.IEnumerable<AdjustInfo> AdjustInfos {
            get { return adjustInfos.Cast<AdjustInfo>(); }
        }

        protected override AnimationClip CurrentUiValue {
            get {
                return animationComponent.clip;
            }
        }

        protected override void SetUiValue(AnimationClip setValue) {
            // Restoring the unadjusted clip is also a clip swap, so it takes the same path as an
            // adjustment.
            ApplyAdjustDelta(setValue);
        }

        protected override void ApplyAdjustDelta(AnimationClip deltaAdjust) {
            animationComponent.clip = deltaAdjust;
            var animationState = animationComponent[animationComponent.clip.name];
            // Carries over the populator's normalized time, so the new clip resumes at the same
            // fraction. For example, 0.5 is halfway through either clip, whatever their lengths.
            animationState.normalizedTime = uiAnimatePopulator.NormalizedPlaybackTime;
            animationComponent.Play();
            animationComponent.Sample();
        }

    }
}
