using System;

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
        private readonly System.Collections.Generic.Queue<Action> pending = new System.Collections.Generic.Queue<Action>();

        public bool IsAcquired
        {
            get { return acquisitions > 0; }
        }

        public void Acquire()
        {
            acquisitions++;
        }

        /// <summary>
        /// The collection stays acquired while the queue is applied, so a change made meanwhile
        /// (by an insert's index function, say) is queued behind the rest.
        /// </summary>
        public void Release()
        {
            if (acquisitions == 0)
            {
                throw new InvalidOperationException("Release was called without a matching Acquire.");
            }

            try
            {
                while (acquisitions == 1 && pending.Count > 0)
                {
                    pending.Dequeue()();
                }
            }
            finally
            {
                acquisitions--;
            }
        }

        /// <summary>
        /// Applies the change now, or queues it while acquired.
        /// </summary>
        public void Apply(Action change)
        {
            if (IsAcquired)
            {
                pending.Enqueue(change);
            }
            else
            {
                change();
            }
        }

        /// <summary>
        /// A walk that holds an acquisition from its first step until it is disposed.
        /// </summary>
        public System.Collections.Generic.IEnumerator<T> Walk<T>(System.Collections.Generic.IEnumerator<T> items)
        {
            Acquire();
            try
            {
                while (items.MoveNext())
                {
                    yield return items.Current;
                }
            }
            finally
            {
                items.Dispose();
                Release();
            }
        }
    }
}
