/*
 * Applies a locale to an Android context and stores the chosen language and region in the default
 * shared preferences.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Logging;
using Uri = Android.Net.Uri;

namespace Shared.Android.Infrastructure.Localization
{
    public static class LocaleManager
    {
        private const string LocaleLanguageKey = "LocaleLanguage";
        private const string LocaleRegionKey = "LocaleRegion";

        public static Context SetLocale(Context c, IMarketization marketizationInstance = null)
        {
            // With no marketization passed in, the instance is resolved from Locator.
            var currentMarket = (marketizationInstance ?? Locator.Instance.Resolve<IMarketization>()).GetCurrentMarketInfo();
            var locale = new Java.Util.Locale(currentMarket.Language, currentMarket.Region);
            return UpdateResources(c, locale);
        }

        public static Context SetLocale(Context c, Java.Util.Locale locale)
        {
            return UpdateResources(c, locale);
        }

        public static Context UpdateResources(Context context, Java.Util.Locale locale)
        {
            try
            {
                // Changes Java's process-wide default locale before the resources are touched.
                Java.Util.Locale.Default = locale;
                var resources = context.Resources;
                var config = new Configuration(resources.Configuration);
                // On API 17 and later, a new configuration context is created and returned;
                // earlier versions update the given context's resources in place and return that
                // same context.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
                {
                    config.SetLocale(locale);
                    context = context.CreateConfigurationContext(config);
                }
                else
                {
                    config.Locale = locale;
                    resources.UpdateConfiguration(config, resources.DisplayMetrics);
                }
            }
            catch (InvalidOperationException)
            {
            }

            // If InvalidOperationException was thrown, it is ignored and the context as it stood
            // at that point is returned.
            return context;
        }

        public static void PersistLocale(Context context, string language, string country)
        {
            using (var preferences = PreferenceManager.GetDefaultSharedPreferences(context))
            using (var editor = preferences.Edit())
            {
                editor.PutString(LocaleLanguageKey, language);
                editor.PutString(LocaleRegionKey, country);
                // Apply writes the preferences in the background and does not report failure.
                editor.Apply();
            }
        }
    }
}
