/*
 * A pair with readonly items that equals another pair only when both items match, with a hash
 * built from the same two items.
 */
namespace Lanvivia
{
    /// <summary>
    /// Two values held together, compared by value.
    /// </summary>
    public class Tuple<T1, T2>
    {
        public readonly T1 item1;
        public readonly T2 item2;

        public Tuple(T1 item1, T2 item2)
        {
            this.item1 = item1;
            this.item2 = item2;
        }

        public override bool Equals(object other)
        {
            var tuple = other as Tuple<T1, T2>;
            // The two-argument Equals is the static object.Equals, so two null items count as
            // equal, and a pair of other type arguments is never equal.
            return tuple != null && Equals(item1, tuple.item1) && Equals(item2, tuple.item2);
        }

        public override int GetHashCode()
        {
            // Null items hash as 0; item hashes 2 and 5 give 2 * 31 + 5 = 67.
            return (item1 == null ? 0 : item1.GetHashCode()) * 31 + (item2 == null ? 0 : item2.GetHashCode());
        }

        public override string ToString()
        {
            return "(" + item1 + ", " + item2 + ")";
        }
    }
}
