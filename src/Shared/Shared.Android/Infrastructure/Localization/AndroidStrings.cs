/*
 * Looks up Android string resources by name and returns '$key$' when the name is unknown or its
 * text is empty.
 */
using System;
using Android.Content;
using Shared.Core.Infrastructure.Localization;
using Shared.Android.Infrastructure.Utilities;

namespace Shared.Android.Infrastructure.Localization
{
    public sealed class AndroidStrings : IStrings
    {
        private readonly IMarketization marketization;

        public AndroidStrings(IMarketization marketization)
        {
            this.marketization = marketization;
        }

        public string GetString(string key, Context context)
        {
            // Null, empty or whitespace keys throw ArgumentException.
            if (String.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException("key");
            }

            marketization.GetCurrentMarketInfo();

            // The id is resolved against the application context's package, but the text is read
            // from the passed context, so a localized context yields localized text; an unknown
            // key 'title' returns '$title$'.
            var id = BaseApplicationContext.Context.Resources.GetIdentifier(key, "string", BaseApplicationContext.Context.PackageName);
            var defaultValue = "$" + key + "$";

            if (id == 0)
            {
                return defaultValue;
            }

            var localized = context.Resources.GetText(id, defaultValue);

            if (String.IsNullOrWhiteSpace(localized)) localized = defaultValue;

            return localized;
        }

        public string GetString(string key)
        {
            return GetString(key, BaseApplicationContext.Context);
        }
    }
}
