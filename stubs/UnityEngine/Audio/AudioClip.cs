// A stand-in for the engine's audio clip, not the engine: no sound data, only a length. A clip that
// no asset file gives is a blank placeholder one second long.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] private float lengthInSeconds = 1f;

        public float length
        {
            get { return lengthInSeconds; }
        }
    }
}
