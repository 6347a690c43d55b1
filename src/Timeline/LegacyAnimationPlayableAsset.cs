/*
 * Timeline clip asset that resolves a scene Animation component through the graph's
 * exposed-reference resolver. If the component is found and a clip name is set, it packs both into
 * LegacyAnimationPlayable's Setup.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Lanvivia.Timeline
{
    public class LegacyAnimationPlayableAsset : PlayableAsset
    {
        [SerializeField]
        private ExposedReference<UnityEngine.Animation> legacyAnimation;
        [SerializeField]
        private string animationName;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            ScriptPlayable<LegacyAnimationPlayable> playable = ScriptPlayable<LegacyAnimationPlayable>.Create(graph);

            UnityEngine.Animation animation = legacyAnimation.Resolve(graph.GetResolver());
            // Without both a component and a name, the behaviour gets no Setup and its play
            // callback does nothing. The playable is still returned.
            if (animation != null && !string.IsNullOrEmpty(animationName))
            {
                LegacyAnimationPlayable.LegacyAnimationPack animationPack = new LegacyAnimationPlayable.LegacyAnimationPack();
                animationPack.legacyAnimation = animation;
                animationPack.animationName = animationName;
                playable.GetBehaviour().Setup(animationPack);
            }

            return playable;
        }
    }
}
