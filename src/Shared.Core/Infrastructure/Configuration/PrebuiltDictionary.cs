using System;
using System.Collections.Generic;

namespace Shared.Core.Infrastructure.Configuration
{
    /// <summary>
    /// Hands out the configuration dictionary compiled in for a market ("EN-US", "en-us" and "en_us" name the same one).
    /// </summary>
    public static class PrebuiltDictionary
    {
        private static readonly Dictionary<string, Func<DictionaryConfigurationItem>> dictionaries =
            new Dictionary<string, Func<DictionaryConfigurationItem>>(StringComparer.OrdinalIgnoreCase)
            {
                { "en-us", () => new PrebuiltDictionary_en_us().GetDictionary() },
                { "es-es", () => new PrebuiltDictionary_es_es().GetDictionary() },
                { "fr-fr", () => new PrebuiltDictionary_fr_fr().GetDictionary() },
                { "it-it", () => new PrebuiltDictionary_it_it().GetDictionary() },
                { "ja-jp", () => new PrebuiltDictionary_ja_jp().GetDictionary() },
                { "ko-kr", () => new PrebuiltDictionary_ko_kr().GetDictionary() },
                { "pt-br", () => new PrebuiltDictionary_pt_br().GetDictionary() },
                { "ru-ru", () => new PrebuiltDictionary_ru_ru().GetDictionary() },
                { "zh-tw", () => new PrebuiltDictionary_zh_tw().GetDictionary() },
            };

        /// <summary>
        /// Gets whether a dictionary is compiled in for the market.
        /// </summary>
        public static bool HasDictionary(string market)
        {
            return market != null && dictionaries.ContainsKey(market.Replace('_', '-'));
        }

        /// <summary>
        /// Gets the root item of the market's dictionary, built anew on each call.
        /// </summary>
        public static DictionaryConfigurationItem GetDictionary(string market)
        {
            return dictionaries[market.Replace('_', '-')]();
        }
    }
}
