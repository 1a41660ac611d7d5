using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Shared.Core.Infrastructure.Extensions
{
    /// <summary>
    /// String helpers.
    /// </summary>
    public static class StringExtensions
    {
        private static readonly Regex TemplateParameter = new Regex(@"\{(\w+)\}", RegexOptions.Compiled);
        private static readonly Regex Email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.Compiled);

        /// <summary>
        /// Replaces each {Name} of the template by the parameter of that name (ignoring case), unescaped; unknown names stay.
        /// </summary>
        public static string PopulateTemplate(this string template, IDictionary<string, string> parameters)
        {
            if (template == null || parameters == null)
            {
                return template;
            }

            var values = new Dictionary<string, string>(parameters, StringComparer.OrdinalIgnoreCase);
            return TemplateParameter.Replace(template, m => values.TryGetValue(m.Groups[1].Value, out var value) ? value ?? string.Empty : m.Value);
        }

        /// <summary>
        /// Joins the values that are not empty with the separator.
        /// </summary>
        public static string Concat(this string separator, params string[] values)
        {
            return Concat(separator, (IEnumerable<string>)values);
        }

        /// <summary>
        /// Joins the values that are not empty with the separator.
        /// </summary>
        public static string Concat(string separator, IEnumerable<string> values)
        {
            return string.Join(separator, (values ?? Enumerable.Empty<string>()).Where(v => !string.IsNullOrEmpty(v)));
        }

        /// <summary>
        /// Gets whether the text holds every one of the words.
        /// </summary>
        public static bool ContainsAll(this string text, string[] words, StringComparison comparison)
        {
            return text != null && words.Where(w => !string.IsNullOrEmpty(w)).All(w => text.IndexOf(w, comparison) >= 0);
        }

        /// <summary>
        /// Cuts the text at the last word that ends within the length, and marks the cut with an ellipsis.
        /// </summary>
        public static string TruncateAtWord(this string text, int length)
        {
            if (text == null || text.Length <= length)
            {
                return text;
            }

            var cut = text.LastIndexOf(' ', length);
            return (cut > 0 ? text.Substring(0, cut) : text.Substring(0, length)).TrimEnd() + "…";
        }

        /// <summary>
        /// Gets whether the text is null, empty or only white space.
        /// </summary>
        public static bool IsNullOrWhiteSpace(this string text)
        {
            return string.IsNullOrWhiteSpace(text);
        }

        /// <summary>
        /// Gets whether the text is an email address.
        /// </summary>
        public static bool IsValidEmail(this string text)
        {
            return !string.IsNullOrWhiteSpace(text) && Email.IsMatch(text.Trim());
        }
    }
}
