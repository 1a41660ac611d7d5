/*
 * Turns an HTML fragment into plain text by deleting anything shaped like a tag, decoding entities
 * and then trimming. Null or empty input yields an empty string.
 */
using System;
using System.Text.RegularExpressions;

namespace Shared.Core.Infrastructure.Converters
{
    public static class HtmlToTextConverter
    {
        private static readonly char[] LeadingCharsToTrim = { ' ', '\n' };
        private static readonly char[] TrailingCharsToTrim = { ' ', '\t' };

        /// <summary>
        /// Matches from '&lt;' to the next '&gt;' or, for a tag left unclosed, to the end of the
        /// input.
        /// </summary>
        private static readonly Lazy<Regex> StripFormattingRegex = new Lazy<Regex>(() => new Regex("<[^>]*(>|$)", RegexOptions.IgnoreCase));

        public static string ToPlainText(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return string.Empty;
            }

            var result = html;
            result = StripFormattingRegex.Value.Replace(result, string.Empty);
            // Decoding runs after stripping, so encoded markup such as &lt;b&gt; survives as
            // literal text.
            result = System.Net.WebUtility.HtmlDecode(result);
            if (!string.IsNullOrEmpty(result))
            {
                result = result.TrimStart(LeadingCharsToTrim);
            }
            if (!string.IsNullOrEmpty(result))
            {
                // The leading trim drops spaces and newlines, and the trailing trim drops spaces
                // and tabs, so "<p>A &amp; B</p>\n" becomes "A & B\n".
                result = result.TrimEnd(TrailingCharsToTrim);
            }
            return result;
        }
    }
}
