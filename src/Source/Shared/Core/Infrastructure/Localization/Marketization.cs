/*
 * Resolves and persists the app's current market. The current market comes, in order, from a
 * persisted choice that still matches the device language and region, from DeriveMarketFor on
 * those device values, or from the EN-US default. It stays cached until SetPrimaryLanguage clears
 * it. Supported markets come from SupportedMarkets, are filtered by virtual hooks and are cached
 * after first use. TryOnMarketUpdating switches markets and stores each as device language, region
 * and market. GetMarketSuggestion builds a recommended list from the same data, and
 * ShouldPromptUserForMarket decides whether to ask the user.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Settings;

namespace Shared.Core.Infrastructure.Localization
{
    public class Marketization : IMarketization
    {
        /// <summary>
        /// Settings key whose value has the form "language;region;market"; SetPersistedMarket
        /// writes it and GetPersistedMarketComponents splits it back.
        /// </summary>
        public const string LanguageLocationAndMarketKey = "LanguageLocationAndMarket";
        public const string PreviousMarketKey = "PreviousMarket";
        /// <summary>
        /// Upper bound on RecommendedMarkets in GetMarketSuggestion.
        /// </summary>
        private const int MaxRecommendedMarkets = 4;
        /// <summary>
        /// Cache of the resolved market; null means GetCurrentMarketInfo must resolve it again.
        /// </summary>
        private MarketInfo currentMarketInfo;
        /// <summary>
        /// Computed on the first GetAllSupportedMarkets call and reused afterwards, so the filter
        /// hooks are consulted only once.
        /// </summary>
        private IList<MarketInfo> supportedMarkets;
        /// <summary>
        /// Makes the first SetPrimaryLanguage call notify even when the market did not change.
        /// </summary>
        private bool primaryLanguageSet = false;

        public Marketization(ISettingsContainer settings)
        {
            this.Settings = settings;
            this.DefaultMarket = new MarketInfo("EN", "US");
            // Read once here, so changing SkipMarketDetectionAndSuggestion later does not alter
            // FallbackMarket.
            this.FallbackMarket = MarketizationSettings.SkipMarketDetectionAndSuggestion ? "ROW" : this.DefaultMarket.ValueAsString;
            // The base values are empty; subclasses can override DeviceLanguage and DeviceRegion
            // to supply device values.
            this.DeviceLanguage = string.Empty;
            this.DeviceRegion = string.Empty;
        }

        protected ISettingsContainer Settings { get; }

        public virtual string DeviceLanguage { get; }

        public virtual string DeviceRegion { get; }

        public MarketInfo DefaultMarket { get; protected set; }

        public string FallbackMarket { get; protected set; }

        public IList<MarketInfo> GetAllSupportedMarkets()
        {
            if (this.supportedMarkets != null)
            {
                return this.supportedMarkets;
            }

            Func<MarketInfo, bool> platformMarketsFilter = market => true;
            Func<MarketInfo, bool> appMarketsFilter = market => true;

            // Unparseable entries become DefaultMarket, and Distinct then collapses duplicates by
            // ValueAsString before sorting by display name. For example, an entry without a dash
            // turns into EN-US and merges with an existing EN-US.
            this.supportedMarkets = SupportedMarkets.LazyInstance.Value.AllSupportedMarkets
                .Select(market => this.ParseMarket(market) ?? this.DefaultMarket)
                .Where(this.GetSupportedPlatformMarketsFilter() ?? platformMarketsFilter)
                .Where(this.GetSupportedAppMarketFilter() ?? appMarketsFilter)
                .Distinct()
                .OrderBy(market => market.LocalizedMarketInfoDisplayName)
                .ToList();

            return this.supportedMarkets;
        }

        protected virtual Func<MarketInfo, bool> GetSupportedPlatformMarketsFilter() => null;

        protected virtual Func<MarketInfo, bool> GetSupportedAppMarketFilter() => null;

        public bool IsSupportedMarket(string marketString)
        {
            // Compares strings case-insensitively, while the MarketInfo overload below uses
            // case-sensitive Equals; a null string matches nothing.
            return this.GetAllSupportedMarkets().Any(market => market.ValueAsString.Equals(marketString, StringComparison.OrdinalIgnoreCase));
        }

        public bool IsSupportedMarket(MarketInfo marketInfo)
        {
            return this.GetAllSupportedMarkets().Any(market => market.Equals(marketInfo));
        }

        public string GetCurrentMarket()
        {
            return this.GetCurrentMarketInfo()?.ValueAsString;
        }

        public MarketInfo GetCurrentMarketInfo()
        {
            if (this.currentMarketInfo != null)
            {
                return this.currentMarketInfo;
            }

            // Null when nothing is stored or when the stored device language or region no longer
            // match, which sends resolution on to DeriveMarketFor.
            var market = this.GetValidatedPersistedMarket();

            if (!this.IsSupportedMarket(market))
            {
                market = this.DeriveMarketFor(this.DeviceLanguage, this.DeviceRegion);

                if (!this.IsSupportedMarket(market))
                {
                    market = this.DefaultMarket;
                }
            }

            // The result is cached whichever step chose it, so later calls skip resolution until
            // SetPrimaryLanguage clears the cache.
            this.currentMarketInfo = market;
            Logger.Instance.LogMessage(nameof(Marketization), LoggingLevel.Information, "Setting Current Market to {0}", this.currentMarketInfo);
            return this.currentMarketInfo;
        }

        public bool TryOnMarketUpdating(string market, out MarketInfo marketInfo, bool persistBetweenSessions = true)
        {
            // A null market throws here. A string that ParseMarket cannot read yields a null
            // marketInfo, which the overload below rejects with NotSupportedException instead of
            // returning false.
            ArgumentValidator.ValidateNull(nameof(market), market);
            marketInfo = this.ParseMarket(market);
            return this.TryOnMarketUpdating(marketInfo, persistBetweenSessions);
        }

        public bool TryOnMarketUpdating(MarketInfo marketInfo, bool persistBetweenSessions = true)
        {
            if (!this.IsSupportedMarket(marketInfo?.ValueAsString))
            {
                throw new NotSupportedException("Market not supported.");
            }

            // The previous market is captured before the overwrite so the change check can compare
            // old and new; persisting still happens when the two are equal.
            var previousMarketInfo = this.currentMarketInfo;
            this.currentMarketInfo = marketInfo;

            if (persistBetweenSessions)
            {
                this.SetPersistedMarket(this.currentMarketInfo);
            }

            // A null previous market counts as a change.
            if (!marketInfo.Equals(previousMarketInfo))
            {
                this.OnCurrentMarketChanged(marketInfo);
                return true;
            }

            return false;
        }

        public void SetPrimaryLanguage()
        {
            var previousMarketInfo = this.currentMarketInfo;
            // Clearing the cache forces GetCurrentMarketInfo to resolve again from persisted and
            // device data.
            this.currentMarketInfo = null;
            this.currentMarketInfo = this.GetCurrentMarketInfo();

            if (!this.primaryLanguageSet)
            {
                this.primaryLanguageSet = true;
                this.OnCurrentMarketChanged(this.currentMarketInfo);
            }
            else if (previousMarketInfo == null || !previousMarketInfo.Equals(this.currentMarketInfo))
            {
                this.OnCurrentMarketChanged(this.currentMarketInfo);
            }
        }

        protected virtual void OnCurrentMarketChanged(MarketInfo marketInfo)
        {
        }

        protected void SetPersistedMarket(MarketInfo marketInfo)
        {
            // With the base class's empty device values, EN-US is stored as ";;EN-US".
            var value = string.Format(CultureInfo.InvariantCulture, "{0};{1};{2}", this.DeviceLanguage, this.DeviceRegion, marketInfo.ValueAsString);
            this.Settings.AddOrUpdateValue(LanguageLocationAndMarketKey, value);
        }

        private string[] GetPersistedMarketComponents()
        {
            try
            {
                var phl = this.Settings.GetValueOrDefault(LanguageLocationAndMarketKey, string.Empty)?.Split(';');
                // An unset key yields an empty string, which splits into one element and is
                // rejected like any other value without exactly three parts.
                if (phl == null || phl.Length != 3) // Invalid format
                {
                    return null;
                }

                return phl;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogMessage(nameof(Marketization), LoggingLevel.Error, string.Format(CultureInfo.InvariantCulture, "Failed to get persisted market components. Exception: {0}", ex.Message));
            }

            return null;
        }

        public string GetPersistedMarketString()
        {
            var phl = this.GetPersistedMarketComponents();
            if (phl == null || phl.Length != 3)
            {
                return null;
            }

            return phl[2];
        }

        public MarketInfo GetValidatedPersistedMarket()
        {
            var phl = this.GetPersistedMarketComponents();
            if (phl == null || phl.Length != 3)
            {
                return null;
            }

            var language = phl[0];
            var location = phl[1];
            var market = phl[2];

            // Check if persisted market matches "device-detected" one.
            if (!language.Equals(this.DeviceLanguage, StringComparison.OrdinalIgnoreCase) ||
                !location.Equals(this.DeviceRegion, StringComparison.OrdinalIgnoreCase))
            {
                // A change in device language or region discards the stored choice, so the market
                // is derived again from the device.
                return null;
            }

            return this.ParseMarket(market);
        }

        public MarketInfo DeriveMarketFor(string language, string region)
        {
            // Tried in order: a hub market mapped from the candidate, the candidate itself, the
            // first market for the region (only with DisablePrimaryLanguageOverride), the raw
            // device pair when detection is skipped, a language match, the device pair if
            // supported, and finally the candidate even if unsupported.
            var candidate = new MarketInfo(language, region);

            var hubMarket = SupportedMarkets.LazyInstance.Value.LookupHubMarkets(candidate.ValueAsString);
            if (!string.IsNullOrWhiteSpace(hubMarket))
            {
                candidate = this.ParseMarket(hubMarket);
                // The later region and language lookups use the hub market's parts rather than the
                // caller's.
                language = candidate.Language;
                region = candidate.Region;
                if (this.IsSupportedMarket(candidate))
                {
                    return candidate;
                }
            }

            if (this.IsSupportedMarket(candidate))
            {
                return candidate;
            }

            MarketInfo regionMatch = null;
            var regionMatchesList = SupportedMarkets.LazyInstance.Value.LookupByRegion(region);
            if (regionMatchesList.Any())
            {
                regionMatch = this.ParseMarket(regionMatchesList.First());
                if (MarketizationSettings.DisablePrimaryLanguageOverride && this.IsSupportedMarket(regionMatch))
                {
                    return regionMatch;
                }
            }

            // Save Device Language and Location for future comparison.
            var deviceLanguageAndLocation = new MarketInfo(this.DeviceLanguage, this.DeviceRegion);

            if (MarketizationSettings.SkipMarketDetectionAndSuggestion)
            {
                // Returned without a support check, so a caller may receive a market outside the
                // supported list.
                return deviceLanguageAndLocation;
            }

            MarketInfo languageMatch = null;
            // Attempt to find language (i.e. "ZH" or "EN-US" in the case of Region') equal match
            var languageMatchesList = SupportedMarkets.LazyInstance.Value.LookupByLanguage(language);
            // Preference order: the full candidate string listed for the language, then the bare
            // language string, then the first listed market. An empty list gives FirstOrDefault
            // null, ParseMarket null and no match.
            if (languageMatchesList.Any(market => market.Equals(candidate.ValueAsString, StringComparison.OrdinalIgnoreCase)))
            {
                languageMatch = candidate;
            }
            else if (languageMatchesList.Any(market => market.Equals(language, StringComparison.OrdinalIgnoreCase)))
            {
                languageMatch = this.ParseMarket(language);
            }
            else
            {
                languageMatch = this.ParseMarket(languageMatchesList.FirstOrDefault());
            }

            if (this.IsSupportedMarket(languageMatch))
            {
                return languageMatch;
            }

            // If none match return device detected market
            if (this.IsSupportedMarket(deviceLanguageAndLocation))
            {
                return deviceLanguageAndLocation;
            }

            // In the case API-provided "language" and "region" are disjoint (i.e. HK-KO), return best guess provided by API.
            return candidate;
        }

        /// <summary>
        /// Validation hooks for ParseMarket; the base accepts every language and region.
        /// </summary>
        protected virtual bool IsValidLanguage(string language) => true;

        protected virtual bool IsValidRegion(string region) => true;

        public MarketInfo ParseMarket(string marketString)
        {
            if (!string.IsNullOrWhiteSpace(marketString))
            {
                // Splits at the last dash, so ZH-HANS-CN gives language ZH-HANS and region CN; a
                // string without a dash yields null.
                int lastDashPosition = marketString.LastIndexOf('-');
                if (lastDashPosition >= 0)
                {
                    var language = marketString.Substring(0, lastDashPosition).ToUpperInvariant();
                    var region = marketString.Substring(lastDashPosition + 1).ToUpperInvariant();

                    // in the case of CA-ES-Valencia, we need to make sure we set everything properly
                    if (marketString.Equals("ca-es-Valencia", StringComparison.OrdinalIgnoreCase))
                    {
                        // Splitting at the last dash would give CA-ES and VALENCIA, so the whole
                        // string becomes the language instead.
                        language = marketString;
                        region = "ES";
                    }

                    if (!this.IsValidLanguage(language))
                    {
                        return null;
                    }

                    if (!this.IsValidRegion(region))
                    {
                        return null;
                    }

                    return new MarketInfo(language, region);
                }
            }

            return null;
        }

        public bool ShouldPromptUserForMarket()
        {
            // The stored market is read without the device check used by GetCurrentMarketInfo.
            // When the current market is resolved after a device change, it can therefore differ
            // from the stored one, and the user is prompted.
            var persistedMarket = this.GetPersistedMarketString();
            var deviceLanguageAndLocation = new MarketInfo(this.DeviceLanguage, this.DeviceRegion);

            if (string.IsNullOrWhiteSpace(persistedMarket))
            {
                // With nothing stored, the user is prompted only when the device's own language
                // and region pair is not a supported market.
                return !this.IsSupportedMarket(deviceLanguageAndLocation);
            }

            var currentMarket = this.GetCurrentMarketInfo();
            if (!string.IsNullOrWhiteSpace(persistedMarket) && !currentMarket.ValueAsString.Equals(persistedMarket, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            var persistedMarketInfo = this.ParseMarket(persistedMarket);
            if (!this.IsSupportedMarket(persistedMarketInfo))
            {
                return true;
            }

            return false;
        }

        // Recommends up to four markets: the current market, the persisted market, then markets
        // matching the device region and the device language.
        public MarketSuggestion GetMarketSuggestion()
        {
            List<MarketInfo> recommendedMarkets = new List<MarketInfo>();

            // Add the current market.
            recommendedMarkets.Add(this.GetCurrentMarketInfo());

            // Add the persisted market if it is not present.
            var storedMarket = this.GetValidatedPersistedMarket();
            // A null stored market fails IsSupportedMarket, so it is never added.
            if (this.IsSupportedMarket(storedMarket) && !recommendedMarkets.Contains(storedMarket))
            {
                recommendedMarkets.Add(storedMarket);
            }

            // Add markets based on Device geo-location, then on Device language
            foreach (var regionMarket in SupportedMarkets.LazyInstance.Value.LookupByRegion(this.DeviceRegion)
                .Select(market => this.ParseMarket(market))
                .Where(market => this.IsSupportedMarket(market))
                .Except(recommendedMarkets)
                .Take(2))
            {
                recommendedMarkets.Add(regionMarket);
            }

            // Both loops parse the lookup results and drop nulls and unsupported markets through
            // IsSupportedMarket. They skip markets already recommended, by MarketInfo equality,
            // and each adds at most two.
            foreach (var languageMarket in SupportedMarkets.LazyInstance.Value.LookupByLanguage(this.DeviceLanguage)
                .Select(market => this.ParseMarket(market))
                .Where(market => this.IsSupportedMarket(market))
                .Except(recommendedMarkets)
                .Take(2))
            {
                recommendedMarkets.Add(languageMarket);
            }

            // The current market, the stored market, two region markets and two language markets
            // can make six; Take keeps the first four, so language markets are the first to be
            // dropped.
            recommendedMarkets = recommendedMarkets
                .Distinct()
                .Take(Marketization.MaxRecommendedMarkets)
                .ToList();

            // Compute the other markets not in the recommended list
            var otherMarkets = this.GetAllSupportedMarkets().Except(recommendedMarkets).ToList();

            return new MarketSuggestion
            {
                RecommendedMarkets = recommendedMarkets,
                OtherMarkets = otherMarkets,
            };
        }
    }
}
