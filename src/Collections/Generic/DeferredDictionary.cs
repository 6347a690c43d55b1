using System.Collections.Generic;

namespace Lanvivia.Collections.Generic
{
    /// <summary>
    /// A dictionary whose changes can be held back. Between Acquire and the matching Release
    /// (calls nest), and while a foreach walks the dictionary, Add, Remove and the indexer's set
    /// are queued and applied, in the order made, when the last acquisition is released. Reads see
    /// the dictionary as it was.
    /// </summary>
    public class DeferredDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private readonly DeferredChanges changes = new DeferredChanges();

        public void Acquire()
        {
            changes.Acquire();
        }

        public void Release()
        {
            changes.Release();
        }

        public new TValue this[TKey key]
        {
            get { return base[key]; }
            set { changes.Apply(() => base[key] = value); }
        }

        public new void Add(TKey key, TValue value)
        {
            changes.Apply(() => base.Add(key, value));
        }

        /// <summary>
        /// Returns whether the key is present at the time of the call.
        /// </summary>
        public new bool Remove(TKey key)
        {
            bool isPresent = ContainsKey(key);
            changes.Apply(() => base.Remove(key));
            return isPresent;
        }

        public new System.Collections.Generic.IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return changes.Walk(base.GetEnumerator());
        }

        System.Collections.Generic.IEnumerator<KeyValuePair<TKey, TValue>> System.Collections.Generic.IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            return GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
