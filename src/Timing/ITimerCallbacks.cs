/*
 * Gives listeners two events, each passing a value of the timer type.
 */
using System;

namespace Lanvivia.Timing
{
    public interface ITimerCallbacks<TTimer>
    {
        event Action<TTimer> onExpiry;
        event Action<TTimer> onCancel;
    }
}
