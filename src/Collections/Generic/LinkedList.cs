namespace Lanvivia.Collections.Generic
{
    /// <summary>
    /// The base library's LinkedList&lt;T&gt;, which is also the project's IEnumerable&lt;T&gt;. Its
    /// nodes are the base library's LinkedListNode&lt;T&gt;, which is sealed and so has no project
    /// counterpart.
    /// </summary>
    public class LinkedList<T> : System.Collections.Generic.LinkedList<T>, IEnumerable<T>
    {
        public LinkedList()
        {
        }
    }
}
