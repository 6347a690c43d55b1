using System;

namespace Lanvivia.Collections.Generic
{
    /// <summary>
    /// The base library's Dictionary&lt;TKey, TValue&gt;, which is also the project's
    /// IEnumerable and IReadOnlyDictionary. Keys and Values are hidden by views of the same shape
    /// as the base library's (Count, CopyTo, a struct enumerator, ICollection&lt;T&gt;) that are also
    /// the project's IEnumerable&lt;T&gt;, so they can be returned as one.
    /// </summary>
    public class Dictionary<TKey, TValue> : System.Collections.Generic.Dictionary<TKey, TValue>,
        IEnumerable<System.Collections.Generic.KeyValuePair<TKey, TValue>>,
        IReadOnlyDictionary<TKey, TValue>
    {
        private KeyCollection keys;
        private ValueCollection values;

        public Dictionary()
        {
        }

        public Dictionary(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// A live view: it reflects later changes to the dictionary.
        /// </summary>
        public new KeyCollection Keys
        {
            get
            {
                if (keys == null)
                {
                    keys = new KeyCollection(this);
                }
                return keys;
            }
        }

        /// <summary>
        /// A live view: it reflects later changes to the dictionary.
        /// </summary>
        public new ValueCollection Values
        {
            get
            {
                if (values == null)
                {
                    values = new ValueCollection(this);
                }
                return values;
            }
        }

        IEnumerable<TKey> IReadOnlyDictionary<TKey, TValue>.Keys
        {
            get { return Keys; }
        }

        IEnumerable<TValue> IReadOnlyDictionary<TKey, TValue>.Values
        {
            get { return Values; }
        }

        /// <summary>
        /// Called when a walk over Keys or Values takes its first step and when it is disposed.
        /// Nothing happens here; DeferredDictionary counts the walk as an acquisition.
        /// </summary>
        private protected virtual void BeginWalk()
        {
        }

        private protected virtual void EndWalk()
        {
        }

        private System.Collections.Generic.Dictionary<TKey, TValue>.KeyCollection BaseKeys
        {
            get { return base.Keys; }
        }

        private System.Collections.Generic.Dictionary<TKey, TValue>.ValueCollection BaseValues
        {
            get { return base.Values; }
        }

        public new sealed class KeyCollection : IEnumerable<TKey>, System.Collections.Generic.ICollection<TKey>, System.Collections.Generic.IReadOnlyCollection<TKey>
        {
            private readonly Dictionary<TKey, TValue> dictionary;

            internal KeyCollection(Dictionary<TKey, TValue> dictionary)
            {
                this.dictionary = dictionary;
            }

            public int Count
            {
                get { return dictionary.Count; }
            }

            public bool Contains(TKey key)
            {
                return dictionary.ContainsKey(key);
            }

            public void CopyTo(TKey[] array, int index)
            {
                dictionary.BaseKeys.CopyTo(array, index);
            }

            public Enumerator GetEnumerator()
            {
                return new Enumerator(dictionary);
            }

            System.Collections.Generic.IEnumerator<TKey> System.Collections.Generic.IEnumerable<TKey>.GetEnumerator()
            {
                return GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            bool System.Collections.Generic.ICollection<TKey>.IsReadOnly
            {
                get { return true; }
            }

            void System.Collections.Generic.ICollection<TKey>.Add(TKey item)
            {
                throw new NotSupportedException("The keys of a dictionary cannot be changed through its Keys.");
            }

            bool System.Collections.Generic.ICollection<TKey>.Remove(TKey item)
            {
                throw new NotSupportedException("The keys of a dictionary cannot be changed through its Keys.");
            }

            void System.Collections.Generic.ICollection<TKey>.Clear()
            {
                throw new NotSupportedException("The keys of a dictionary cannot be changed through its Keys.");
            }

            public struct Enumerator : System.Collections.Generic.IEnumerator<TKey>
            {
                private readonly Dictionary<TKey, TValue> dictionary;
                private System.Collections.Generic.Dictionary<TKey, TValue>.KeyCollection.Enumerator walk;
                private WalkState state;

                internal Enumerator(Dictionary<TKey, TValue> dictionary)
                {
                    this.dictionary = dictionary;
                    walk = default(System.Collections.Generic.Dictionary<TKey, TValue>.KeyCollection.Enumerator);
                    state = WalkState.NotStarted;
                }

                public TKey Current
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
                        dictionary.BeginWalk();
                        state = WalkState.Walking;
                        walk = dictionary.BaseKeys.GetEnumerator();
                    }

                    return state == WalkState.Walking && walk.MoveNext();
                }

                public void Dispose()
                {
                    if (state == WalkState.Walking)
                    {
                        state = WalkState.Disposed;
                        walk.Dispose();
                        dictionary.EndWalk();
                    }
                    state = WalkState.Disposed;
                }

                void System.Collections.IEnumerator.Reset()
                {
                    throw new NotSupportedException();
                }
            }
        }

        public new sealed class ValueCollection : IEnumerable<TValue>, System.Collections.Generic.ICollection<TValue>, System.Collections.Generic.IReadOnlyCollection<TValue>
        {
            private readonly Dictionary<TKey, TValue> dictionary;

            internal ValueCollection(Dictionary<TKey, TValue> dictionary)
            {
                this.dictionary = dictionary;
            }

            public int Count
            {
                get { return dictionary.Count; }
            }

            public void CopyTo(TValue[] array, int index)
            {
                dictionary.BaseValues.CopyTo(array, index);
            }

            public Enumerator GetEnumerator()
            {
                return new Enumerator(dictionary);
            }

            System.Collections.Generic.IEnumerator<TValue> System.Collections.Generic.IEnumerable<TValue>.GetEnumerator()
            {
                return GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            bool System.Collections.Generic.ICollection<TValue>.IsReadOnly
            {
                get { return true; }
            }

            bool System.Collections.Generic.ICollection<TValue>.Contains(TValue item)
            {
                return dictionary.ContainsValue(item);
            }

            void System.Collections.Generic.ICollection<TValue>.Add(TValue item)
            {
                throw new NotSupportedException("The values of a dictionary cannot be changed through its Values.");
            }

            bool System.Collections.Generic.ICollection<TValue>.Remove(TValue item)
            {
                throw new NotSupportedException("The values of a dictionary cannot be changed through its Values.");
            }

            void System.Collections.Generic.ICollection<TValue>.Clear()
            {
                throw new NotSupportedException("The values of a dictionary cannot be changed through its Values.");
            }

            public struct Enumerator : System.Collections.Generic.IEnumerator<TValue>
            {
                private readonly Dictionary<TKey, TValue> dictionary;
                private System.Collections.Generic.Dictionary<TKey, TValue>.ValueCollection.Enumerator walk;
                private WalkState state;

                internal Enumerator(Dictionary<TKey, TValue> dictionary)
                {
                    this.dictionary = dictionary;
                    walk = default(System.Collections.Generic.Dictionary<TKey, TValue>.ValueCollection.Enumerator);
                    state = WalkState.NotStarted;
                }

                public TValue Current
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
                        dictionary.BeginWalk();
                        state = WalkState.Walking;
                        walk = dictionary.BaseValues.GetEnumerator();
                    }

                    return state == WalkState.Walking && walk.MoveNext();
                }

                public void Dispose()
                {
                    if (state == WalkState.Walking)
                    {
                        state = WalkState.Disposed;
                        walk.Dispose();
                        dictionary.EndWalk();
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
}
