/*
 * Snaps a list of Animators to the end of given states when its Timeline clip starts, optionally
 * freezing them there.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace Lanvivia.Timeline
{
    [Serializable]
    public class SetAnimatorStatePlayable : PlayableBehaviour
    {
        /// <summary>
        /// A resolved copy of the asset's AnimatorStateReference, holding a live Animator in place
        /// of the exposed reference.
        /// </summary>
        public struct AnimatorState
        {
            public Animator animator;
            public int layer;
            public string stateName;

            public bool setAndDisable;
        }

        public AnimatorState[] states;

        public void Setup(AnimatorState[] states)
        {
            this.states = states;
        }

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            if (states != null)
            {
                foreach (AnimatorState state in states)
                {
                    Animator anim = state.animator;
                    if (anim != null)
                    {
                        anim.gameObject.SetActive(true);
                        // Normalised time 1 is the end of the state. The Update(1) that follows
                        // evaluates the animator, so the pose is applied now rather than on its
                        // next update.
                        anim.Play(state.stateName, state.layer, 1);
                        anim.Update(1);

                        // Disabling happens only in play mode, so an editor preview leaves the
                        // Animator running. A disabled Animator stops updating, which leaves the
                        // pose just set in place.
                        if (Application.isPlaying && state.setAndDisable)
                        {
                            anim.enabled = false;
                        }
                    }
                }
            }
        }
    }
}
