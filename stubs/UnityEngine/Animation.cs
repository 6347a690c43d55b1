// A stand-in for the engine's legacy animation, not the engine: a clip plays for its length as
// frames pass and then stops; no curves are applied.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode
    {
        StopSameLayer,
        StopAll
    }

    public class AnimationClip : Object
    {
        [SerializeField] private float lengthValue;

        public float length
        {
            get { return lengthValue; }
            set { lengthValue = value; }
        }
    }

    public class AnimationState
    {
        /// <summary>
        /// Only a stored number here: playback neither reads nor advances it, unlike Unity, where
        /// it follows and moves the state's position.
        /// </summary>
        public float normalizedTime { get; set; }
    }

    public class Animation : Behaviour
    {
        [SerializeField] private AnimationClip clipValue;
        private readonly Dictionary<string, AnimationClip> clipsByName = new Dictionary<string, AnimationClip>();
        private readonly Dictionary<string, AnimationState> statesByName = new Dictionary<string, AnimationState>();
        private float playedTime = -1f;
        private AnimationClip playingClip;
        private string playingName;

        public AnimationClip clip
        {
            get { return clipValue; }
            set { clipValue = value; }
        }

        public bool isPlaying
        {
            get { return playedTime >= 0f; }
        }

        /// <summary>
        /// The state of the clip with the name, made on first use.
        /// </summary>
        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!statesByName.TryGetValue(name, out state))
                {
                    statesByName[name] = state = new AnimationState();
                }
                return state;
            }
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, where Sample applies the animation's current
        /// state at once.
        /// </summary>
        public void Sample()
        {
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            clipsByName[newName] = clip;
        }

        public bool Play()
        {
            return Play(PlayMode.StopSameLayer);
        }

        /// <summary>
        /// The mode is ignored here; in Unity, StopAll stops every playing clip first.
        /// </summary>
        public bool Play(PlayMode mode)
        {
            return Play(clipValue, clipValue == null ? null : clipValue.name);
        }

        /// <summary>
        /// Plays the clip added under the name.
        /// </summary>
        public bool Play(string animation)
        {
            AnimationClip named;
            clipsByName.TryGetValue(animation, out named);
            return Play(named, animation);
        }

        private bool Play(AnimationClip played, string name)
        {
            if (played == null)
            {
                return false;
            }
            playingClip = played;
            playingName = name;
            playedTime = 0f;
            return true;
        }

        public bool IsPlaying(string name)
        {
            return isPlaying && playingName == name;
        }

        public void Stop()
        {
            playedTime = -1f;
        }

        internal override void EngineUpdate()
        {
            if (isPlaying)
            {
                playedTime += Time.deltaTime;
                if (playedTime >= playingClip.length)
                {
                    Stop();
                }
            }
        }
    }
}
