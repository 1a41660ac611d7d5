/*
 * Declares a key-value settings store. It has typed add-or-update and get-or-default overloads for
 * bool, long, string, int, float, DateTime and double, and it can clear, check for, remove and
 * build keys. Most members take an optional fileName that defaults to null, but ContainsSetting
 * and RemoveSetting take only a key.
 */
using System;

namespace Shared.Core.Infrastructure.Settings 
{
    public interface ISettingsContainer
    {
        void AddOrUpdateValue(string key, bool value, string fileName = null);
        void AddOrUpdateValue(string key, long value, string fileName = null);
        void AddOrUpdateValue(string key, string value, string fileName = null);
        void AddOrUpdateValue(string key, int value, string fileName = null);
        void AddOrUpdateValue(string key, float value, string fileName = null);
        void AddOrUpdateValue(string key, DateTime value, string fileName = null);
        void AddOrUpdateValue(string key, double value, string fileName = null);

        void Clear(string fileName = null);

        bool Contains(string key, string fileName = null);
        bool ContainsSetting(string key);

        /// <summary>
        /// Each getter's return type matches the type of its defaultValue, so the static type of
        /// the default picks the overload. For example, a default of 5 selects the int version, not
        /// the long one, and 5L selects long.
        /// </summary>
        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);
        long GetValueOrDefault(string key, long defaultValue, string fileName = null);
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        int GetValueOrDefault(string key, int defaultValue, string fileName = null);
        float GetValueOrDefault(string key, float defaultValue, string fileName = null);
        DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null);
        double GetValueOrDefault(string key, double defaultValue, string fileName = null);

        void OpenAppSettings();

        void Remove(string key, string fileName = null);
        void RemoveSetting(string key);

        string BuildKey(string key);
    }
}
