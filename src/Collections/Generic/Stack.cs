namespace Lanvivia.Collections.Generic
{
    /// <summary>
    /// The base library's Stack&lt;T&gt;, which is also the project's IEnumerable&lt;T&gt;.
    /// </summary>
    public class Stack<T> : System.Collections.Generic.Stack<T>, IEnumerable<T>
    {
        public Stack()
        {
        }
    }
}
