using System;
using System.Collections.Generic;

namespace Lanvivia.Linq
{
	public static class IEnumerableBinarySearch
	{
		/// <summary>
		/// Elements from minIndex to maxIndex must be sorted ascending by comparer. Returns a
		/// matching index or the bitwise complement of the insertion point. For keys 10, 20, 30,
		/// searching 25 returns ~2, which is -3.
		/// </summary>
		public static int BinarySearch<TElement, TKey>(this IEnumerable<TElement> elements, TKey key, int minIndex, int maxIndex, Func<TKey, TElement, int> comparer)
		{
			if (minIndex > maxIndex)
			{
				throw new ArgumentOutOfRangeException("Cannot perform a binary-search when maxIndex < minIndex, minIndex=" + minIndex + ", maxIndex=" + maxIndex);
			}

			var element = elements.ElementAt(minIndex);
			int result = comparer(key, element);
			if (result < 0)
			{
				// The key would be inserted before the first element, so return complementary of minIndex
				return ~minIndex;
			}

			element = elements.ElementAt(maxIndex);
			result = comparer(key, element);
			if (result > 0)
			{
				// The key would be inserted after the last element, so return complementary of the
				// element after maxIndex
				var afterMaxIndex = maxIndex + 1;
				return ~afterMaxIndex;
			}

			while (minIndex <= maxIndex)
			{
				var midIndex = (minIndex + maxIndex) / 2;

				element = elements.ElementAt(midIndex);
				result = comparer(key, element);
				if (result < 0)
				{
					maxIndex = midIndex - 1;
				}
				else if (result > 0)
				{
					minIndex = midIndex + 1;
				}
				else
				{
					return midIndex;
				}
			}

			// This should be the index that the key should be inserted at.
			return ~minIndex;
		}

		public static int BinarySearch<TData, TKey>(this IEnumerable<TData> inputArray, TKey key, Func<TKey, TData, int> comparer)
		{
			var startIndex = 0;
			var endIndex = inputArray.Count();

			// An empty input returns -1, which is ~0: insert at the start.
			if (endIndex == 0)
			{
				return -1;
			}

			var maxSearchIndex = endIndex - 1;

			return inputArray.BinarySearch(key, startIndex, maxSearchIndex, comparer);
		}
	}
}
