using System;

namespace Lanvivia.Collections.Generic
{
    /// <summary>
    /// A list whose changes can be held back. Between Acquire and the matching Release (calls
    /// nest), and while a foreach walks the list, Add, Insert, Remove, RemoveAt, Clear and the
    /// indexer's set are queued and applied, in the order made, when the last acquisition is
    /// released. Reads, walks included, see the list as it was.
    /// </summary>
    public class DeferredList<T> : List<T>, IEnumerable<T>
    {
        private readonly DeferredChanges changes = new DeferredChanges();

        public DeferredList()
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

        public new T this[int index]
        {
            get
            {
                return base[index];
            }
            set
            {
                if (changes.IsAcquired)
                {
                    changes.Enqueue(() => base[index] = value);
                }
                else
                {
                    base[index] = value;
                }
            }
        }

        public new void Add(T item)
        {
            if (changes.IsAcquired)
            {
                changes.Enqueue(() => base.Add(item));
            }
            else
            {
                base.Add(item);
            }
        }

        public new void Insert(int index, T item)
        {
            if (changes.IsAcquired)
            {
                changes.Enqueue(() => base.Insert(index, item));
            }
            else
            {
                base.Insert(index, item);
            }
        }

        /// <summary>
        /// Inserts at the index that indexFunction gives for this list and the item. The function
        /// runs when the insert is applied, so it sees every change queued before it.
        /// </summary>
        public void Insert(T item, Func<List<T>, T, int> indexFunction)
        {
            if (indexFunction == null)
            {
                throw new ArgumentNullException("indexFunction");
            }

            if (changes.IsAcquired)
            {
                changes.Enqueue(() => base.Insert(indexFunction(this, item), item));
            }
            else
            {
                base.Insert(indexFunction(this, item), item);
            }
        }

        /// <summary>
        /// Removes the first occurrence of the item. Returns whether the item is in the list at
        /// the time of the call, as the immediate Remove would.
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

        public new void RemoveAt(int index)
        {
            if (changes.IsAcquired)
            {
                changes.Enqueue(() => base.RemoveAt(index));
            }
            else
            {
                base.RemoveAt(index);
            }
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
            private readonly DeferredList<T> list;
            private System.Collections.Generic.List<T>.Enumerator walk;
            private WalkState state;

            internal Enumerator(DeferredList<T> list)
            {
                this.list = list;
                walk = default(System.Collections.Generic.List<T>.Enumerator);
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
                    list.Acquire();
                    state = WalkState.Walking;
                    walk = ((System.Collections.Generic.List<T>)list).GetEnumerator();
                }

                return state == WalkState.Walking && walk.MoveNext();
            }

            public void Dispose()
            {
                if (state == WalkState.Walking)
                {
                    state = WalkState.Disposed;
                    walk.Dispose();
                    list.Release();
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
