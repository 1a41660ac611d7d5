/*
 * Provides helpers for HTTP header dictionaries: case-insensitive value lookup, ETag and Date
 * extraction, ETag quoting, and conversion of HttpHeaders into a case-insensitive string
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;

namespace Shared.Core.Infrastructure.Downloaders
{
    internal static class DownloadUtilities
    {
        public static string GetETagFromHeaders(IDictionary<string, string> headers)
        {
            string etag = null;
            if (headers != null)
            {
                // Returns null when headers is null or when no key matches "etag" in any casing.
                etag = GetHeaderValue("etag", headers, StringComparison.OrdinalIgnoreCase);
            }
            return etag;
        }

        public static DateTimeOffset? GetDateFromHeaders(IDictionary<string, string> headers)
        {
            DateTimeOffset? date = null;
            DateTimeOffset dtSaved;
            // The "Date" key match follows the dictionary's own comparer, which is
            // case-insensitive for dictionaries built by AsDictionary. An unparseable value yields
            // null.
            if (headers != null && headers.ContainsKey("Date") &&
                DateTimeOffset.TryParse(headers["Date"], out dtSaved))
            {
                date = dtSaved;
            }
            return date;
        }

        public static string GetHeaderValue(string headerKey, IDictionary<string, string> headers, StringComparison stringComparison)
        {
            string value = null;
            // Scans every entry in order, and the first key that compares equal wins. A null
            // dictionary throws NullReferenceException.
            foreach (KeyValuePair<string, string> pair in headers)
            {
                if (String.Compare(pair.Key, headerKey, stringComparison) == 0)
                {
                    value = pair.Value;
                    break;
                }
            }
            return value;
        }

        public static string MakeEtagSafe(string eTag)
        {
            if (eTag == null) return eTag;

            // Strips every leading and trailing quote and then wraps the value once, so abc and
            // "abc" both become "abc".
            return String.Format(System.Globalization.CultureInfo.InvariantCulture, "\"{0}\"", eTag.Trim('"'));
        }

        public static IDictionary<string, string> AsDictionary(this HttpHeaders headers)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, IEnumerable<string>> keyValuePair in headers)
            {
                // Joins several values under one header name with commas, so two values a and b
                // become "a,b".
                dictionary.Add(keyValuePair.Key, string.Join(",", keyValuePair.Value));
            }
            return dictionary;
        }
    }
}
