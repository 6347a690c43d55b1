namespace Lanvivia.Collections.Generic
{
    /// <summary>
    /// The base library's read-only dictionary that is also the project's IEnumerable of its
    /// entries. Keys and Values are hidden by the project's IEnumerable, so they can be passed on
    /// as one.
    /// </summary>
    public interface IReadOnlyDictionary<TKey, TValue> : System.Collections.Generic.IReadOnlyDictionary<TKey, TValue>, IEnumerable<System.Collections.Generic.KeyValuePair<TKey, TValue>>
    {
        new IEnumerable<TKey> Keys { get; }

        new IEnumerable<TValue> Values { get; }
    }
}
