/*
 * Supplies the Android side of market and language selection. The constructor captures the
 * device's Java default locale, lets each override behaviour adjust it in turn, and stores the
 * validated persisted market through LocaleManager. DeviceLanguage and DeviceRegion read that
 * captured locale. IsValidLanguage checks a code against both the device's locales and
 * SupportedLanguages, and OnCurrentMarketChanged swaps the application context for one built with
 * the new market's locale. The device language and region lists are built lazily, once per
 * process.
 */
using Newtonsoft.Json.Linq;
using Shared.Android.Infrastructure.Utilities;
using Shared.Core.Infrastructure;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Settings;
using Android.Runtime;
using Java.Util;
using Calendar = System.Globalization.Calendar;

namespace Shared.Android.Infrastructure.Localization
{
    public sealed class AndroidMarketization : Marketization
    {
        /// <summary>
        /// Captured once at construction; LocaleManager.UpdateResources later overwrites
        /// Locale.Default, and this field keeps the earlier value.
        /// </summary>
        private readonly Java.Util.Locale originalDefaultLocale;

        private static readonly Lazy<List<string>> LazyAvailableLanguages = new Lazy<List<string>>(GetAvailableLanguages);

        private static readonly Lazy<List<string>> LazyAvailableRegions = new Lazy<List<string>>(GetAvailableRegions);

        /// <summary>
        /// Codes accepted by IsValidLanguage, compared without regard to case; a code must also
        /// appear in the device's locale list.
        /// </summary>
        private static readonly string[] SupportedLanguages =
        {
            "AR",
            "DA",
            "DE",
            "DE-AT",
            "DE-CH",
            "EL",
            "EN",
            "EN-AU",
            "EN-CA",
            "EN-GB",
            "EN-IN",
            "EN-US",
            "ES",
            "ES-AR",
            "ES-ES",
            "FI",
            "FR",
            "FR-BE",
            "FR-CA",
            "HE",
            "HI",
            "ID",
            "IT",
            "JA",
            "KO",
            "NB",
            "NL",
            "NL-BE",
            "PL",
            "PT",
            "PT-BR",
            "PT-PT",
            "RU",
            "SV",
            "TH",
            "TR",
            "VI",
            "ZH",
            "ZH-HK",
            "ZH-HANT-HK",
            "ZH-TW",
            "ZH-HANT-TW"
        };

        public AndroidMarketization(ISettingsContainer settings, IList<ILocaleOverrideBehaviour> behaviours = null) : base(settings)
        {
            originalDefaultLocale = Java.Util.Locale.Default;
            // If any behaviour has been specified, then process locale to make sure it meets specified needs
            if (behaviours != null)
            {
                foreach (var behaviour in behaviours)
                {
                    // Behaviours run in list order, and each one receives the previous one's
                    // result.
                    originalDefaultLocale = behaviour.Run(originalDefaultLocale);
                }
            }
            // check if locale language matches last used language by user, and force it if not.
            var persistedMarketInfo = GetValidatedPersistedMarket();
            // save last used locale so on next app restarts we already know how to apply correct locale really early in the app lifecycle...
            if (persistedMarketInfo != null)
            {
                // Only a non-null validated market is written to preferences.
                LocaleManager.PersistLocale(BaseApplicationContext.Context, persistedMarketInfo.Language, persistedMarketInfo.Region);
            }
        }

        public override string DeviceLanguage
        {
            get
            {
                var language = originalDefaultLocale.Language;
                // Java reports Indonesian as 'in'; mapping it to 'ID' lets it match the
                // SupportedLanguages entry. Any other code is only uppercased, so 'de' gives 'DE'.
                if (String.Compare(language, "in", StringComparison.InvariantCultureIgnoreCase) == 0) language = "ID";

                return language.ToUpperInvariant();
            }
        }

        /// <summary>
        /// Country code of the captured locale, uppercased; it is empty when that locale has no
        /// country.
        /// </summary>
        public override string DeviceRegion => originalDefaultLocale.Country.ToUpperInvariant();

        /***
         ** These methods will return calendars that Java.Util.Locale
         ** supports, but they are not supported by .NET. If don't
         ** override this method, those calendars will be null.
         **/
        [Preserve]
        public new Calendar[] GetCalendars()
        {
            // Returns new calendar instances on every call, and the list does not depend on the
            // current locale.
            return new Calendar[]
            {
                new ChineseLunisolarCalendar(),
                new System.Globalization.GregorianCalendar(),
                new System.Globalization.HebrewCalendar(),
                new System.Globalization.HijriCalendar(),
                new System.Globalization.JapaneseCalendar(),
                new System.Globalization.JapaneseLunisolarCalendar(),
                new System.Globalization.JulianCalendar(),
                new System.Globalization.KoreanCalendar(),
                new System.Globalization.KoreanLunisolarCalendar(),
                new System.Globalization.PersianCalendar(),
                new System.Globalization.TaiwanCalendar(),
                new System.Globalization.TaiwanLunisolarCalendar(),
                new System.Globalization.ThaiBuddhistCalendar(),
                new System.Globalization.UmAlQuraCalendar(),
            };
        }

        /// <summary>
        /// Builds bare language codes plus language-country pairs. For locales en and en_US the
        /// languages are en and en, and the pairs are 'en-' and 'en-US'; the union gives en, en-
        /// and en-US. 'ID' is added when Indonesian appears as 'in'.
        /// </summary>
        private static List<string> GetAvailableLanguages()
        {
            var locales = Java.Util.Locale.GetAvailableLocales();

            var languages = locales.Select(locale => locale.Language).ToList();

            var combinedLanguages = from locale in locales
                                    select locale.Language + "-" + locale.Country;

            if (languages.Contains("in", StringComparer.OrdinalIgnoreCase)) languages.Add("ID");

            return languages.Union(combinedLanguages).Distinct().OrderBy(language => language).ToList();
        }

        /// <summary>
        /// Country codes of every available locale, deduplicated and sorted; locales without a
        /// country add an empty string.
        /// </summary>
        private static List<string> GetAvailableRegions()
        {
            var locales = Java.Util.Locale.GetAvailableLocales();

            var regions = (from locale in locales
                           select locale.Country).Distinct().OrderBy(country => country).ToList();

            return regions;
        }

        protected override bool IsValidLanguage(string language)
        {
            // Both checks ignore case, so 'de-AT' passes on a device with a de_AT locale because
            // SupportedLanguages holds 'DE-AT'.
            var valid = LazyAvailableLanguages.Value.Contains(language, StringComparer.OrdinalIgnoreCase) && SupportedLanguages.Contains(language, StringComparer.OrdinalIgnoreCase);
            if (!valid)
            {
                Logger.Instance.LogMessage(GetType().Name, LoggingLevel.Information, "Language '{0}' is not supported on this device.", language);
            }
            return valid;
        }


        /*
         NOTE: This is a generic override of the Marketization behave to enable platform-specific configuration
        */
        protected override void OnCurrentMarketChanged(MarketInfo marketInfo)
        {
            // A null market is ignored and leaves the resources unchanged.
            if (marketInfo != null)
            {
                Logger.Instance.LogMessage(GetType().Name, LoggingLevel.Information, "Updating Resources for market '{0}' with locale '{1} {2}'", marketInfo, marketInfo.Language, marketInfo.Region);

                // apply the changes to the base context and all its decendants
                var source = BaseApplicationContext.Context;
                // Looks up the static non-public '_context' field of the Android Application type
                // by reflection, so it can be given the localized context too.
                var fieldInfo = typeof(global::Android.App.Application).GetField("_context", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                // SetLocale also replaces Java's default locale as a side effect.
                source = LocaleManager.SetLocale(source, this);
                fieldInfo.SetValue(null, source);

                // also update the base static context
                BaseApplicationContext.Context = source;
            }
        }

        protected override Func<MarketInfo, bool> GetSupportedPlatformMarketsFilter()
        {
            Func<MarketInfo, bool> filter = (market) =>
            {
                // Simplified Chinese markets in any of these three spellings are excluded, as is
                // any market reported as right-to-left; every other market passes.
                if (market.ValueAsString.Equals("ZH-CN", StringComparison.OrdinalIgnoreCase)
                    || market.ValueAsString.Equals("ZH-Hans", StringComparison.OrdinalIgnoreCase)
                    || market.ValueAsString.Equals("ZH-Hans-CN", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                if (market.IsRtlMarket())
                    return false;

                return true;
            };
            return filter;
        }
    }

}
