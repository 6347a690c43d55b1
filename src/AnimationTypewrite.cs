using System;

namespace Lanvivia
{
    /// <summary>
    /// Types a text one letter per letterPause seconds of the time fed to Update between Play and
    /// Stop; a pause of zero or less shows the whole text at once.
    /// </summary>
    public class AnimationTypewrite
    {
        private readonly string text;
        private readonly float letterPause;
        private bool playing;

        public AnimationTypewrite(string text, float letterPause)
        {
            this.text = text;
            this.letterPause = letterPause;
        }

        /// <summary>
        /// The typing time so far, in seconds.
        /// </summary>
        public float ElapsedTime { get; private set; }

        /// <summary>
        /// The time taken to type the whole text.
        /// </summary>
        public float TotalDuration
        {
            get { return text.Length * letterPause; }
        }

        /// <summary>
        /// The letters typed so far.
        /// </summary>
        public string Text
        {
            get { return text.Substring(0, LetterCount); }
        }

        public bool Complete
        {
            get { return LetterCount == text.Length; }
        }

        private int LetterCount
        {
            get { return letterPause > 0 ? Math.Min(text.Length, (int)(ElapsedTime / letterPause)) : text.Length; }
        }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        /// <summary>
        /// A negative time takes typing back, down to the first letter.
        /// </summary>
        public void Update(float deltaTime)
        {
            if (playing)
            {
                ElapsedTime = Math.Max(0f, ElapsedTime + deltaTime);
            }
        }
    }
}
