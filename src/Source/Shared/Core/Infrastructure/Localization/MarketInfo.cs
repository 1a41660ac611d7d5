/*
 * Normalizes a language and region pair into a market value such as EN-US and derives its
 * localized display name. The constructor uppercases both parts and builds ValueAsString from the
 * primary language subtag, the region and a few per-language rewrites. It then looks up the
 * display name. Equality, hashing and ToString all use ValueAsString. MarketInfoExtensions formats
 * display names and checks hub and right-to-left membership against SupportedMarkets.
 */
using System;
using System.Globalization;
using System.Linq;
using Shared.Core.Infrastructure.Logging;

namespace Shared.Core.Infrastructure.Localization
{
    [System.Diagnostics.DebuggerDisplay("{LocalizedMarketInfoDisplayName}")]
    public sealed class MarketInfo
    {
        public MarketInfo(string language, string region)
        {
            // Null parts become empty strings, which makes ValueAsString empty.
            this.Language = language?.ToUpperInvariant() ?? string.Empty;
            this.Region = region?.ToUpperInvariant() ?? string.Empty;
            // Order matters: ValueAsString reads Language and Region, and the display-name lookup
            // below reads ValueAsString.
            this.ValueAsString = this.GetMarketString();
            // This call binds to the extension method in MarketInfoExtensions, because the member
            // of the same name here is a property.
            this.LocalizedMarketInfoDisplayName = this.GetLocalizedMarketInfoDisplayName();
        }

        /// <summary>
        /// Gets the market language. i.e. en
        /// </summary>
        public string Language { get; }

        /// <summary>
        /// Gets the market region. i.e. US
        /// </summary>
        public string Region { get; }

        /// <summary>
        /// Gets the market string representation. i.e. en-US
        /// </summary>
        public string ValueAsString { get; }

        public string LocalizedMarketInfoDisplayName { get; }

        private string GetMarketString()
        {
            // If either part is blank, the market is empty, and all such instances compare equal
            // to each other.
            if (string.IsNullOrWhiteSpace(this.Language) || string.IsNullOrWhiteSpace(this.Region))
            {
                return string.Empty;
            }

            // special handling for Catalan in Valencia since they are in ES region
            if (this.Language.Equals("ca-ES-Valencia", StringComparison.OrdinalIgnoreCase) && this.Region.Equals("ES", StringComparison.OrdinalIgnoreCase))
            {
                // Returned before any uppercasing, so this one value keeps its mixed case.
                return "ca-ES-Valencia";
            }

            var primaryLanguageTag = this.GetPrimaryLanguageTag();
            if (string.IsNullOrWhiteSpace(primaryLanguageTag))
            {
                return string.Empty;
            }

            // For example, EN-LATN-NG with region NG has the primary tag EN-LATN, which is cut at
            // its first dash to EN, giving EN-NG.
            if (primaryLanguageTag.StartsWith("ZH", StringComparison.OrdinalIgnoreCase) ||
                primaryLanguageTag.StartsWith("EN", StringComparison.OrdinalIgnoreCase) ||
                primaryLanguageTag.StartsWith("PT", StringComparison.OrdinalIgnoreCase) ||
                primaryLanguageTag.StartsWith("BN", StringComparison.OrdinalIgnoreCase))
            {
                // special handling for Chinese, English, Portuguese and Bengali since those use regions
                var index = primaryLanguageTag.IndexOf('-');
                // The check index > 1 requires at least two characters before the dash.
                if (index > 1)
                {
                    primaryLanguageTag = primaryLanguageTag.Substring(0, index);
                }
            }
            else if (primaryLanguageTag.StartsWith("PA", StringComparison.OrdinalIgnoreCase) && !primaryLanguageTag.Equals("PA-ARAB", StringComparison.OrdinalIgnoreCase))
            {
                // Any PA tag other than PA-ARAB collapses to PA, so PA-GURU becomes PA.
                primaryLanguageTag = "PA";
            }
            else
            {
                // The cases are uppercase because the constructor uppercased Language; tags not
                // listed pass through unchanged.
                switch (primaryLanguageTag)
                {
                    case "QUZ-LATN":
                        primaryLanguageTag = "QUZ";
                        break;
                    case "WO-LATN":
                        primaryLanguageTag = "WO";
                        break;
                    case "QUC-LATN":
                        primaryLanguageTag = "QUT-LATN";
                        break;
                    case "BS":
                        primaryLanguageTag = "BS-LATN";
                        break;
                }
            }

            // For example, SR-LATN with region RS gives SR-LATN-RS.
            return string.Format(CultureInfo.InvariantCulture, "{0}-{1}", primaryLanguageTag, this.Region).ToUpperInvariant();
        }

        /// <summary>
        /// Gets the primary language tag. It works for en-Latn-NG.
        /// </summary>
        /// <returns>Primary language tag</returns>
        public string GetPrimaryLanguageTag()
        {
            var primaryLanguageTag = this.Language;
            if (string.IsNullOrWhiteSpace(primaryLanguageTag))
            {
                // Null marks a blank language, which GetMarketString turns into an empty market.
                return null;
            }

            // Keeps a following four-letter subtag and drops any other: ZH-HANS-CN keeps ZH-HANS
            // because the second dash sits five positions after the first, while EN-US keeps only
            // EN.
            var index = this.Language.IndexOf('-');
            if (index > 0)
            {
                var secondDashPosition = this.Language.IndexOf('-', index + 1);
                secondDashPosition = secondDashPosition < 0 ? primaryLanguageTag.Length : secondDashPosition;
                if (secondDashPosition - index == 5)
                {
                    primaryLanguageTag = primaryLanguageTag.Substring(0, secondDashPosition);
                }
                else
                {
                    primaryLanguageTag = primaryLanguageTag.Substring(0, index);
                }
            }

            return primaryLanguageTag.ToUpperInvariant();
        }

        public override bool Equals(object other)
        {
            var otherMarket = other as MarketInfo;
            if (otherMarket == null)
            {
                return false;
            }

            // Compares the normalized strings ordinally and case-sensitively; GetHashCode uses the
            // same value, so hashing agrees with equality.
            return otherMarket.ValueAsString == this.ValueAsString;
        }

        public override int GetHashCode()
        {
            return this.ValueAsString.GetHashCode();
        }

        public override string ToString()
        {
            return this.ValueAsString;
        }
    }

    public static class MarketInfoExtensions
    {
        public static string GetLocalizedMarketInfoDisplayName(this MarketInfo marketInfo, bool useLanguageFormat = false)
        {
            // Throws NullReferenceException when marketInfo is null.
            return GetLocalizedMarketInfoDisplayName(marketInfo.ValueAsString, useLanguageFormat);
        }

        public static string GetLocalizedMarketInfoDisplayName(string market, bool useLanguageFormat = false)
        {
            string displayString = market;
            LocalizedMarketName localizedMarketName;
            // When the name is found, the result is "Region (Language)", or "Language (Region)"
            // when useLanguageFormat is set; otherwise the raw market string is returned and a
            // warning is logged.
            if (SupportedMarkets.LazyInstance.Value.LocalizedMarketNames.TryGetValue(market, out localizedMarketName))
            {
                var formatter = "{0} ({1})";

                if (useLanguageFormat)
                {
                    displayString = string.Format(CultureInfo.InvariantCulture, formatter, localizedMarketName.Language, localizedMarketName.Region);
                }
                else
                {
                    displayString = string.Format(CultureInfo.InvariantCulture, formatter, localizedMarketName.Region, localizedMarketName.Language);
                }
            }
            else
            {
                Logger.Instance.LogMessage(nameof(Marketization), LoggingLevel.Warning, "Could not find localized market name for {0}", market);
            }

            return displayString;
        }

        public static bool IsHubMarket(this MarketInfo marketInfo)
        {
            if (marketInfo == null)
            {
                return false;
            }

            // Checks the market string against the HubMarkets keys; a null market counts as
            // neither a hub nor a right-to-left market.
            return SupportedMarkets.LazyInstance.Value.HubMarkets.ContainsKey(marketInfo.ValueAsString);
        }

        public static bool IsRtlMarket(this MarketInfo marketInfo)
        {
            if (marketInfo == null)
            {
                return false;
            }

            return SupportedMarkets.LazyInstance.Value.RtlMarkets.Contains(marketInfo.ValueAsString);
        }
    }
}
