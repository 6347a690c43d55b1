// A stand-in for the engine's playable director, not the engine: it plays the clips the host put on
// its timeline (Host.AddTimelineClip), on its own time, which the frames advance while it plays.
// Playing builds each clip's playable from its asset; each evaluation starts the clips the time has
// entered, processes the clips it is inside and pauses the clips it has left; stopping, or passing
// the last clip's end, pauses the clips still playing and destroys the playables.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour, IExposedPropertyTable
    {
        internal sealed class Clip
        {
            public PlayableAsset asset;
            public double start;
            public double duration;
            public Playable playable;
            public bool active;
        }

        internal readonly List<Clip> clips = new List<Clip>();
        private readonly Dictionary<string, Object> references = new Dictionary<string, Object>();
        private PlayableGraph graph;
        private bool playing;
        private bool seeked;
        private double timeValue;

        public double time
        {
            get { return timeValue; }
            set
            {
                timeValue = value;
                seeked = true;
            }
        }

        private double duration
        {
            get { return clips.Count == 0 ? 0 : clips.Max(clip => clip.start + clip.duration); }
        }

        public void SetReferenceValue(string id, Object value)
        {
            references[id] = value;
        }

        public Object GetReferenceValue(string id, out bool idValid)
        {
            Object value = null;
            idValid = id != null && references.TryGetValue(id, out value);
            return value;
        }

        public void Play()
        {
            playing = true;
            Evaluate(FrameData.EvaluationType.Playback);
        }

        /// <summary>
        /// Shows the timeline at its current time without playing it.
        /// </summary>
        public void Evaluate()
        {
            Evaluate(FrameData.EvaluationType.Evaluate);
        }

        public void Stop()
        {
            if (graph != null)
            {
                var info = new FrameData { evaluationType = FrameData.EvaluationType.Playback };
                foreach (Clip clip in clips.Where(clip => clip.active))
                {
                    clip.active = false;
                    clip.playable.behaviour.OnBehaviourPause(clip.playable, info);
                }
                foreach (Clip clip in clips)
                {
                    clip.playable.behaviour.OnPlayableDestroy(clip.playable);
                    clip.playable = null;
                }
                graph = null;
            }
            playing = false;
            timeValue = 0;
        }

        internal override void EngineUpdate()
        {
            if (!playing)
            {
                return;
            }
            timeValue += Time.deltaTime;
            if (timeValue >= duration)
            {
                Stop();
            }
            else
            {
                Evaluate(FrameData.EvaluationType.Playback);
            }
        }

        private void Evaluate(FrameData.EvaluationType evaluationType)
        {
            if (graph == null)
            {
                graph = new PlayableGraph(this);
                foreach (Clip clip in clips)
                {
                    clip.playable = clip.asset.CreatePlayable(graph, gameObject);
                    clip.playable.duration = clip.duration;
                }
            }
            var info = new FrameData { seekOccurred = seeked, evaluationType = evaluationType };
            seeked = false;
            foreach (Clip clip in clips)
            {
                bool inside = timeValue >= clip.start && timeValue < clip.start + clip.duration;
                PlayableBehaviour behaviour = clip.playable.behaviour;
                clip.playable.time = Math.Clamp(timeValue - clip.start, 0, clip.duration);
                if (inside && !clip.active)
                {
                    behaviour.OnBehaviourPlay(clip.playable, info);
                }
                else if (!inside && clip.active)
                {
                    behaviour.OnBehaviourPause(clip.playable, info);
                }
                clip.active = inside;
                if (inside)
                {
                    behaviour.ProcessFrame(clip.playable, info, null);
                }
            }
        }
    }
}
