/*
 * Adapts System.Linq so that query chains over both the System and the Lanvivia sequence types
 * stay within Lanvivia types. Operators with a single result hand back the System.Linq result
 * unchanged, while operators that yield a sequence wrap it before returning. ToList, ToDictionary
 * and Cast do not call System.Linq at all; each fills a new Lanvivia collection in a foreach loop,
 * so they walk the whole source during the call. Among these overloads, Min and Max have int and
 * float forms only for the Lanvivia type, so a System sequence of numbers can only match the
 * generic TSource forms.
 */
using Lanvivia.Collections.Generic;

namespace Lanvivia.Linq
{
	/// <summary>
	/// Extension methods over both the System and the Lanvivia enumerable types. Each forwards to
	/// System.Linq.Enumerable, and sequence results come back as EnumerableWrapper, so chained
	/// queries keep the Lanvivia IEnumerable type. The Lanvivia overloads are the closer match for
	/// Lanvivia collections, so calls on those bind to them.
	/// </summary>
	public static class Enumerable
	{
		/// <summary>
		/// System.Linq indexes a list source directly and walks any other source from the start. It
		/// throws ArgumentOutOfRangeException when index is negative or not less than the element
		/// count. The binary search in this namespace calls this overload once per probe, so on a
		/// source that is not a list each probe costs a walk from the start.
		/// </summary>
		public static TSource ElementAt<TSource>(this System.Collections.Generic.IEnumerable<TSource> source, int index)
		{
			return System.Linq.Enumerable.ElementAt(source, index);
		}

		public static TSource ElementAt<TSource>(this Lanvivia.Collections.Generic.IEnumerable<TSource> source, int index)
		{
			return System.Linq.Enumerable.ElementAt(source, index);
		}

		/// <summary>
		/// Enumeration stops at the first element the predicate accepts. An empty source gives
		/// false without the predicate ever being called.
		/// </summary>
		public static bool Any<TSource>(this System.Collections.Generic.IEnumerable<TSource> source, System.Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.Any(source, predicate);
		}

		public static bool Any<TSource>(this Lanvivia.Collections.Generic.IEnumerable<TSource> source, System.Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.Any(source, predicate);
		}

		/// <summary>
		/// When the source is a collection its own count is used; otherwise the whole source is
		/// enumerated once.
		/// </summary>
		public static int Count<TSource>(this System.Collections.Generic.IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.Count(source);
		}

		public static int Count<TSource>(this Lanvivia.Collections.Generic.IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.Count(source);
		}

		/// <summary>
		/// Compares with EqualityComparer&lt;TSource&gt;.Default and yields each distinct value
		/// once. Example: 3, 1, 3, 2, 1 yields three values.
		/// </summary>
		public static Lanvivia.Collections.Generic.IEnumerable<TSource> Distinct<TSource>(this System.Collections.Generic.IEnumerable<TSource> source)
		{
			return new EnumerableWrapper<TSource>(System.Linq.Enumerable.Distinct(source));
		}

		public static Lanvivia.Collections.Generic.IEnumerable<TSource> Distinct<TSource>(this Lanvivia.Collections.Generic.IEnumerable<TSource> source)
		{
			return new EnumerableWrapper<TSource>(System.Linq.Enumerable.Distinct(source));
		}

		/// <summary>
		/// In the non-nullable float and int overloads an empty source throws
		/// InvalidOperationException.
		/// </summary>
		public static float Max(this Lanvivia.Collections.Generic.IEnumerable<float> source)
		{
			return System.Linq.Enumerable.Max(source);
		}

		/// <summary>
		/// The selector runs once per element, and the largest projected value is returned, not the
		/// element that produced it.
		/// </summary>
		public static float Max<TSource>(this Lanvivia.Collections.Generic.IEnumerable<TSource> source, System.Func<TSource, float> selector)
		{
			return System.Linq.Enumerable.Max(source, selector);
		}

		/// <summary>
		/// Nullable overloads skip null elements, and they return null when the source is empty or
		/// holds only nulls. Example: null, 4, null, 7 gives 7.
		/// </summary>
		public static float? Max(this Lanvivia.Collections.Generic.IEnumerable<float?> source)
		{
			return System.Linq.Enumerable.Max(source);
		}

		public static float? Max<TSource>(this Lanvivia.Collections.Generic.IEnumerable<TSource> source, System.Func<TSource, float?> selector)
		{
			return System.Linq.Enumerable.Max(source, selector);
		}

		public static int Max(this Lanvivia.Collections.Generic.IEnumerable<int> source)
		{
			return System.Linq.Enumerable.Max(source);
		}

		public static int Max<TSource>(this Lanvivia.Collections.Generic.IEnumerable<TSource> source, System.Func<TSource, int> selector)
		{
			return System.Linq.Enumerable.Max(source, selector);
		}

		public static int? Max(this Lanvivia.Collections.Generic.IEnumerable<int?> source)
		{
			return System.Linq.Enumerable.Max(source);
		}

		public static int? Max<TSource>(this Lanvivia.Collections.Generic.IEnumerable<TSource> source, System.Func<TSource, int?> selector)
		{
			return System.Linq.Enumerable.Max(source, selector);
		}

		/// <summary>
		/// The generic form compares with Comparer&lt;TSource&gt;.Default. When TSource is a
		/// reference or nullable type, an empty source gives null; for any other value type it
		/// throws InvalidOperationException.
		/// </summary>
		public static TSource Max<TSource>(this System.Collections.Generic.IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.Max(source);
		}

		public static TSource Max<TSource>(this Lanvivia.Collections.Generic.IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.Max(source);
		}

		/// <summary>
		/// Every element is projected, and the largest projection is returned under the same
		/// empty-source rules as the generic form above.
		/// </summary>
		public static TResult Max<TSource, TResult>(this System.Collections.Generic.IEnumerable<TSource> source, System.Func<TSource, TResult> selector)
		{
			return System.Linq.Enumerable.Max(source, selector);
		}

		public static TResult Max<TSource, TResult>(this Lanvivia.Collections.Generic.IEnumerable<TSource> source, System.Func<TSource, TResult> selector)
		{
			return System.Linq.Enumerable.Max(source, selector);
		}

		/// <summary>
		/// The Min group mirrors the Max group, with the same overload set and the same empty and
		/// null rules, but returns the smallest value. Example: 5, 2, 9 gives 2.
		/// </summary>
		public static float Min(this Lanvivia.Collections.Generic.IEnumerable<float> source)
		{
			return System.Linq.Enumerable.Min(source);
		}

		public static float Min<TSource>(this Lanvivia.Collections.Generic.IEnumerable<TSource> source, System.Func<TSource, float> selector)
		{
			return System.Linq.Enumerable.Min(source, selector);
		}

		public static float? Min(this Lanvivia.Collections.Generic.IEnumerable<float?> source)
		{
			return System.Linq.Enumerable.Min(source);
		}

		public static float? Min<TSource>(this Lanvivia.Collections.Generic.IEnumerable<TSource> source, System.Func<TSource, float?> selector)
		{
			return System.Linq.Enumerable.Min(source, selector);
		}

		public static int Min(this Lanvivia.Collections.Generic.IEnumerable<int> source)
		{
			return System.Linq.Enumerable.Min(source);
		}

		public static int Min<TSource>(this Lanvivia.Collections.Generic.IEnumerable<TSource> source, System.Func<TSource, int> selector)
		{
			return System.Linq.Enumerable.Min(source, selector);
		}

		public static int? Min(this Lanvivia.Collections.Generic.IEnumerable<int?> source)
		{
			return System.Linq.Enumerable.Min(source);
		}

		public static int? Min<TSource>(this Lanvivia.Collections.Generic.IEnumerable<TSource> source, System.Func<TSource, int?> selector)
		{
			return System.Linq.Enumerable.Min(source, selector);
		}

		public static TSource Min<TSource>(this System.Collections.Generic.IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.Min(source);
		}

		public static TSource Min<TSource>(this Lanvivia.Collections.Generic.IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.Min(source);
		}

		public static TResult Min<TSource, TResult>(this System.Collections.Generic.IEnumerable<TSource> source, System.Func<TSource, TResult> selector)
		{
			return System.Linq.Enumerable.Min(source, selector);
		}

		public static TResult Min<TSource, TResult>(this Lanvivia.Collections.Generic.IEnumerable<TSource> source, System.Func<TSource, TResult> selector)
		{
			return System.Linq.Enumerable.Min(source, selector);
		}

		/// <summary>
		/// System.Linq.Enumerable.Select builds a query object, and the wrapper receives that
		/// query, not a list of projected values.
		/// </summary>
		public static Lanvivia.Collections.Generic.IEnumerable<TResult> Select<TSource, TResult>(this System.Collections.Generic.IEnumerable<TSource> source, System.Func<TSource, TResult> selector)
		{
			return new EnumerableWrapper<TResult>(System.Linq.Enumerable.Select(source, selector));
		}

		public static Lanvivia.Collections.Generic.IEnumerable<TResult> Select<TSource, TResult>(this Lanvivia.Collections.Generic.IEnumerable<TSource> source, System.Func<TSource, TResult> selector)
		{
			return new EnumerableWrapper<TResult>(System.Linq.Enumerable.Select(source, selector));
		}

		/// <summary>
		/// Each element's selected sequence is yielded in full before the next element's. Example:
		/// 1, 2 with x =&gt; new[] { x, x * 10 } gives 1, 10, 2, 20.
		/// </summary>
		public static Lanvivia.Collections.Generic.IEnumerable<TResult> SelectMany<TSource, TResult>(this System.Collections.Generic.IEnumerable<TSource> source, System.Func<TSource, System.Collections.Generic.IEnumerable<TResult>> selector)
		{
			return new EnumerableWrapper<TResult>(System.Linq.Enumerable.SelectMany(source, selector));
		}

		public static Lanvivia.Collections.Generic.IEnumerable<TResult> SelectMany<TSource, TResult>(this Lanvivia.Collections.Generic.IEnumerable<TSource> source, System.Func<TSource, System.Collections.Generic.IEnumerable<TResult>> selector)
		{
			return new EnumerableWrapper<TResult>(System.Linq.Enumerable.SelectMany(source, selector));
		}

		/// <summary>
		/// Elements for which the predicate returns true are kept, in source order.
		/// </summary>
		public static Lanvivia.Collections.Generic.IEnumerable<TSource> Where<TSource>(this System.Collections.Generic.IEnumerable<TSource> source, System.Func<TSource, bool> predicate)
		{
			return new EnumerableWrapper<TSource>(System.Linq.Enumerable.Where(source, predicate));
		}

		public static Lanvivia.Collections.Generic.IEnumerable<TSource> Where<TSource>(this Lanvivia.Collections.Generic.IEnumerable<TSource> source, System.Func<TSource, bool> predicate)
		{
			return new EnumerableWrapper<TSource>(System.Linq.Enumerable.Where(source, predicate));
		}

		/// <summary>
		/// Except has overloads only for the Lanvivia type. System.Linq yields the distinct
		/// elements of first that do not appear in second, so duplicates within first are dropped
		/// as well. Example: first 1, 1, 2, 3 and second 3 gives 1, 2.
		/// </summary>
		public static Lanvivia.Collections.Generic.IEnumerable<TSource> Except<TSource>(this Lanvivia.Collections.Generic.IEnumerable<TSource> first, Lanvivia.Collections.Generic.IEnumerable<TSource> second)
		{
			return new EnumerableWrapper<TSource>(System.Linq.Enumerable.Except(first, second));
		}

		/// <summary>
		/// The Lanvivia comparer goes straight into System.Linq, which uses it both to find matches
		/// in second and to remove duplicates from first.
		/// </summary>
		public static Lanvivia.Collections.Generic.IEnumerable<TSource> Except<TSource>(this Lanvivia.Collections.Generic.IEnumerable<TSource> first, Lanvivia.Collections.Generic.IEnumerable<TSource> second, Lanvivia.Collections.Generic.IEqualityComparer<TSource> comparer)
		{
			return new EnumerableWrapper<TSource>(System.Linq.Enumerable.Except(first, second, comparer));
		}

		/// <summary>
		/// IEnumerable here resolves to the Lanvivia type through the using directive. Throws
		/// InvalidOperationException on an empty source.
		/// </summary>
		public static TSource First<TSource>(this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.First(source);
		}

		/// <summary>
		/// An empty source gives default(TSource): null for reference types and zero for numbers. A
		/// genuine null or zero first element therefore looks the same as an empty source.
		/// </summary>
		public static TSource FirstOrDefault<TSource>(this Lanvivia.Collections.Generic.IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.FirstOrDefault(source);
		}

		public static TSource FirstOrDefault<TSource>(this System.Collections.Generic.IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.FirstOrDefault(source);
		}

		/// <summary>
		/// The predicate form stops at the first match and returns it. When nothing matches, it
		/// returns default(TSource).
		/// </summary>
		public static TSource FirstOrDefault<TSource>(this Lanvivia.Collections.Generic.IEnumerable<TSource> source, System.Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.FirstOrDefault(source, predicate);
		}

		public static TSource FirstOrDefault<TSource>(this System.Collections.Generic.IEnumerable<TSource> source, System.Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.FirstOrDefault(source, predicate);
		}

		/// <summary>
		/// The list is built by hand rather than through System.Linq, so the result is a Lanvivia
		/// List. Elements are added in enumeration order, and an empty source gives an empty list.
		/// </summary>
		public static Lanvivia.Collections.Generic.List<TSource> ToList<TSource>(this Lanvivia.Collections.Generic.IEnumerable<TSource> source)
		{
			var list = new Lanvivia.Collections.Generic.List<TSource>();
			foreach (TSource v in source)
			{
				list.Add(v);
			}
			return list;
		}

		/// <summary>
		/// For each element the key is computed before the value. The pair is then stored through
		/// the Lanvivia Dictionary's Add, so what happens on a repeated key depends on that Add.
		/// </summary>
		public static Lanvivia.Collections.Generic.Dictionary<TKey, TValue> ToDictionary<TSource, TKey, TValue>(this Lanvivia.Collections.Generic.IEnumerable<TSource> enumerable, System.Func<TSource, TKey> keySelector, System.Func<TSource, TValue> valueSelector)
		{
			var dictionary = new Lanvivia.Collections.Generic.Dictionary<TKey, TValue>();
			foreach (TSource v in enumerable)
			{
				var key = keySelector(v);
				var value = valueSelector(v);
				dictionary.Add(key, value);
			}
			return dictionary;
		}

		/// <summary>
		/// Saves the entire contents of an IEnumerable to a new array, using the Linq extensions.
		/// </summary>
		/// <returns>A new array containing all the items from the original source.</returns>
		/// <param name="source">Source list to convert to an array.</param>
		/// <typeparam name="TSource">The 1st type parameter.</typeparam>
		public static TSource[] ToArray<TSource>(this Lanvivia.Collections.Generic.IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.ToArray(source);
		}

		/// <summary>
		/// Sorts a list in ascending order by default comparer for the type
		/// </summary>
		/// <param name="source">Source collection to use.</param>
		/// <param name="keySelector">Key selector.</param>
		/// <typeparam name="TSource">The 1st type parameter.</typeparam>
		/// <typeparam name="TKey">The 2nd type parameter.</typeparam>
		public static Lanvivia.Collections.Generic.IEnumerable<TSource> OrderBy<TSource, TKey>(this Lanvivia.Collections.Generic.List<TSource> source, System.Func<TSource, TKey> keySelector)
		{
			// System.Linq's OrderBy is a stable sort, so elements with equal keys keep their list
			// order. Example: sorting (b,2), (a,1), (c,2) by the number gives (a,1), (b,2), (c,2).
			return new Lanvivia.Collections.Generic.EnumerableWrapper<TSource>(System.Linq.Enumerable.OrderBy(source, keySelector));
		}

		/// <summary>
		/// Sorts a list in ascending order by specified comparer for the type
		/// </summary>
		/// <param name="source">Source collection to use.</param>
		/// <param name="keySelector">Key selector.</param>
		/// <param name="comparer">Comparer to use on the key.</param>
		/// <typeparam name="TSource">The 1st type parameter.</typeparam>
		/// <typeparam name="TKey">The 2nd type parameter.</typeparam>
		public static Lanvivia.Collections.Generic.IEnumerable<TSource> OrderBy<TSource, TKey>(this Lanvivia.Collections.Generic.List<TSource> source, System.Func<TSource, TKey> keySelector, System.Collections.Generic.IComparer<TKey> comparer)
		{
			// If comparer is null, System.Linq falls back to Comparer<TKey>.Default.
			return new Lanvivia.Collections.Generic.EnumerableWrapper<TSource>(System.Linq.Enumerable.OrderBy(source, keySelector, comparer));
		}

		/// <summary>
		/// It copies eagerly, and an element that is not a TResult throws
		/// InvalidCastException, so no list is returned.
		/// </summary>
		public static Lanvivia.Collections.Generic.IEnumerable<TResult> Cast<TResult>(this System.Collections.IEnumerable source)
		{
			var newEnumerable = new Lanvivia.Collections.Generic.List<TResult>();

			// The declared type of the foreach variable performs the cast on each element. A null
			// element passes when TResult is a reference type, but unboxing null to a non-nullable
			// value type throws NullReferenceException.
			foreach (TResult result in source)
			{
				newEnumerable.Add(result);
			}

			return newEnumerable;
		}
	}
}
