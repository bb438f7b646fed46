/*
 * Lazily yields each item whose selector key, compared with the given comparer, has not appeared
 * earlier in the sequence, so the first item per key wins and the original order is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace common.x.systemex
{
    /// <summary>
    /// Extension methods for IEnumerable.
    /// </summary>
    public static class IEnumerableEx
    {
        /// <summary>
        /// De-dups the specified self.
        /// </summary>
        public static IEnumerable<T> DeDup<T, TD>(
                    this IEnumerable<T> source,
                    Func<T, TD> selector,
                    IEqualityComparer<TD> comparer)
        {
            // Since this is an iterator, each enumeration builds a fresh set and starts
            // deduplicating anew.
            HashSet<TD> seen = new HashSet<TD>(comparer);
            foreach (T item in source)
            {
                TD selected = selector(item);
                if (seen.Contains(selected))
                {
                    continue;
                }

                seen.Add(selected);
                // Example: items with keys a, b, a yield only the first two items.
                yield return item;
            }
        }

    }
}
