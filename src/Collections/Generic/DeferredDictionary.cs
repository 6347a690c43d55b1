using System;

namespace Lanvivia.Collections.Generic
{
    /// <summary>
    /// A dictionary whose changes can be held back. Between Acquire and the matching Release
    /// (calls nest), and while a foreach walks the dictionary, its Keys or its Values, Add, Remove,
    /// Clear and the indexer's set are queued and applied, in the order made, when the last
    /// acquisition is released. Reads, walks included, see the dictionary as it was.
    /// </summary>
    public class DeferredDictionary<TKey, TValue> : Dictionary<TKey, TValue>,
        IEnumerable<System.Collections.Generic.KeyValuePair<TKey, TValue>>
    {
        private readonly DeferredChanges changes = new DeferredChanges();

        public DeferredDictionary()
        {
        }

        public void Acquire()
        {
            changes.Acquire();
        }

        /// <summary>
        /// The release that ends the last acquisition applies the queued changes. A queued Add
        /// whose key is present by then throws ArgumentException here, after the other changes
        /// have been applied.
        /// </summary>
        public void Release()
        {
            changes.Release();
        }

        public new TValue this[TKey key]
        {
            get
            {
                return base[key];
            }
            set
            {
                if (changes.IsAcquired)
                {
                    ThrowIfNull(key);
                    changes.Enqueue(() => base[key] = value);
                }
                else
                {
                    base[key] = value;
                }
            }
        }

        /// <summary>
        /// While acquired, a key that is already present is only found when the add is applied,
        /// since a removal queued before it may free the key.
        /// </summary>
        public new void Add(TKey key, TValue value)
        {
            if (changes.IsAcquired)
            {
                ThrowIfNull(key);
                changes.Enqueue(() => base.Add(key, value));
            }
            else
            {
                base.Add(key, value);
            }
        }

        /// <summary>
        /// Returns whether the key is present at the time of the call, as the immediate Remove
        /// would.
        /// </summary>
        public new bool Remove(TKey key)
        {
            if (changes.IsAcquired)
            {
                bool isPresent = ContainsKey(key);
                changes.Enqueue(() => base.Remove(key));
                return isPresent;
            }

            return base.Remove(key);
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

        System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<TKey, TValue>> System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            return GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private protected override void BeginWalk()
        {
            Acquire();
        }

        private protected override void EndWalk()
        {
            Release();
        }

        private static void ThrowIfNull(TKey key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
        }

        public new struct Enumerator : System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<TKey, TValue>>
        {
            private readonly DeferredDictionary<TKey, TValue> dictionary;
            private System.Collections.Generic.Dictionary<TKey, TValue>.Enumerator walk;
            private WalkState state;

            internal Enumerator(DeferredDictionary<TKey, TValue> dictionary)
            {
                this.dictionary = dictionary;
                walk = default(System.Collections.Generic.Dictionary<TKey, TValue>.Enumerator);
                state = WalkState.NotStarted;
            }

            public System.Collections.Generic.KeyValuePair<TKey, TValue> Current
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
                    dictionary.Acquire();
                    state = WalkState.Walking;
                    walk = ((System.Collections.Generic.Dictionary<TKey, TValue>)dictionary).GetEnumerator();
                }

                return state == WalkState.Walking && walk.MoveNext();
            }

            public void Dispose()
            {
                if (state == WalkState.Walking)
                {
                    state = WalkState.Disposed;
                    walk.Dispose();
                    dictionary.Release();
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
