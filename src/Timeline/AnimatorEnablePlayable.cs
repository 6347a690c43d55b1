/*
 * Timeline behaviour that, when its clip starts playing, enables or disables the Animator given to
 * Setup.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Lanvivia.Timeline
{
	public class AnimatorEnablePlayable : PlayableBehaviour
	{
		private Animator animatorBehaviour;
		private bool toEnable;

		public void Setup(Animator animatorBehaviour, bool toEnable)
		{
			this.animatorBehaviour = animatorBehaviour;
			this.toEnable = toEnable;
		}

		public override void OnBehaviourPlay(Playable playable, FrameData info)
		{
			// The asset skips Setup when the reference doesn't resolve, which leaves this null and
			// the clip doing nothing.
			if(animatorBehaviour != null)
			{
				animatorBehaviour.enabled = toEnable;
			}
		}
	}
}
