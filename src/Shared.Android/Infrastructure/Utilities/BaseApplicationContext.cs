/*
 * Holds the context used for localized resources, falling back lazily to the application context
 * when none is set. When the market changes, it swaps in a locale-adjusted context.
 */
using Android.App;
using Android.Content;
using Shared.Android.Infrastructure.Localization;
using Shared.Core.Infrastructure.Localization;

namespace Shared.Android.Infrastructure.Utilities
{
    public static class BaseApplicationContext
    {
        private static Context context = null;

        public static Context Context
        {
            get
            {
                if (context == null)
                {
                    context = Application.Context;
                }
                return context;
            }

            set => context = value;
        }

        /// <summary>
        /// This methods refreshes <see cref="Context"/> with the changed region 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="newMarketInfo"></param>
        public static void OnMarketChanged(object sender, MarketInfo newMarketInfo)
        {
            if (Context != null)
            {
                // The context is replaced first, and the new language and region are then
                // persisted against the replaced context.
                Context = LocaleManager.SetLocale(Context, (IMarketization)null);
                LocaleManager.PersistLocale(Context, newMarketInfo.Language, newMarketInfo.Region);
            }
        }
    }
}
