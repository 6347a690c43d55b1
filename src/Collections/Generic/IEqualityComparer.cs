namespace Lanvivia.Collections.Generic
{
    /// <summary>
    /// The base library's equality comparer under the project's namespace (Lanvivia.Linq's Except
    /// takes one and hands it to System.Linq).
    /// </summary>
    public interface IEqualityComparer<in T> : System.Collections.Generic.IEqualityComparer<T>
    {
    }
}
