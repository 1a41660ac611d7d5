/*
 * Stores typed values through Xamarin.Essentials Preferences. Each key is prefixed with the
 * container name plus "_", so containers that share a preferences file don't collide. Every Get
 * and Set overload builds the key the same way and passes fileName on as the Preferences shared
 * name. Clear is not prefix-scoped: it empties the whole file, including keys of other containers.
 * The parameterless constructor leaves the prefix null, so keys are used unchanged.
 */
using System;
using Xamarin.Essentials;

namespace Shared.Core.Infrastructure.Settings
{
    public class CrossSettingsContainer : ISettingsContainer
    {
        /// <summary>
        /// Null when built with the parameterless constructor.
        /// </summary>
        private readonly string prefix;

        public CrossSettingsContainer()
        {
        }

        public CrossSettingsContainer(string containerName)
        {
            // For example, "newsletter_subscription" with key "email" gives
            // "newsletter_subscription_email".
            prefix = containerName + "_";
        }

        public void AddOrUpdateValue(string key, bool value, string fileName = null)
        {
            // Each overload differs only in value type; the argument's type picks which
            // Preferences.Set is called.
            Preferences.Set(BuildKey(key), value, fileName);
        }

        public void AddOrUpdateValue(string key, long value, string fileName = null)
        {
            Preferences.Set(BuildKey(key), value, fileName);
        }

        public void AddOrUpdateValue(string key, string value, string fileName = null)
        {
            Preferences.Set(BuildKey(key), value, fileName);
        }

        public void AddOrUpdateValue(string key, int value, string fileName = null)
        {
            Preferences.Set(BuildKey(key), value, fileName);
        }

        public void AddOrUpdateValue(string key, float value, string fileName = null)
        {
            Preferences.Set(BuildKey(key), value, fileName);
        }

        public void AddOrUpdateValue(string key, DateTime value, string fileName = null)
        {
            Preferences.Set(BuildKey(key), value, fileName);
        }

        public void AddOrUpdateValue(string key, double value, string fileName = null)
        {
            Preferences.Set(BuildKey(key), value, fileName);
        }

        public void Clear(string fileName = null)
        {
            // Takes no key, so it removes every entry in the file, not just this container's.
            Preferences.Clear(fileName);
        }

        public bool Contains(string key, string fileName = null)
        {
            return Preferences.ContainsKey(BuildKey(key), fileName);
        }

        /// <summary>
        /// Same as Contains with no file name.
        /// </summary>
        public bool ContainsSetting(string key)
        {
            return Preferences.ContainsKey(BuildKey(key));
        }

        public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null)
        {
            return Preferences.Get(BuildKey(key), defaultValue, fileName);
        }

        public long GetValueOrDefault(string key, long defaultValue, string fileName = null)
        {
            return Preferences.Get(BuildKey(key), defaultValue, fileName);
        }

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null)
        {
            // The default may be null, which is how callers read "not set" for strings.
            return Preferences.Get(BuildKey(key), defaultValue, fileName);
        }

        public int GetValueOrDefault(string key, int defaultValue, string fileName = null)
        {
            return Preferences.Get(BuildKey(key), defaultValue, fileName);
        }

        public float GetValueOrDefault(string key, float defaultValue, string fileName = null)
        {
            return Preferences.Get(BuildKey(key), defaultValue, fileName);
        }

        public DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null)
        {
            return Preferences.Get(BuildKey(key), defaultValue, fileName);
        }

        public double GetValueOrDefault(string key, double defaultValue, string fileName = null)
        {
            return Preferences.Get(BuildKey(key), defaultValue, fileName);
        }

        public void OpenAppSettings()
        {
            // Opens the app's page in system settings; stored values are not touched.
            Xamarin.Essentials.AppInfo.ShowSettingsUI();
        }

        public void Remove(string key, string fileName = null)
        {
            Preferences.Remove(BuildKey(key), fileName);
        }

        public void RemoveSetting(string key)
        {
            // Same as Remove with no file name.
            Preferences.Remove(BuildKey(key));
        }

        public string BuildKey(string key)
        {
            // Concatenating a null prefix gives the key itself, so the unprefixed container passes
            // keys through.
            return prefix + key;
        }
    }
}
