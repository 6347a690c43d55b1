namespace Lanvivia.Collections.Generic
{
    /// <summary>
    /// The base library's Dictionary&lt;TKey, TValue&gt;, which is also the project's
    /// IReadOnlyDictionary; its Keys and Values are the project's IEnumerable.
    /// </summary>
    public class Dictionary<TKey, TValue> : System.Collections.Generic.Dictionary<TKey, TValue>, IReadOnlyDictionary<TKey, TValue>
    {
        public Dictionary()
        {
        }

        public Dictionary(int capacity) : base(capacity)
        {
        }

        public new IEnumerable<TKey> Keys
        {
            get { return new EnumerableWrapper<TKey>(base.Keys); }
        }

        public new IEnumerable<TValue> Values
        {
            get { return new EnumerableWrapper<TValue>(base.Values); }
        }
    }
}
