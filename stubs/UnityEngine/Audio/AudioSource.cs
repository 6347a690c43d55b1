// A stand-in for the engine's audio source, not the engine: nothing is heard, but a clip plays for
// its length in real time as the host steps frames, after any delay, and loops when asked.
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private float delayRemaining;
        private bool isDelayed;

        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>
        /// The playback position in seconds.
        /// </summary>
        public float time { get; private set; }

        /// <summary>
        /// True from PlayDelayed until the clip ends or Stop, the delay included.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void PlayDelayed(float delay)
        {
            time = 0f;
            delayRemaining = delay;
            isDelayed = delay > 0f;
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
            isDelayed = false;
            time = 0f;
        }

        internal override void EngineUpdate()
        {
            if (!isPlaying)
            {
                return;
            }
            float elapsed = Time.unscaledDeltaTime;
            if (isDelayed)
            {
                delayRemaining -= elapsed;
                if (delayRemaining > 0f)
                {
                    return;
                }
                isDelayed = false;
                elapsed = -delayRemaining;
            }
            time += elapsed;
            if (time >= clip.length)
            {
                if (loop && clip.length > 0f)
                {
                    time %= clip.length;
                }
                else
                {
                    Stop();
                }
            }
        }
    }
}
