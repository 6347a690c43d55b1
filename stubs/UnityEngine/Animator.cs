// A stand-in for the engine's animator, not the engine: nothing is animated. A state played is taken
// on at the animator's next update, which runs each frame while it is enabled or when Update is
// called, and then holds at the normalised time it was played at.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, AnimatorStateInfo> playedStates = new Dictionary<int, AnimatorStateInfo>();
        private readonly Dictionary<int, AnimatorStateInfo> currentStates = new Dictionary<int, AnimatorStateInfo>();

        public void Play(string stateName, int layer, float normalizedTime)
        {
            playedStates[layer] = new AnimatorStateInfo(stateName, normalizedTime);
        }

        public void Update(float deltaTime)
        {
            foreach (KeyValuePair<int, AnimatorStateInfo> played in playedStates)
            {
                currentStates[played.Key] = played.Value;
            }
            playedStates.Clear();
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo state;
            currentStates.TryGetValue(layerIndex, out state);
            return state;
        }

        internal override void EngineUpdate()
        {
            Update(Time.deltaTime);
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string stateName;

        internal AnimatorStateInfo(string stateName, float normalizedTime)
        {
            this.stateName = stateName;
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; }

        public bool IsName(string name)
        {
            return stateName == name;
        }
    }
}
