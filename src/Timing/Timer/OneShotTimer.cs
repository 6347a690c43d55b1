/*
 * Fires its expiry handler once and then finishes, using the base expiry and cancel behaviour
 * unchanged. Its Callbacks only add a public constructor.
 */
using System;

namespace Lanvivia.Timing.Timer
{    
    public class OneShotTimer : BaseTimer<OneShotTimer>
    {
        public OneShotTimer(TimeSpan duration, Callbacks callbacks)
            : base(duration, callbacks)
        {}

        new public class Callbacks : BaseTimer<OneShotTimer>.Callbacks
        {
            public Callbacks(
                Action<OneShotTimer> onExpiry,
                Action<OneShotTimer> onCancel = null)
                : base(onExpiry, onCancel)
            {}
        }
    }
}
