/*
 * Times against Unity's Time.time, so the timer follows game time and can be paused. When not
 * paused, remaining time is recomputed from the start time, the duration and the total time spent
 * paused. While paused, a snapshot taken at the pause is returned instead. expiryTime is derived
 * on every read by adding the remaining time to MonotonicTime.now.
 */
using System;
using UnityEngine;

namespace Lanvivia.Timing.Timer
{    
    public class UpdateDependentTimer : BaseTimer<UpdateDependentTimer>
    {
        protected double timeStarted;

        private TimeSpan timeRemainingOnPause;
        private double timeOnPause;
        private double totalTimePaused;

        public UpdateDependentTimer(TimeSpan duration, Callbacks callbacks)
            : base(duration, callbacks)
        {
            timeStarted = Time.time;
        }

        public bool IsPaused { get; private set; }

        public override TimeSpan timeRemaining
        {
            get
            {
                if (IsPaused)
                {
                    return timeRemainingOnPause;
                }
                else
                {
                    // Example: started at 10s with a 5s duration and 3s paused in total, expiry
                    // falls at 18s of Time.time, so at 16s the remaining time is 2s. After expiry
                    // the value becomes negative.
                    double totalTime = timeStarted + totalTimePaused + duration.TotalSeconds;
                    double timeTillExpiryInSeconds = totalTime - Time.time;
                    return TimeSpan.FromSeconds(timeTillExpiryInSeconds);
                }
            }
        }

        public override MonotonicTime expiryTime
        {
            get { return MonotonicTime.now.Add(timeRemaining); }
            protected set { base.expiryTime = value; }
        }

        public void PauseTimer(bool pause)
        {
            // Repeated calls with the same state are ignored, so a second pause cannot overwrite
            // the snapshot or the pause start time.
            if (pause == IsPaused)
            {
                return;
            }

            if (pause == true)
            {
                timeRemainingOnPause = timeRemaining;
                timeOnPause = Time.time;
            }
            else
            {
                // Paused time is only added up when the timer resumes. This is why the unpaused
                // getter is correct once IsPaused has been cleared.
                totalTimePaused += Time.time - timeOnPause;
            }

            IsPaused = pause;
        }

        new public class Callbacks : BaseTimer<UpdateDependentTimer>.Callbacks
        {
            public Callbacks(
                Action<UpdateDependentTimer> onExpiry,
                Action<UpdateDependentTimer> onCancel = null)
                :base(onExpiry, onCancel)
            {}
        }
    }
}
