namespace Lanvivia.Collections.Generic
{
    /// <summary>
    /// The base library's List&lt;T&gt;, which is also the project's IEnumerable&lt;T&gt;.
    /// </summary>
    public class List<T> : System.Collections.Generic.List<T>, IEnumerable<T>
    {
        public List()
        {
        }

        public List(System.Collections.Generic.IEnumerable<T> collection) : base(collection)
        {
        }
    }
}
