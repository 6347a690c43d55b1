namespace Lanvivia.Collections.Generic
{
    /// <summary>
    /// The base library's HashSet&lt;T&gt;, which is also the project's IEnumerable&lt;T&gt;.
    /// </summary>
    public class HashSet<T> : System.Collections.Generic.HashSet<T>, IEnumerable<T>
    {
        public HashSet()
        {
        }
    }
}
