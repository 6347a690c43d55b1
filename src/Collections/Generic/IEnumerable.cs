namespace Lanvivia.Collections.Generic
{
    /// <summary>
    /// The project's enumerable type. It adds nothing to the base library's IEnumerable&lt;T&gt;, so
    /// anything of this type can be passed wherever the base library's is expected (System.Linq,
    /// the engine); it lets the Lanvivia.Linq overloads be the closer match for the project's
    /// collections. A base-library sequence becomes one through EnumerableWrapper&lt;T&gt;.
    /// </summary>
    public interface IEnumerable<out T> : System.Collections.Generic.IEnumerable<T>
    {
    }
}
