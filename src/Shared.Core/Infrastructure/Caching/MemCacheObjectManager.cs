using System;
using System.Collections.Concurrent;

namespace Shared.Core.Infrastructure.Caching
{
    /// <summary>
    /// Keeps objects in memory until their expiry time.
    /// </summary>
    public static class MemCacheObjectManager
    {
        private static readonly ConcurrentDictionary<string, (object Value, DateTimeOffset Expiry)> objects =
            new ConcurrentDictionary<string, (object Value, DateTimeOffset Expiry)>();

        /// <summary>
        /// Keeps the object under the key until the expiry time.
        /// </summary>
        public static void CacheObject(string key, object value, DateTimeOffset expiry)
        {
            objects[key] = (value, expiry);
        }

        /// <summary>
        /// Gets the object kept under the key, if it is of the type asked for and has not expired.
        /// </summary>
        public static bool TryGetCachedObject<T>(string key, out T value)
        {
            value = default;
            if (!objects.TryGetValue(key, out var entry))
            {
                return false;
            }

            if (entry.Expiry <= DateTimeOffset.UtcNow)
            {
                TryRemove(key);
                return false;
            }

            if (entry.Value is T typedValue)
            {
                value = typedValue;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes the object kept under the key.
        /// </summary>
        public static bool TryRemove(string key)
        {
            return objects.TryRemove(key, out _);
        }

        /// <summary>
        /// Removes every object.
        /// </summary>
        public static void RemoveAll()
        {
            objects.Clear();
        }
    }
}
