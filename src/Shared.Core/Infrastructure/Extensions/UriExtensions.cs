/*
 * URI helpers: checking a URL against a first-party pattern, collapsing repeated slashes, and
 * splitting a query or fragment into a case-insensitive dictionary. The first-party regex is built
 * on first use from configuration and kept in a static field for every later call. The query and
 * fragment helpers strip their leading marker and share SplitQueryParameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Shared.Core.Infrastructure.Configuration;

namespace Shared.Core.Infrastructure.Extensions
{
    public static class UriExtensions
    {
        private static Regex firstPartyUrlRegex;

        public static bool IsFirstPartyUrl(this Uri uri)
        {
            return IsFirstPartyUrl(uri.AbsoluteUri);
        }

        public static string GetCleanedAbsoluteUri(this Uri uri)
        {
            return uri != null ? Regex.Replace(uri.AbsoluteUri, @"([^:]\/)\/+", "$1") : string.Empty;
        }

        public static string GetCleanedAbsoluteUri(this string url)
        {
            return url != null ? Regex.Replace(url, @"([^:]\/)\/+", "$1") : string.Empty;
        }

        public static bool IsFirstPartyUrl(this string url)
        {
            // The pattern is read only once; after the regex exists, later configuration changes
            // are not picked up.
            if (firstPartyUrlRegex == null)
            {
                var firstPartyUrlPattern = Locator.Instance?.Resolve<IConfigurationManager>()?.Custom?.GetString("FirstPartyUrlPattern");

                // The configured pattern is wrapped in ^(?:...) so that every alternative in it is
                // anchored at the start of the URL.
                if (!string.IsNullOrEmpty(firstPartyUrlPattern))
                    firstPartyUrlRegex = new Regex("^(?:" + firstPartyUrlPattern + ")", RegexOptions.IgnoreCase);
                else
                    firstPartyUrlRegex = new Regex(@"^https:\/\/app\.example\/.*", RegexOptions.IgnoreCase);

            }
            // url must not be null, since Regex.IsMatch throws ArgumentNullException for null
            // input.
            return firstPartyUrlRegex.IsMatch(url);
        }

        public static IDictionary<string, string> GetQueryParameters(this Uri uri)
        {
            return SplitQueryParameters(uri.Query.TrimStart('?'));
        }

        public static IDictionary<string, string> GetFragmentParameters(this Uri uri)
        {
            return SplitQueryParameters(uri.Fragment.TrimStart('#'));
        }

        private static IDictionary<string, string> SplitQueryParameters(string queryParameters)
        {
            if (string.IsNullOrWhiteSpace(queryParameters))
            {
                return new Dictionary<string, string>();
            }

            StringComparer stringComparer = StringComparer.OrdinalIgnoreCase;

            Func<string[], string> keySelector = (string[] p) =>
            {
                return p[0];
            };

            Func<string[], string> elementSelector = (string[] p) =>
            {
                // A pair without '=' gets an empty value. Only values are percent-decoded, while
                // keys are kept as written, and '+' is not turned into a space.
                return p?.Length > 1 ? Uri.UnescapeDataString(p[1]) : string.Empty;
            };

            Func<string, string[]> splitPair = (string p) =>
            {
                // Splitting into at most two parts keeps any later '=' in the value, so x=a=b
                // gives key x with value a=b.
                return p.Split(new[] { '=' }, 2);
            };

            Func<IGrouping<string, string[]>, string[]> firstOfGroup = (IGrouping<string, string[]> p) =>
            {
                return p.First();
            };

            var pairs = queryParameters.Split('&').Select(splitPair);
            // Grouping with the case-insensitive comparer keeps the first pair of each key, so
            // a=1&A=2&b yields a=1 and b with an empty value instead of throwing a duplicate-key
            // exception.
            var distinctPairs = pairs.GroupBy(keySelector, stringComparer).Select(firstOfGroup);
            return distinctPairs.ToDictionary(keySelector, elementSelector, stringComparer);
        }
    }
}
