/*
 * Returns a value from a read-only string-keyed dictionary only when the stored object is of the
 * requested type, and otherwise gives false with a default.
 */
namespace Shared.Core.Infrastructure.Extensions
{
    using System.Collections.Generic;

    public static class IReadOnlyDictionaryExtensions
    {
        public static bool TryGetValueAs<T>(this IReadOnlyDictionary<string, object> set, string key, out T value)
        {
            object objValue;
            // A stored null fails the type test, so the method returns false even for nullable T.
            if (set.TryGetValue(key, out objValue) && objValue is T)
            {
                value = (T)objValue;
                return true;
            }

            value = default(T);
            return false;
        }
    }
}
