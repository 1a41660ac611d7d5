using System;
using Shared.Core.Infrastructure.Settings;

namespace Shared.Core.Infrastructure.Extensions
{
    /// <summary>
    /// Typed access to settings.
    /// </summary>
    public static class SettingsContainerExtensions
    {
        /// <summary>
        /// Gets the setting as an int, a bool or a double, or the default value when it is not there.
        /// </summary>
        public static T GetValueOrDefault<T>(this ISettingsContainer settings, string key, T defaultValue)
        {
            switch (defaultValue)
            {
                case int intValue:
                    return (T)(object)settings.GetValueOrDefault(key, intValue);
                case bool boolValue:
                    return (T)(object)settings.GetValueOrDefault(key, boolValue);
                case double doubleValue:
                    return (T)(object)settings.GetValueOrDefault(key, doubleValue);
                default:
                    throw new NotSupportedException(typeof(T).Name);
            }
        }
    }
}
