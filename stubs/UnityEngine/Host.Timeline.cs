// A stand-in for the engine's timeline editing, not the engine: the host puts clips on a director's
// timeline as the editor would.
using UnityEngine.Playables;

namespace UnityEngine
{
    public static partial class Host
    {
        /// <summary>
        /// Puts the clip asset on the director's timeline from start (in seconds) for duration.
        /// </summary>
        public static void AddTimelineClip(PlayableDirector director, PlayableAsset asset, double start, double duration)
        {
            director.clips.Add(new PlayableDirector.Clip { asset = asset, start = start, duration = duration });
        }
    }
}
