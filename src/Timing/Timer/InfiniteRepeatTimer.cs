/*
 * Never finishes on its own. Each expiry fires the expiry handler and moves the window forward by
 * one duration from the previous expiry time, so the timer only stops when it is cancelled.
 */
using System;

namespace Lanvivia.Timing.Timer
{    
    public class InfiniteRepeatTimer : BaseTimer<InfiniteRepeatTimer>
    {
        public InfiniteRepeatTimer(TimeSpan duration, Callbacks callbacks)
            : base(duration, callbacks)
        {}

        protected override TimerState HandleExpiry()
        {
            base.HandleExpiry();

            startTime = expiryTime;
            expiryTime = expiryTime.Add(duration);
            return TimerState.Restarting;
        }

        new public class Callbacks : BaseTimer<InfiniteRepeatTimer>.Callbacks
        {
            public Callbacks(
                Action<InfiniteRepeatTimer> onExpiry,
                Action<InfiniteRepeatTimer> onCancel = null)
                : base(onExpiry, onCancel)
            {}
        }
    }
}
