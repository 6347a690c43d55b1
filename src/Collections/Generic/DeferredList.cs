using System;

namespace Lanvivia.Collections.Generic
{
    /// <summary>
    /// A list whose changes can be held back. Between Acquire and the matching Release (calls
    /// nest), and while a foreach walks the list, Insert and Remove are queued and applied, in the
    /// order made, when the last acquisition is released. Reads see the list as it was.
    /// </summary>
    public class DeferredList<T> : List<T>, IEnumerable<T>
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

        /// <summary>
        /// Inserts at the index that indexFunction gives for this list and the item. The function
        /// runs when the insert is applied, so it sees every change queued before it.
        /// </summary>
        public void Insert(T item, Func<List<T>, T, int> indexFunction)
        {
            changes.Apply(() => base.Insert(indexFunction(this, item), item));
        }

        /// <summary>
        /// Returns whether the item is in the list at the time of the call.
        /// </summary>
        public new bool Remove(T item)
        {
            bool isPresent = Contains(item);
            changes.Apply(() => base.Remove(item));
            return isPresent;
        }

        public new System.Collections.Generic.IEnumerator<T> GetEnumerator()
        {
            return changes.Walk(base.GetEnumerator());
        }

        System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator()
        {
            return GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
