using System;

namespace Lanvivia.Collections.Generic
{
    /// <summary>
    /// A set whose changes can be held back. Between Acquire and the matching Release (calls
    /// nest), and while a foreach walks the set, Add, Remove and Clear are queued and applied, in
    /// the order made, when the last acquisition is released. Reads, walks included, see the set
    /// as it was.
    /// </summary>
    public class DeferredHashSet<T> : HashSet<T>, IEnumerable<T>
    {
        private readonly DeferredChanges changes = new DeferredChanges();

        public DeferredHashSet()
        {
        }

        public void Acquire()
        {
            changes.Acquire();
        }

        /// <summary>
        /// The release that ends the last acquisition applies the queued changes.
        /// </summary>
        public void Release()
        {
            changes.Release();
        }

        /// <summary>
        /// Returns whether the item is absent at the time of the call, as the immediate Add would.
        /// </summary>
        public new bool Add(T item)
        {
            if (changes.IsAcquired)
            {
                bool isAbsent = !Contains(item);
                changes.Enqueue(() => base.Add(item));
                return isAbsent;
            }

            return base.Add(item);
        }

        /// <summary>
        /// Returns whether the item is present at the time of the call, as the immediate Remove
        /// would.
        /// </summary>
        public new bool Remove(T item)
        {
            if (changes.IsAcquired)
            {
                bool isPresent = Contains(item);
                changes.Enqueue(() => base.Remove(item));
                return isPresent;
            }

            return base.Remove(item);
        }

        public new void Clear()
        {
            if (changes.IsAcquired)
            {
                changes.Enqueue(() => base.Clear());
            }
            else
            {
                base.Clear();
            }
        }

        /// <summary>
        /// The walk holds an acquisition from its first MoveNext until it is disposed.
        /// </summary>
        public new Enumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator()
        {
            return GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public new struct Enumerator : System.Collections.Generic.IEnumerator<T>
        {
            private readonly DeferredHashSet<T> set;
            private System.Collections.Generic.HashSet<T>.Enumerator walk;
            private WalkState state;

            internal Enumerator(DeferredHashSet<T> set)
            {
                this.set = set;
                walk = default(System.Collections.Generic.HashSet<T>.Enumerator);
                state = WalkState.NotStarted;
            }

            public T Current
            {
                get { return walk.Current; }
            }

            object System.Collections.IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                if (state == WalkState.NotStarted)
                {
                    set.Acquire();
                    state = WalkState.Walking;
                    walk = ((System.Collections.Generic.HashSet<T>)set).GetEnumerator();
                }

                return state == WalkState.Walking && walk.MoveNext();
            }

            public void Dispose()
            {
                if (state == WalkState.Walking)
                {
                    state = WalkState.Disposed;
                    walk.Dispose();
                    set.Release();
                }
                state = WalkState.Disposed;
            }

            void System.Collections.IEnumerator.Reset()
            {
                throw new NotSupportedException();
            }
        }
    }
}
