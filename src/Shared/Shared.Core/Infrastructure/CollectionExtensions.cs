using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace Shared.Core.Infrastructure
{
    /// <summary>
    /// Extension helpers over sequences. Several of them enumerate the source more than once (Count
    /// then Contains, Take then Skip, Count then ElementAt), so a lazy or one-shot source is
    /// evaluated once per pass.
    /// </summary>
    public static class CollectionExtensions
    {
        private static readonly Random Rand = new Random(); // Only one instance so that Random(0) doesn't occur

        /// <summary>
        /// True only for exactly one element equal to item under default equality. A null
        /// collection gives false rather than throwing, and Count() walks the whole sequence before
        /// Contains runs.
        /// </summary>
        public static bool OnlyContains<T>(this IEnumerable<T> collection, T item) =>
            collection != null && collection.Count() == 1 && collection.Contains(item);

        public static bool IsNullOrEmpty<T>(this ICollection<T> collection) => collection == null || collection.Count == 0;

        /// <summary>
        /// Pulls at most one element from the enumerator, so a long or endless sequence is cheap to
        /// test.
        /// </summary>
        public static bool IsNullOrEmpty(this IEnumerable collection)
        {
            if (collection == null)
            {
                return true;
            }

            foreach (var item in collection)
            {
                return false; // Because foreach will not iterate at all if it's empty
            }

            return true;
        }

        /// <summary>
        /// Only the first count elements are reordered; the rest keep their order. E.g. [1,2,3,4,5]
        /// with count 2 gives [1,2,3,4,5] or [2,1,3,4,5]. A count of zero or less leaves the order
        /// unchanged.
        /// </summary>
        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source, int count)
        {
            return source.Take(count).OrderBy(i => Rand.Next()).Concat(source.Skip(count));
        }

        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source)
        {
            // OrderBy is deferred and draws a fresh key per element, so each enumeration of the
            // result can yield a different order.
            return source.OrderBy(i => Rand.Next());
        }

        public static T RandomElement<T>(this IEnumerable<T> source)
        {
            // An empty source throws: Rand.Next(0) returns 0 and ElementAt(0) has no element.
            return source.ElementAt(Rand.Next(source.Count()));
        }

        /// <summary>
        /// Selection sampling: each item is kept with probability needed/remaining, so every subset
        /// of the requested size is equally likely and source order is kept. E.g. 2 of 5: the first
        /// item is kept when Next(0,5) &lt; 2, i.e. 2 in 5.
        /// </summary>
        public static List<T> RandomSubset<T>(this List<T> source, int subsetSize)
        {
            var itemsRemaining = source.Count;

            // Out-of-range sizes return the same list instance, not a copy, so changes to the
            // result change the source.
            if (subsetSize >= itemsRemaining || subsetSize <= 0)
            {
                return source;
            }

            var amountNeeded = subsetSize;
            var total = itemsRemaining;

            var selected = new List<T>();

            foreach (var item in source)
            {
                // Once enough are picked, the remaining items need not be visited.
                if (amountNeeded <= 0)
                {
                    break;
                }

                // When the items left equal the number still needed, Next(0,total) is always below
                // amountNeeded, so the result always has exactly subsetSize items.
                if (Rand.Next(0, total) < amountNeeded)
                {
                    selected.Add(item);
                    amountNeeded--;
                }

                total--;
            }

            return selected;
        }


        /// <summary>
        /// Creates a map from the source collection, where the values are deduped via grouping.
        /// If the criteria returns duplicate results it will just pick a value from the set of duplicates
        /// </summary>
        /// <typeparam name="TIn">Type of values in the source collection to map which will be used for the return dictionary's value</typeparam>
        /// <param name="source">The collection to process</param>
        /// <param name="groupingKeySelector">The grouping key selector to use to build up a dictionary</param>
        /// <param name="additionalWhereSelector">Optional criteria to filter source results</param>
        /// <param name="stringComparer">string comparer used by the dictionary</param>
        /// <returns></returns>
        public static IDictionary<string, TIn> ToDedupedMappingDictionary<TIn>(
            this IEnumerable<TIn> source,
            Func<TIn, string> groupingKeySelector,
            Func<TIn, bool>? additionalWhereSelector = null,
            StringComparer? stringComparer = null) where TIn : class
        {
            ArgumentValidator.ValidateNull(nameof(source), source);
            ArgumentValidator.ValidateNull(nameof(groupingKeySelector), groupingKeySelector);

            // Each value is the first element of its group in source order. If stringComparer
            // treats two group keys as equal, ToDictionary throws ArgumentException.
            return source
                .ToDedupedGroupings(groupingKeySelector, additionalWhereSelector)
                .ToDictionary(x => x.Key, x => x.FirstOrDefault(), stringComparer);
        }

        /// <summary>
        /// Creates a map from the source collection, where the values are deduped via grouping.
        /// If the criteria returns duplicate results it will just pick a value from the set of duplicates
        /// </summary>
        /// <typeparam name="TIn">Type of values in the source collection to map</typeparam>
        /// <typeparam name="TOut">Type of values in the mapped dictionary's value</typeparam>
        /// <param name="source">The collection to process</param>
        /// <param name="groupingKeySelector">The grouping key selector to use to build up a dictionary</param>
        /// <param name="valueSelector">Selector to use to map the next dictionary value</param>
        /// <param name="additionalWhereSelector">Optional criteria to filter source results</param>
        /// <returns></returns>
        public static IDictionary<string, TOut> ToDedupedMappingDictionary<TIn, TOut>(
            this IEnumerable<TIn> source,
            Func<TIn, string> groupingKeySelector,
            Func<TIn, TOut> valueSelector,
            Func<TIn, bool>? additionalWhereSelector = null) where TIn : class
        {
            ArgumentValidator.ValidateNull(nameof(source), source);
            ArgumentValidator.ValidateNull(nameof(groupingKeySelector), groupingKeySelector);
            ArgumentValidator.ValidateNull(nameof(valueSelector), valueSelector);

            // valueSelector runs once per key, on the first element of each group. The dictionary
            // uses the default comparer, so keys stay case-sensitive even though grouping was not.
            return source
                .ToDedupedGroupings(groupingKeySelector, additionalWhereSelector)
                .ToDictionary(x => x.Key, x => valueSelector(x.FirstOrDefault()));
        }


        /// <summary>
        /// Performs a left outer join similar to SQL LEFT OUTER JOIN
        /// </summary>
        /// <typeparam name="T1">items from left collection</typeparam>
        /// <typeparam name="T2">items from right joined collection</typeparam>
        /// <typeparam name="TMatch">items to match on</typeparam>
        /// <param name="left">First collection (Items returned are from this side</param>
        /// <param name="right">Second collection (Items returned are from this side</param>
        /// <param name="leftKeySelector">Left side key selector</param>
        /// <param name="rightKeySelector">Right side key selector</param>
        /// <returns></returns>
        public static IEnumerable<(T1 Left, T2 Right)> LeftOuterJoin<T1, T2, TMatch>(
            this IEnumerable<T1> left,
            IEnumerable<T2> right,
            Func<T1, TMatch> leftKeySelector,
            Func<T2, TMatch> rightKeySelector)
        {
            ArgumentValidator.ValidateNull(nameof(left), left);
            ArgumentValidator.ValidateNull(nameof(right), right);
            ArgumentValidator.ValidateNull(nameof(leftKeySelector), leftKeySelector);
            ArgumentValidator.ValidateNull(nameof(rightKeySelector), rightKeySelector);

            // Every left item appears at least once: unmatched ones pair with default(T2), and
            // several matches give one tuple each.
            return from l in left
                   join r in right on leftKeySelector(l) equals rightKeySelector(r) into matches
                   from a in matches.DefaultIfEmpty()
                   select (l, a);
        }

        private static IEnumerable<IGrouping<string, T>> ToDedupedGroupings<T>(
            this IEnumerable<T> source,
            Func<T, string> groupingKeySelector,
            Func<T, bool>? additionalWhereSelector) where T : class
        {
            // Nulls are dropped before the extra filter runs, so additionalWhereSelector never
            // receives null. Keys group case-insensitively under the current culture.
            return source
                .Where(additionalWhereSelector == null ? (Func<T, bool>)(x => x != null) : x => x != null && additionalWhereSelector(x))
                .GroupBy(groupingKeySelector, StringComparer.CurrentCultureIgnoreCase);
        }
    }
}
