namespace Shared.Core.Infrastructure.Localization
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using Shared.Core.Infrastructure.Logging;

    /// <summary>
    /// This is a wrapper around the supported markets.
    /// </summary>
    public sealed class SupportedMarkets
    {
        /// <summary>
        /// Single shared instance behind a private constructor; Lazy's default mode builds it once
        /// even under concurrent first access.
        /// </summary>
        public static readonly Lazy<SupportedMarkets> LazyInstance = new Lazy<SupportedMarkets>(() => new SupportedMarkets());

        /// <summary>
        /// Maps a language tag to market codes, which may be ';'-separated. Keys match
        /// case-insensitively.
        /// </summary>
        private static readonly Lazy<Dictionary<string, string>> LazySupportedMarketsByLanguage = new Lazy<Dictionary<string, string>>(() =>
        {
            return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "de", "de-DE" },
                { "en", "en-US" },
                { "es", "es-ES" },
                { "fr", "fr-FR" },
                { "it", "it-IT" },
                { "ja", "ja-JP" },
                { "ko", "ko-KR" },
                { "pt", "pt-BR" },
                { "ru", "ru-RU" },
                { "zh-hans", "zh-CN" },
                { "zh-hant", "zh-TW" }
            };
        });

        /// <summary>
        /// Kept as a separate table so OverrideLanguageMarket changes language lookups but never
        /// language-pack lookups.
        /// </summary>
        private static readonly Lazy<Dictionary<string, string>> LazySupportedMarketsByLanguagePack = new Lazy<Dictionary<string, string>>(() =>
        {
            return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "de", "de-DE" },
                { "en", "en-US" },
                { "es", "es-ES" },
                { "fr", "fr-FR" },
                { "it", "it-IT" },
                { "ja", "ja-JP" },
                { "ko", "ko-KR" },
                { "pt", "pt-BR" },
                { "ru", "ru-RU" },
                { "zh-hans", "zh-CN" },
                { "zh-hant", "zh-TW" }
            };
        });

        private SupportedMarkets()
        {
        }

        // All supported markets by language
        public IDictionary<string, string> SupportedMarketsByLanguage
        {
            get
            {
                return LazySupportedMarketsByLanguage.Value;
            }
        }

        /// <summary>
        /// Performs a hierarchical lookup.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <returns>
        /// The list of locations supported by the language.
        /// </returns>
        public List<string> LookupByLanguage(string language)
        {
            return this.LookupByLanguageSubStrings(language, LazySupportedMarketsByLanguage.Value);
        }

        /// <summary>
        /// Performs a hierarchical lookup.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <param name="supportedMarkets">Supported markets.</param>
        /// <returns>
        /// The list of locations supported by the language.
        /// </returns>
        public List<string> LookupByLanguageSubStrings(string language, Dictionary<string, string> supportedMarkets)
        {
            // Drops one trailing subtag per pass: "zh-Hans-HK" tries "zh-Hans-HK", then "zh-Hans",
            // which gives ["zh-CN"]; "en-GB" falls back to "en", which gives ["en-US"]. Null or
            // blank input gives an empty list.
            while (!string.IsNullOrWhiteSpace(language))
            {
                string locations = null;
                if (supportedMarkets.TryGetValue(language, out locations))
                {
                    // Split keeps empty segments, so "a;;b" yields three entries, unlike
                    // LookupByRegion, which drops blanks.
                    return locations.Split(new[] { ';' }).ToList();
                }

                // When no hyphen is left, the language becomes empty and the loop ends.
                int index = language.LastIndexOf('-');
                if (index > 0)
                {
                    language = language.Substring(0, index);
                }
                else
                {
                    language = string.Empty;
                }
            }

            return new List<string>();
        }

        /// <summary>
        /// Gets the set of supported markets by looking at the installed language packs.
        /// </summary>
        /// <param name="installedLanguages">The installed languages. It should include subtiles E.g en-US.</param>
        /// <returns>
        /// HashSet containing the supported markets
        /// </returns>
        public HashSet<string> GetSupportedMarketsByLanguagePacks(IEnumerable<string> installedLanguages)
        {
            HashSet<string> supportedMarkets = new HashSet<string>();
            foreach (string language in installedLanguages)
            {
                List<string> symbols = this.LookupInSupportedMarketsByLangPack(language);
                // Languages without a match are logged and skipped. Codes are lower-cased first
                // because the set itself compares case-sensitively, so "de-DE" and "DE-de"
                // collapse into one entry.
                if (symbols.Any())
                {
                    foreach (string symbol in symbols)
                    {
                        supportedMarkets.Add(symbol.ToLowerInvariant());
                    }
                }
                else
                {
                    Logger.Instance.LogMessage("Marketization", LoggingLevel.Warning, string.Format(CultureInfo.InvariantCulture, "No supported markets for installed language: {0}", language));
                }
            }

            return supportedMarkets;
        }

        /// <summary>
        /// Performs a hierarchical lookup for language packs.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <returns>
        /// The list of locations supported by the language.
        /// </returns>
        public List<string> LookupInSupportedMarketsByLangPack(string language)
        {
            return this.LookupByLanguageSubStrings(language, LazySupportedMarketsByLanguagePack.Value);
        }

        /// <summary>
        /// Overrides the supported markets for language.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <param name="locations">The locations.</param>
        public void OverrideLanguageMarket(string language, string locations)
        {
            // Writes into the shared static table, so the change applies to every caller and to
            // SupportedMarketsByLanguage for the rest of the process.
            LazySupportedMarketsByLanguage.Value[language] = locations;
        }

        // All supported markets by region
        public IDictionary<string, string> SupportedMarketsByRegion
        {
            get
            {
                return LazySupportedMarketsByRegion.Value;
            }
        }

        /// <summary>
        /// Keys are two-letter region codes, matched case-insensitively.
        /// </summary>
        private static readonly Lazy<Dictionary<string, string>> LazySupportedMarketsByRegion = new Lazy<Dictionary<string, string>>(() =>
        {
            return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "DE", "de-DE" },
                { "US", "en-US" },
                { "ES", "es-ES" },
                { "FR", "fr-FR" },
                { "IT", "it-IT" },
                { "JP", "ja-JP" },
                { "KR", "ko-KR" },
                { "BR", "pt-BR" },
                { "RU", "ru-RU" },
                { "CN", "zh-CN" },
                { "TW", "zh-TW" }
            };
        });

        /// <summary>
        /// Performs a lookup for a region.
        /// </summary>
        /// <param name="region">The region.</param>
        /// <returns>
        /// The list of locations supported by the region.
        /// </returns>
        public IEnumerable<string> LookupByRegion(string region)
        {
            string locations = null;
            // A null region makes TryGetValue throw ArgumentNullException.
            if (LazySupportedMarketsByRegion.Value.TryGetValue(region, out locations))
            {
                // Blank segments are dropped, so "en-US;" gives one entry. The result is lazy and
                // splits again each time it is enumerated.
                return locations.Split(new[] { ';' }).Where(market => !string.IsNullOrWhiteSpace(market));
            }
            return new List<string>();
        }

        private static readonly Lazy<IEnumerable<string>> LazySupportedMarkets = new Lazy<IEnumerable<string>>(() =>
        {
            // Entries are upper case, but the set ignores case, so "de-de" is found too.
            return new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                    "DE-DE",
                    "EN-US",
                    "ES-ES",
                    "FR-FR",
                    "IT-IT",
                    "JA-JP",
                    "KO-KR",
                    "PT-BR",
                    "RU-RU",
                    "ZH-CN",
                    "ZH-TW"
            };
        });

        /// <summary>
        /// Gets all supported markets.
        /// </summary>
        public IEnumerable<string> AllSupportedMarkets
        {
            get
            {
                return LazySupportedMarkets.Value;
            }
        }

        private static readonly Lazy<Dictionary<string, string>> LazyHubMarkets = new Lazy<Dictionary<string, string>>(() =>
        {
            return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "ar-ae", "ar-bh;ar-iq;ar-jo;ar-kw;ar-lb;ar-om;ar-ps;ar-qa;ar-sy;ar-ye" },
                { "ar-eg", "ar-dz;ar-ly;ar-ma;ar-tn" },
                { "en-ae", "en-bh;en-dz;en-iq;en-jo;en-kw;en-ly;en-lb;en-ma;en-om;en-ps;en-qa;en-tn;en-sy;en-ye" },
                { "es-xl", "es-cr;es-do;es-ec;es-sv;es-gt;es-hn;es-ni;es-pa;es-py;es-uy;es-bo" },
                { "en-xl", "en-US;en-AU;en-CA;en-GB;en-IE;en-IN;en-NZ;en-PH;en-SG;en-ZA;en-MY;en-AE" }
            };
        });

        /// <summary>
        /// Gets the hub markets.
        /// </summary>
        /// <value>
        /// The hub markets.
        /// </value>
        public IDictionary<string, string> HubMarkets
        {
            get
            {
                return LazyHubMarkets.Value;
            }
        }

        /// <summary>
        /// Looksup for hub market.
        /// </summary>
        /// <param name="market">The market.</param>
        /// <returns>hub market for the specific market</returns>
        /// <remarks>hub markets are used to decrease the trouble of adding all markets to feature json.  We can define feature
        /// targeting using hub market and the hub market will be applied to all markets defined in that hub</remarks>
        public string LookupHubMarkets(string market)
        {
            // Matches by substring of the whole ';'-joined list, so any fragment of a listed code
            // also matches; the first hub in enumeration order wins. Example: "en-IE" gives
            // "en-xl". No match yields null, and a null market throws.
            return LazyHubMarkets.Value.FirstOrDefault(x => x.Value.ToLowerInvariant().Contains(market.ToLowerInvariant())).Key;
        }

        /// <summary>
        /// Localized market names for more friendly display.
        /// </summary>
        private static readonly Lazy<Dictionary<string, LocalizedMarketName>> LazyLocalizedMarketNames = new Lazy<Dictionary<string, LocalizedMarketName>>(() =>
        {
            // Keys are lower case and looked up case-insensitively. "es-us" appears here but in
            // none of the other tables.
            return new Dictionary<string, LocalizedMarketName>(StringComparer.OrdinalIgnoreCase)
            {
                { "es-us", new LocalizedMarketName("United States", "español") },
                { "de-de", new LocalizedMarketName("Deutschland", "Deutsch") },
                { "es-es", new LocalizedMarketName("España", "español") },
                { "fr-fr", new LocalizedMarketName("France", "français") },
                { "it-it", new LocalizedMarketName("Italia", "italiano") },
                { "ja-jp", new LocalizedMarketName("日本", "日本語") },
                { "ko-kr", new LocalizedMarketName("한국", "한국어") },
                { "pt-br", new LocalizedMarketName("Brasil", "português") },
                { "ru-ru", new LocalizedMarketName("Россия", "Pусский") },
                { "zh-cn", new LocalizedMarketName("中华人民共和国", "简体中文") },
                { "zh-tw", new LocalizedMarketName("台灣", "繁體中文") }
            };
        });

        /// <summary>
        /// Localized market names for more friendly display.
        /// </summary>
        public IDictionary<string, LocalizedMarketName> LocalizedMarketNames
        {
            get { return LazyLocalizedMarketNames.Value; }
        }

        /// <summary>
        /// Gets the right-to-left language version of the market information.
        /// </summary>
        /// <value>
        /// Right-to-left language version of the market.
        /// </value>
        public IEnumerable<string> RtlMarkets => RTLMarkets;

        /// <summary>
        /// Right-to-left language markets.
        /// </summary>
        private static readonly HashSet<string> RTLMarkets = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "AR-AE", "AR-EG", "AR-SA", "HE-IL" };
    }
}
