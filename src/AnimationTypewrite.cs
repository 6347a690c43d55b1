using System;

namespace Lanvivia
{
    /// <summary>
    /// Reveals a text a letter per pause while playing: Text holds the letters shown so far.
    /// Stop pauses it where it is.
    /// </summary>
    public class AnimationTypewrite
    {
        private readonly string fullText;
        private readonly float letterPause;
        private float elapsed;
        private bool playing;

        public AnimationTypewrite(string text, float pause)
        {
            fullText = text;
            letterPause = pause;
        }

        /// <summary>
        /// The time taken to show every letter.
        /// </summary>
        public float TotalDuration
        {
            get { return fullText.Length * letterPause; }
        }

        public string Text
        {
            get
            {
                int shown = letterPause > 0f ? (int)Math.Min(fullText.Length, Math.Floor(elapsed / letterPause)) : fullText.Length;
                return fullText.Substring(0, shown);
            }
        }

        public bool Complete
        {
            get { return Text.Length == fullText.Length; }
        }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        public void Update(float deltaTime)
        {
            if (playing)
                elapsed += deltaTime;
        }
    }
}
