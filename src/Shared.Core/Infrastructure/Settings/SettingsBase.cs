/*
 * Base for settings classes whose properties persist in an ISettingsContainer. With
 * [CallerMemberName], a call from a property accessor uses the property's name as the key. For
 * example, a getter on a bool property ShowTips calling GetProperty(true) reads "ShowTips" with
 * default true. The value or default argument's type picks the overload. The long getter takes the
 * key explicitly as its first argument, unlike the others. HasProperty checks only the default
 * file.
 */
using System;
using System.Runtime.CompilerServices;

namespace Shared.Core.Infrastructure.Settings
{
    public abstract class SettingsBase
    {
        /// <summary>
        /// Any prefixing and storage happen inside this container; it is not null-checked.
        /// </summary>
        private readonly ISettingsContainer settingsContainer;

        public SettingsBase(ISettingsContainer settingsContainer)
        {
            this.settingsContainer = settingsContainer;
        }

        /// <summary>
        /// The key defaults to the calling member's name, so a call from property Foo reads "Foo".
        /// </summary>
        public bool GetProperty(bool defaultValue, [CallerMemberName] string key = null, string fileName = null)
        {
            return settingsContainer.GetValueOrDefault(key, defaultValue, fileName);
        }

        /// <summary>
        /// The key comes first here and must be passed. A call like GetProperty("Count", 0L) lands
        /// here, while GetProperty("x") picks the string overload with a caller-named key.
        /// </summary>
        public long GetProperty(string key, long defaultValue, string fileName = null)
        {
            return settingsContainer.GetValueOrDefault(key, defaultValue, fileName);
        }

        /// <summary>
        /// The string default may be null, which tells an unset value apart from an empty one.
        /// </summary>
        public string GetProperty(string defaultValue, [CallerMemberName] string key = null, string fileName = null)
        {
            return settingsContainer.GetValueOrDefault(key, defaultValue, fileName);
        }

        public int GetProperty(int defaultValue, [CallerMemberName] string key = null, string fileName = null)
        {
            return settingsContainer.GetValueOrDefault(key, defaultValue, fileName);
        }

        public float GetProperty(float defaultValue, [CallerMemberName] string key = null, string fileName = null)
        {
            return settingsContainer.GetValueOrDefault(key, defaultValue, fileName);
        }

        public DateTime GetProperty(DateTime defaultValue, [CallerMemberName] string key = null, string fileName = null)
        {
            return settingsContainer.GetValueOrDefault(key, defaultValue, fileName);
        }

        public double GetProperty(double defaultValue, [CallerMemberName] string key = null, string fileName = null)
        {
            return settingsContainer.GetValueOrDefault(key, defaultValue, fileName);
        }

        /// <summary>
        /// The value's static type picks the overload. An int variable stores an int and a long
        /// variable stores a long, even under the same key.
        /// </summary>
        public void SetProperty(bool value, [CallerMemberName] string key = null, string fileName = null)
        {
            settingsContainer.AddOrUpdateValue(key, value, fileName);
        }

        public void SetProperty(long value, [CallerMemberName] string key = null, string fileName = null)
        {
            settingsContainer.AddOrUpdateValue(key, value, fileName);
        }

        public void SetProperty(string value, [CallerMemberName] string key = null, string fileName = null)
        {
            settingsContainer.AddOrUpdateValue(key, value, fileName);
        }

        public void SetProperty(int value, [CallerMemberName] string key = null, string fileName = null)
        {
            settingsContainer.AddOrUpdateValue(key, value, fileName);
        }

        public void SetProperty(float value, [CallerMemberName] string key = null, string fileName = null)
        {
            settingsContainer.AddOrUpdateValue(key, value, fileName);
        }

        public void SetProperty(DateTime value, [CallerMemberName] string key = null, string fileName = null)
        {
            settingsContainer.AddOrUpdateValue(key, value, fileName);
        }

        public void SetProperty(double value, [CallerMemberName] string key = null, string fileName = null)
        {
            settingsContainer.AddOrUpdateValue(key, value, fileName);
        }

        /// <summary>
        /// Goes through Contains with no file name, so it only sees the default file.
        /// </summary>
        protected bool HasProperty(string key)
        {
            return settingsContainer.Contains(key);
        }
    }
}
