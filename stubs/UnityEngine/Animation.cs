// A stand-in for the engine's legacy animation component, not the engine: nothing is animated; it
// keeps the name of the clip it was last told to play.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        private string playingClip;

        public bool Play(string animation)
        {
            playingClip = animation;
            return true;
        }

        public bool IsPlaying(string name)
        {
            return playingClip == name;
        }
    }
}
