using System;

using Lanvivia.Collections.Generic;
using Lanvivia.Timing.Timer;

namespace Lanvivia.Timing
{
    public class TimingManager : Manager
    {
        public class DebugInfo
        {
            private TimingManager owner;
            public DebugInfo( TimingManager owner )
            {
                this.owner = owner;
            }

            public int maxTimers
            {
                get
                {
                    return owner.maxTimers;
                }
            }

            public int totalTimers
            {
                get
                {
                    return owner.totalTimers;
                }
            }

            public IEnumerable<ITimer> timersByExpiryTime
            {
                get
                {
                    return owner.timersByExpiryTime;
                }
            }
        }

        private BaseTimer.Manipulator manipulator;
        /// <summary>
        /// Kept sorted by expiry time, earliest first.
        /// </summary>
        private DeferredList<ITimer> timersByExpiryTime;

        /* For debugging */
        private int maxTimers;
        /// <summary>
        /// Counts every insertion, including each restart.
        /// </summary>
        private int totalTimers;

        public override void Awake()
        {
            base.Awake();

            timersByExpiryTime = new DeferredList<ITimer>();

            manipulator = new BaseTimer.Manipulator();
        }

        /// <summary>
        /// Unity method.
        /// 
        /// This is an unreliable way of monitoring timers, it will miss expiry if the updates are very slow.
        /// </summary>
        protected void Update()
        {
            MonotonicTime now = MonotonicTime.now;

            UpdateTimers(now);
        }

        private int CalculateInsertionIndex( List<ITimer> list, ITimer timer)
        {
            // A negative result is the complement of the insertion point. Equal expiry times
            // return the matching index, so ties have no fixed order.
            int index = this.timersByExpiryTime.BinarySearch(timer, compareTimersByExpiryTimeEarliestFirst);

            if (index >= 0) return index; // Found index exactly

            return ~index;
        }

        /// <summary>
        /// Insert the timer into the list in the correct place (the index at which
        /// after insertion the timers will be ordered by expiry earliest first).
        /// </summary>
        private void InsertTimer(ITimer timer)
        {
            this.timersByExpiryTime.Insert(timer, CalculateInsertionIndex);

            // maxTimers keeps the largest list length seen.
            if (maxTimers < this.timersByExpiryTime.Count)
            {
                maxTimers = this.timersByExpiryTime.Count;
            }
            totalTimers++;
        }

        private bool RemoveTimer(ITimer timer)
        {
            return this.timersByExpiryTime.Remove(timer);
        }

        public void StartTimer<TTimer>(TTimer timer) where TTimer : BaseTimer<TTimer>
        {
            // Start sets expiryTime, and insertion needs it to find the position.
            manipulator.StartTimer(timer);
            this.InsertTimer(timer);

            // Store the callback so that the timers are unregistered if they cancel early
            timer.callbacks.onCancel += this.UnregisterTimer<TTimer>;
        }

        private void UnregisterTimer<TTimer>(TTimer timer) where TTimer : ITimer
        {
            this.RemoveTimer(timer);
        }

        struct CompareTimersByExpiryTimeEarliestFirst : System.Collections.Generic.IComparer<ITimer>
        {
            public int Compare( ITimer timer1, ITimer timer2 )
            {
                MonotonicTime expiryTime1 = timer1.expiryTime;
                MonotonicTime expiryTime2 = timer2.expiryTime;

                return expiryTime1.CompareTo(expiryTime2);
            }
        }

        private CompareTimersByExpiryTimeEarliestFirst compareTimersByExpiryTimeEarliestFirst = new CompareTimersByExpiryTimeEarliestFirst();

        /// <summary>
        /// Check whether the timer has expired and handle the expiry appropriately,
        /// re-sorting timers that restart.
        /// </summary>
        /// <param name="currentTime">The time to check the timer's expiry against.</param>
        /// <param name="timer">The timer to check.</param>
        private void CheckForTimerExpiry( MonotonicTime currentTime, BaseTimer timer )
        {
            MonotonicTime expiryTime = timer.expiryTime;

            if (currentTime >= expiryTime)
            {
                TimerState result;
                while (true)
                {
                    result = manipulator.HandleTimerExpiry(timer);
                    if (result == TimerState.Finished)
                    {
                        this.RemoveTimer(timer);
                        return;
                    }
                    else if (result == TimerState.Restarting)
                    {
                        /* The timer can restart an arbitrary number of 
                         * times - do this until the timer is finished.
                         */

                        // A timer cancelled by its own callback is no longer listed, and stays out.
                        if (!this.RemoveTimer(timer))
                        {
                            return;
                        }
                        // Removing and then reinserting re-sorts the timer by its new expiry.
                        this.InsertTimer(timer);
                        expiryTime = timer.expiryTime;

                        // If the new expiry has already passed, the loop handles the timer again,
                        // so every missed period is caught up in one call.
                        if (currentTime < expiryTime)
                        {
                            return;
                        }
                    }
                    else
                    {
                        // Only Finished or Restarting is valid after expiry.
                        throw new InvalidOperationException("Timer cannot be in this state once it's expired. state=" + result);
                    }
                }
            }
        }

        /// <summary>
        /// Update the timers at the given <paramref name="currentTime"/>.
        /// 
        /// This is typically called once per Unity's Update, but this is somewhat unreliable
        /// </summary>
        /// <param name="currentTime">The frame's time used to update the timers with</param>
        private void UpdateTimers( MonotonicTime currentTime )
        {
            // The walk is over a copy, so that a cancel made by a callback takes effect at once. A
            // timer that is not due does not end the scan: an update-dependent timer's expiry moves
            // while it is paused, so a later timer can be due after it.
            foreach (ITimer timer in timersByExpiryTime.ToArray())
            {
                // A timer cancelled by an earlier timer's callback is no longer listed.
                if (timersByExpiryTime.Contains(timer))
                {
                    CheckForTimerExpiry(currentTime, (BaseTimer)timer);
                }
            }
        }
    }
}
