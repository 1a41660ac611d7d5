/*
 * Rewrites a locale's region from the device time zone when the locale's language equals the
 * configured one.
 */
using System.Collections.Generic;
using Java.Util;
using Shared.Core.Infrastructure.Logging;

namespace Shared.Android.Infrastructure.Localization
{
    public class TimeZoneLocaleOverrideBehaviour : ILocaleOverrideBehaviour
    {
        private readonly IReadOnlyDictionary<string, string> timeZoneMap;
        private readonly string language;

        public TimeZoneLocaleOverrideBehaviour(string language, IReadOnlyDictionary<string, string> timeZoneMap)
        {
            this.language = language;
            this.timeZoneMap = timeZoneMap;
        }

        public Locale Run(Locale locale)
        {
            if (locale != null && locale.Language.Equals(language, System.StringComparison.InvariantCultureIgnoreCase))
            {
                var deviceTimeZone = TimeZone.Default;
                // With language 'en' and a map entry from 'Europe/London' to 'GB', a device locale
                // en_US in that time zone becomes en_GB; other languages, unmapped zones and null
                // return the locale unchanged.
                if (timeZoneMap.ContainsKey(deviceTimeZone.ID))
                {
                    return new Locale(language, timeZoneMap[deviceTimeZone.ID]);
                }
            }

            return locale;
        }
    }
}
