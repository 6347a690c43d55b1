// A stand-in for the engine's playables, not the engine: a clip's playable with its behaviour, its
// local time and duration, the graph that hands out the director's exposed references, and the
// facts of one evaluation.
namespace UnityEngine.Playables
{
    public class Playable
    {
        internal PlayableBehaviour behaviour;
        internal double time;
        internal double duration;

        public double GetTime()
        {
            return time;
        }

        public double GetDuration()
        {
            return duration;
        }
    }

    public class ScriptPlayable<T> : Playable where T : PlayableBehaviour, new()
    {
        public static ScriptPlayable<T> Create(PlayableGraph graph)
        {
            return new ScriptPlayable<T> { behaviour = new T() };
        }

        public T GetBehaviour()
        {
            return (T)behaviour;
        }
    }

    public class PlayableGraph
    {
        private readonly IExposedPropertyTable resolver;

        internal PlayableGraph(IExposedPropertyTable resolver)
        {
            this.resolver = resolver;
        }

        public IExposedPropertyTable GetResolver()
        {
            return resolver;
        }
    }

    public struct FrameData
    {
        public enum EvaluationType
        {
            Evaluate,
            Playback
        }

        /// <summary>
        /// True when the director's time was set since its last evaluation.
        /// </summary>
        public bool seekOccurred { get; internal set; }

        /// <summary>
        /// Evaluate for a director's Evaluate call, Playback as it plays.
        /// </summary>
        public EvaluationType evaluationType { get; internal set; }
    }

    public abstract class PlayableBehaviour
    {
        public virtual void OnBehaviourPlay(Playable playable, FrameData info)
        {
        }

        public virtual void OnBehaviourPause(Playable playable, FrameData info)
        {
        }

        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
        }

        public virtual void OnPlayableDestroy(Playable playable)
        {
        }
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    public interface IExposedPropertyTable
    {
        Object GetReferenceValue(string id, out bool idValid);
    }

    /// <summary>
    /// A reference from an asset to a scene object, by the name under which the director holds it.
    /// </summary>
    public struct ExposedReference<T> where T : Object
    {
        public string exposedName;

        public T Resolve(IExposedPropertyTable resolver)
        {
            bool valid = false;
            Object value = resolver == null ? null : resolver.GetReferenceValue(exposedName, out valid);
            return valid ? value as T : null;
        }
    }
}
