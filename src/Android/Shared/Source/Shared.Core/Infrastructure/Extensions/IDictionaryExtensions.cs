namespace Shared.Core.Infrastructure.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class IDictionaryExtensions
    {
        /// <summary>
        /// True when the key exists and holds a string or null. A null dictionary, a missing key,
        /// or a non-string value gives false, and value stays null.
        /// </summary>
        public static bool TryGetString<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, out string value)
        {
            value = null;

            if (dictionary == null)
            {
                // Return null
            }
            else
            {
                TValue valueAsObject;
                if (dictionary.TryGetValue(key, out valueAsObject))
                {
                    string valueAsString = valueAsObject as string;

                    // A stored null counts as success with value null; only a non-null value of
                    // another type fails.
                    if (valueAsString == null && valueAsObject != null)
                    {
                        // Can't return anything if not a string.
                        return false;
                    }
                    else
                    {
                        value = valueAsString;
                        return true;
                    }
                }
            }

            return false;
        }

        public static bool TryGetDateTime<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, out DateTime value)
        {
            value = default(DateTime);
            TValue valueAsObject;
            // Only string values can succeed: anything else becomes null through 'as', and
            // TryParse fails on null. Parsing follows the current culture.
            return dictionary != null && dictionary.TryGetValue(key, out valueAsObject) && DateTime.TryParse(valueAsObject as string, out value);
        }

        public static bool TryGetBoolean<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, out bool value)
        {
            value = default(bool);
            TValue valueAsObject;
            return dictionary != null && dictionary.TryGetValue(key, out valueAsObject) && bool.TryParse(valueAsObject as string, out value);
        }

        public static bool TryGetInteger<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, out int value)
        {
            value = default(int);
            TValue valueAsObject;
            // Example: the string "42" gives 42, but a boxed int 42 gives false because it is not
            // a string.
            return dictionary != null && dictionary.TryGetValue(key, out valueAsObject) && int.TryParse(valueAsObject as string, out value);
        }

        /// <summary>
        /// Tries to add an key value pair only if the key does not already exist and the value is not null or empty.
        /// In the case when the key value pair already exist then return false.
        /// In the case when we try to insert a null or empty value return false.
        /// </summary>
        /// <returns>Boolean value indicating if the insert had been successful or not.</returns>
        /// <param name="dictionary">Dictionary to which the key value pair has to be inserted.</param>
        /// <param name="key">Key to be inserted in the dictionary.</param>
        /// <param name="value">Value corresponding to the key.</param>
        /// <typeparam name="TKey">Type of the key.</typeparam>
        public static bool TryAddIfNotNullOrEmpty<TKey>(this IDictionary<TKey, string> dictionary, TKey key, string value)
        {
            // An existing key is never overwritten, even by a non-empty value. A null dictionary
            // throws here rather than returning false.
            if (dictionary.ContainsKey(key))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(value))
            {
                dictionary.Add(key, value);
                return true;
            }

            return false;
        }

        public static bool TryGetValueAs<T>(this IDictionary<string, object> set, string key, out T value)
        {
            object objValue;
            // 'is T' is false for a stored null, so a null entry reports false even when T is
            // nullable.
            if (set.TryGetValue(key, out objValue) && objValue is T)
            {
                value = (T)objValue;
                return true;
            }

            value = default(T);
            return false;
        }

        public static string AsString(this IDictionary<string, string> dictionary)
        {
            // The empty case needs its own branch because Aggregate without a seed throws on an
            // empty sequence.
            if (dictionary == null || dictionary.Count == 0)
            {
                return "()";
            }

            // Example: {a:1, b:2} becomes "( a : 1 ) , ( b : 2 )", in the dictionary's enumeration
            // order.
            return dictionary
                .Select(item => "( " + item.Key + " : " + item.Value + " )")
                .Aggregate((a, b) => a + " , " + b);
        }

        /// <summary>
        /// Gets a value from passed in dictionary of return type TReturn, based on key,
        /// or sets default if not found.
        /// </summary>
        /// <param name="dictionary">Dictionary instance.</param>
        /// <param name="key">Key to be looked up.</param>
        /// <typeparam name="TReturn">Class to be looked up.</typeparam>
        /// <returns>Return value looked up, or default if not found.</returns>
        public static TReturn GetDictionaryValueOrNull<TReturn>(this IDictionary<Type, TReturn> dictionary, Type key) where TReturn : class
        {
            // A null key returns null here instead of letting TryGetValue throw.
            if (dictionary == null || key == null)
            {
                return null;
            }

            TReturn returnClass;
            dictionary.TryGetValue(key, out returnClass);
            return returnClass;
        }

        public static string GetDictionaryStringValue(this IDictionary<string, string> dict, string key)
        {
            string value = null;
            // A null dictionary, a missing key and a stored null all yield string.Empty, so the
            // result is never null.
            if (dict is null || false == dict?.TryGetValue(key, out value))
            {
                return string.Empty;
            }

            return value ?? string.Empty;
        }
    }
}
