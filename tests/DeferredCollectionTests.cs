/*
 * Checks that the deferred list, hash set and dictionary hold back changes made while they are
 * acquired or being walked, then apply them in the order they were made. The list is acquired by
 * hand, and the set and dictionary are walked with foreach.
 */
using System.Linq;
using Lanvivia.Collections.Generic;
using Xunit;

namespace Tests
{
    public class DeferredCollectionTests
    {
        [Fact]
        public void ChangesWhileAcquiredApplyInOrderOnTheLastRelease()
        {
            var list = new DeferredList<int> { 1, 3 };
            // The list is acquired twice, so the first Release leaves the changes pending and only
            // the second applies them.
            list.Acquire();
            list.Acquire();

            // The position function returns the complement of BinarySearch, which is the sorted
            // insert index: 2 goes into [1, 3] at index 1, and 4 goes into [2, 3] at index 2.
            list.Insert(2, (items, item) => ~items.BinarySearch(item));
            // Remove reports true even though the removal is still pending.
            Assert.True(list.Remove(1));
            list.Insert(4, (items, item) => ~items.BinarySearch(item));
            list.Release();
            Assert.Equal(new[] { 1, 3 }, list.ToArray());
            list.Release();

            // Applied in order, the changes go [1, 3] to [1, 2, 3], then [2, 3], then [2, 3, 4].
            Assert.Equal(new[] { 2, 3, 4 }, list.ToArray());
        }

        [Fact]
        public void ChangesDuringAWalkApplyAfterIt()
        {
            var set = new DeferredHashSet<int> { 1, 2, 3 };
            var dictionary = new DeferredDictionary<string, int> { { "a", 1 } };
            int walked = 0;

            foreach (int item in set)
            {
                // The removals and additions wait until the walk ends, so all three original items
                // are visited and none of the added ones are.
                set.Remove(item);
                set.Add(item * 10);
                walked++;
            }
            foreach (var pair in dictionary)
            {
                dictionary.Remove(pair.Key);
                dictionary.Add("b", 2);
            }

            Assert.Equal(3, walked);
            Assert.Equal(new[] { 10, 20, 30 }, set.OrderBy(item => item).ToArray());
            Assert.Equal(new[] { "b" }, dictionary.Keys.ToArray());
        }
    }
}
