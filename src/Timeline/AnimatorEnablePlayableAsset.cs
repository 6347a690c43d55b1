/*
 * Timeline clip asset that resolves its exposed Animator reference against the graph and passes
 * it, with the enable flag, to a new AnimatorEnablePlayable.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Lanvivia.Timeline
{
	public class AnimatorEnablePlayableAsset : PlayableAsset
	{
		[SerializeField]
		private ExposedReference<Animator> animatorBehaviour;
		[SerializeField]
		private bool toEnable;

		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
		{
			ScriptPlayable<AnimatorEnablePlayable> playable = ScriptPlayable<AnimatorEnablePlayable>.Create(graph);
			
			// The exposed reference is stored on the asset and resolved for each graph, so the
			// same clip can target different scene objects.
			Animator behaviour = animatorBehaviour.Resolve(graph.GetResolver());
			
			if (behaviour != null)
			{
				playable.GetBehaviour().Setup(behaviour, toEnable);
			}

			return playable;
		}
	}
}
