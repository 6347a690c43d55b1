/*
 * Adds typed expiry and cancel handlers on top of BaseTimer. TTimer is the concrete timer class
 * itself, so each handler receives that class rather than the base type. On expiry the onExpiry
 * handlers run and the timer reports Finished, and Cancel runs the onCancel handlers and returns
 * true. Repeating timers override HandleExpiry, call this version first so the expiry handler
 * fires, and then decide whether to restart.
 */
using System;
using Object = UnityEngine.Object;

namespace Lanvivia.Timing.Timer
{    
    public class BaseTimer<TTimer> : BaseTimer
        where TTimer : BaseTimer<TTimer>
    {
        protected BaseTimer(TimeSpan duration, Callbacks callbacks)
            : base(duration)
        {
            this.callbacks = callbacks;
        }

        [SerialiseIgnore]
        public Callbacks callbacks {
            get;
            private set;
        }

        protected override TimerState HandleExpiry()
        {
            // The cast works because TTimer is constrained to BaseTimer<TTimer>, so a subclass
            // passes its own type.
            callbacks.HandleExpiry(this as TTimer);
            return TimerState.Finished;
        }

        public override bool Cancel()
        {
            callbacks.HandleCancel(this as TTimer);
            return true;
        }

        public class Callbacks : ITimerCallbacks<TTimer>
        {
            /// <summary>
            /// The constructor is protected, so each timer kind exposes its own nested Callbacks. A
            /// null handler adds nothing to the event.
            /// </summary>
            protected Callbacks(Action<TTimer> onExpiry, Action<TTimer> onCancel = null)
            {
                this.onExpiry += onExpiry;
                this.onCancel += onCancel;
            }

            public event Action<TTimer> onExpiry;
            public event Action<TTimer> onCancel;

            internal void HandleExpiry(TTimer timer)
            {
                // The check is needed because both constructor arguments may be null, which can
                // leave the event with no handlers.
                if (onExpiry != null)
                {
                    onExpiry.Invoke(timer);
                }
            }

            internal void HandleCancel(TTimer timer)
            {
                if (onCancel != null)
                {
                    onCancel.Invoke(timer);
                }
            }
        }
    }
}
