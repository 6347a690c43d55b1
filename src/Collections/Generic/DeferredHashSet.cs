namespace Lanvivia.Collections.Generic
{
    /// <summary>
    /// A set whose changes can be held back. Between Acquire and the matching Release (calls
    /// nest), and while a foreach walks the set, Add and Remove are queued and applied, in the
    /// order made, when the last acquisition is released. Reads see the set as it was.
    /// </summary>
    public class DeferredHashSet<T> : HashSet<T>, IEnumerable<T>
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
        /// Returns whether the item is absent at the time of the call.
        /// </summary>
        public new bool Add(T item)
        {
            bool isAbsent = !Contains(item);
            changes.Apply(() => base.Add(item));
            return isAbsent;
        }

        /// <summary>
        /// Returns whether the item is present at the time of the call.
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
