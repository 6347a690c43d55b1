/*
 * Timeline clip asset holding a list of animator state references. CreatePlayable resolves each
 * exposed Animator through the graph and passes the resulting array to SetAnimatorStatePlayable.
 * The serialisation callback and OnValidate work together: the first deserialisation records the
 * list length as a baseline. When the list later grows, OnValidate clears any entry's exposed name
 * that repeats the entry before it, so the repeated rows start with no bound Animator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace Lanvivia.Timeline
{
    public class SetAnimatorStatePlayableAsset : PlayableAsset, ISerializationCallbackReceiver
    {
        [Serializable]
        public struct AnimatorStateReference
        {
            [HideInInspector]
            public bool error;
            public ExposedReference<Animator> animator;
            public int layer;
            public string stateName;
            public bool setAndDisable;
        }

        [SerializeField]
        public List<AnimatorStateReference> animatorStates;

        bool initialised;
        int arraySize;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            ScriptPlayable<SetAnimatorStatePlayable> playable = ScriptPlayable<SetAnimatorStatePlayable>.Create(graph);

            // A null or empty list gives the behaviour no states, and its play callback then does
            // nothing.
            if (animatorStates != null && animatorStates.Count > 0)
            {
                SetAnimatorStatePlayable.AnimatorState[] states = new SetAnimatorStatePlayable.AnimatorState[animatorStates.Count];
                var resolver = graph.GetResolver();
                for (int i = 0; i < animatorStates.Count; ++i)
                {
                    var stateReference = animatorStates[i];
                    // An unresolved reference leaves animator null, and the behaviour skips that
                    // entry.
                    states[i].animator = stateReference.animator.Resolve(resolver);
                    states[i].layer = animatorStates[i].layer;
                    states[i].stateName = animatorStates[i].stateName;
                    states[i].setAndDisable = animatorStates[i].setAndDisable;
                }

                playable.GetBehaviour().Setup(states);
            }

            return playable;
        }

        public void OnBeforeSerialize()
        {
        }

        /// <summary>
        /// Runs after every deserialisation, but only the first call sets arraySize, the baseline
        /// that OnValidate compares against.
        /// </summary>
        public void OnAfterDeserialize()
        {
            if (!initialised)
            {
                initialised = true;
                arraySize = animatorStates.Count;
            }
        }

        void OnValidate()
        {
            if (initialised && arraySize != animatorStates.Count)
            {
                if (animatorStates.Count > arraySize)
                {
                    // Walks from the last entry down to index 1, comparing each entry with the one
                    // before it. Earlier entries are not yet changed when compared, so in a run of
                    // copies all but the first are cleared. For example, [A] grown to [A, A, A]
                    // becomes [A, empty, empty].
                    for (int i = animatorStates.Count; --i >= 1;)
                    {
                        var anim = animatorStates[i];
                        if (anim.animator.exposedName == animatorStates[i - 1].animator.exposedName)
                        {
                            anim.animator.exposedName = null;
                        }

                        // The element is a struct copy, so it must be written back for the cleared
                        // name to stick.
                        animatorStates[i] = anim;
                    }
                }

                arraySize = animatorStates.Count;
            }
        }
    }
}
