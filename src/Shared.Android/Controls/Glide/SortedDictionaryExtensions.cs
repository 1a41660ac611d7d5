using System.Collections.Generic;

namespace Shared.Android.Controls.Glide
{
    public static class SortedDictionaryExtensions
    {
        #region Public API

        /// <summary>
        /// The least key greater than or equal to the given key, or null if there is none (Java's TreeMap.ceilingKey).
        /// </summary>
        public static TKey? CeilingKey<TKey, TValue>(this SortedDictionary<TKey, TValue> map, TKey key) where TKey : struct
        {
            foreach (var candidate in map.Keys)
            {
                if (map.Comparer.Compare(candidate, key) >= 0)
                {
                    return candidate;
                }
            }

            return null;
        }

        #endregion
    }
}
