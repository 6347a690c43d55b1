using System;

namespace Lanvivia.Collections.Generic
{
    /// <summary>
    /// Presents any base-library sequence (an array, a System.Linq query) as the project's
    /// IEnumerable&lt;T&gt;. Nothing is copied: each walk walks the wrapped sequence again.
    /// </summary>
    public class EnumerableWrapper<T> : IEnumerable<T>
    {
        private readonly System.Collections.Generic.IEnumerable<T> source;

        public EnumerableWrapper(System.Collections.Generic.IEnumerable<T> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            this.source = source;
        }

        public System.Collections.Generic.IEnumerator<T> GetEnumerator()
        {
            return source.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return source.GetEnumerator();
        }
    }
}
