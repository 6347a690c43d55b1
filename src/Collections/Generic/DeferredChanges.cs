using System;
using System.Runtime.ExceptionServices;

namespace Lanvivia.Collections.Generic
{
    /// <summary>
    /// The acquisition count and queued changes of one deferred collection. While acquired,
    /// changes are queued; the Release that ends the last acquisition applies them in the order
    /// they were made.
    /// </summary>
    internal sealed class DeferredChanges
    {
        private int acquisitions;
        private System.Collections.Generic.Queue<Action> pending;

        public bool IsAcquired
        {
            get { return acquisitions > 0; }
        }

        public void Acquire()
        {
            acquisitions++;
        }

        /// <summary>
        /// Throws InvalidOperationException without a matching Acquire. A queued change that
        /// throws when applied (Add with a key that is present by then, for example) does not
        /// stop the ones after it; the first such exception is rethrown once all have been tried.
        /// </summary>
        public void Release()
        {
            if (acquisitions == 0)
            {
                throw new InvalidOperationException("Release was called without a matching Acquire.");
            }

            if (acquisitions > 1 || pending == null || pending.Count == 0)
            {
                acquisitions--;
                return;
            }

            // The collection stays acquired while the queue is applied, so a change made meanwhile
            // (by an insert's index function, say) is queued behind the rest, and a walk started
            // meanwhile does not apply the queue from inside it.
            ExceptionDispatchInfo firstFailure = null;
            try
            {
                while (pending.Count > 0)
                {
                    Action change = pending.Dequeue();
                    try
                    {
                        change();
                    }
                    catch (Exception exception)
                    {
                        if (firstFailure == null)
                        {
                            firstFailure = ExceptionDispatchInfo.Capture(exception);
                        }
                    }
                }
            }
            finally
            {
                acquisitions--;
            }

            if (firstFailure != null)
            {
                firstFailure.Throw();
            }
        }

        public void Enqueue(Action change)
        {
            if (pending == null)
            {
                pending = new System.Collections.Generic.Queue<Action>();
            }
            pending.Enqueue(change);
        }
    }
}
