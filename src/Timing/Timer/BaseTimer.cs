using System;

using Lanvivia.Helper;
using Lanvivia.Timing;

namespace Lanvivia.Timing.Timer
{
    /// <summary>
    /// A base 'abstract' definition for a timer.
    /// </summary>
    public abstract class BaseTimer
    : ITimer
    , IHandle
    {
        /// <summary>
        /// Start the timing at the current monotonic time.
        /// </summary>
        protected virtual void Start()
        {
            // expiryTime is only meaningful after Start has run.
            startTime = MonotonicTime.now;
            expiryTime = startTime.Add(duration);
        }

        /// <summary>
        /// Lets TimingManager reach the protected Start and HandleExpiry.
        /// </summary>
        internal class Manipulator
        {
            public Manipulator() { }

            public void StartTimer( BaseTimer timer)
            {
                timer.Start();
            }

            /// <summary>
            /// HandleExpiry must return Finished or Restarting. A restart must move expiryTime past
            /// the current time, or the manager keeps handling the timer.
            /// </summary>
            public TimerState HandleTimerExpiry( BaseTimer timer)
            {
                return timer.HandleExpiry();
            }
        }

        protected MonotonicTime startTime;

        /// <summary>
        /// The (monotonic) time at which the timer expires.
        /// </summary>
        public virtual MonotonicTime expiryTime { get; protected set; }

        /// <summary>
        /// The duration of the timer (regardless of whether it's been canceled or not).
        /// </summary>
        public TimeSpan duration { get; protected set; }

        /// <summary>
        /// The current timespan remaining before the timer activates, based on the monotonic now time.
        /// </summary>
        public virtual TimeSpan timeRemaining { get {
            MonotonicTime now = MonotonicTime.now;
            // Negative once the expiry has passed.
            return expiryTime.TimeSince(now);
        } }

        [SerialiseIgnoreAttribute]
        public float NormalizedTime
        {
            get
            {
                // Example: a 10 s duration with 4 s remaining gives 0.6. Only values below 0 are
                // clamped, so the result passes 1 after expiry.
                double timePassed = duration.TotalMilliseconds - timeRemaining.TotalMilliseconds;
                if(timePassed > 0 ) {
                    return (float)(timePassed / duration.TotalMilliseconds);
                }
                return 0f;
            }
        }

        public override string ToString()
        {
            return TypeHelper.GetStringForSerialisableData(this);
        }

        /// <summary>
        /// Called once the timer is expired.
        /// </summary>
        /// <returns>The state of the timer - <see cref="TimerState"/>.</returns>
        protected abstract TimerState HandleExpiry();

        /// <summary>
        /// Cancel the timer.
        /// </summary>
        public abstract bool Cancel();

        /// <summary>
        /// Create an instance of a <see cref="BaseTimer"/>.
        /// </summary>
        /// <param name="duration">The duration for which to wait before this timer expires.</param>
        protected BaseTimer(TimeSpan duration)
        {
            this.duration = duration;
        }
    }
}
