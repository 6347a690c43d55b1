/*
 * Fires its expiry handler once per period and restarts itself numRepeats times, then finishes and
 * runs the completion handler. Each restart moves the window forward by one duration from the
 * previous expiry time.
 */
using System;

namespace Lanvivia.Timing.Timer
{    
    public class FiniteRepeatTimer : BaseTimer<FiniteRepeatTimer>
    {
        public FiniteRepeatTimer(TimeSpan duration, int numRepeats, Callbacks callbacks)
            : base(duration, callbacks)
        {
            this.numRepeats = numRepeats;
            this.repeatsRemaining = numRepeats;
        }

        public int numRepeats {
            get;
            private set;
        }
        public int repeatsRemaining {
            get;
            private set;
        }

        protected override TimerState HandleExpiry()
        {
            base.HandleExpiry();

            // With numRepeats 2, expiry happens three times. The first two take repeatsRemaining
            // from 2 to 1 to 0 and restart, and the third finds 0, runs onComplete and finishes. A
            // negative count behaves like 0.
            if (repeatsRemaining > 0)
            {
                repeatsRemaining--;
                // The next period starts at the old expiry time, not the current time, so late
                // processing does not push later periods back.
                startTime = expiryTime;
                expiryTime = expiryTime.Add(duration);
                return TimerState.Restarting;
            }
            else
            {
                (callbacks as Callbacks).HandleComplete(this);
                return TimerState.Finished;
            }
        }

        /// <summary>
        /// Hides the base Callbacks with a version that adds onComplete. The constructor only
        /// accepts this type, which is what lets HandleExpiry cast to it.
        /// </summary>
        new public class Callbacks : BaseTimer<FiniteRepeatTimer>.Callbacks
        {
            public Callbacks(
                Action<FiniteRepeatTimer> onExpiry,
                Action<FiniteRepeatTimer> onComplete = null,
                Action<FiniteRepeatTimer> onCancel = null)
                : base(onExpiry, onCancel)
            {
                this.onComplete += onComplete;
            }

            public event Action<FiniteRepeatTimer> onComplete;

            internal void HandleComplete(FiniteRepeatTimer timer)
            {
                if (onComplete != null)
                {
                    onComplete.Invoke(timer);
                }
            }
        }
    }
}
