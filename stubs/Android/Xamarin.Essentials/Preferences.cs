// Stand-in for Xamarin.Essentials.Preferences (not served here): key/value settings kept, like Android's
// shared preferences, in one file a shared name under the app's data folder, so a second start sees the first one's values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly object Sync = new object();

        public static bool ContainsKey(string key, string sharedName = null) => Read(sharedName).ContainsKey(key);

        public static void Remove(string key, string sharedName = null) => Update(sharedName, values => values.Remove(key));

        public static void Clear(string sharedName = null) => Update(sharedName, values => values.Clear());

        public static string Get(string key, string defaultValue, string sharedName = null) => Get(key, sharedName, defaultValue, s => s);

        public static bool Get(string key, bool defaultValue, string sharedName = null) => Get(key, sharedName, defaultValue, bool.Parse);

        public static int Get(string key, int defaultValue, string sharedName = null) => Get(key, sharedName, defaultValue, s => int.Parse(s, CultureInfo.InvariantCulture));

        public static long Get(string key, long defaultValue, string sharedName = null) => Get(key, sharedName, defaultValue, s => long.Parse(s, CultureInfo.InvariantCulture));

        public static float Get(string key, float defaultValue, string sharedName = null) => Get(key, sharedName, defaultValue, s => float.Parse(s, CultureInfo.InvariantCulture));

        public static double Get(string key, double defaultValue, string sharedName = null) => Get(key, sharedName, defaultValue, s => double.Parse(s, CultureInfo.InvariantCulture));

        public static DateTime Get(string key, DateTime defaultValue, string sharedName = null) => Get(key, sharedName, defaultValue, s => DateTime.FromBinary(long.Parse(s, CultureInfo.InvariantCulture)));

        public static void Set(string key, string value, string sharedName = null) => Put(key, value, sharedName);

        public static void Set(string key, bool value, string sharedName = null) => Put(key, value.ToString(), sharedName);

        public static void Set(string key, int value, string sharedName = null) => Put(key, value.ToString(CultureInfo.InvariantCulture), sharedName);

        public static void Set(string key, long value, string sharedName = null) => Put(key, value.ToString(CultureInfo.InvariantCulture), sharedName);

        public static void Set(string key, float value, string sharedName = null) => Put(key, value.ToString("R", CultureInfo.InvariantCulture), sharedName);

        public static void Set(string key, double value, string sharedName = null) => Put(key, value.ToString("R", CultureInfo.InvariantCulture), sharedName);

        public static void Set(string key, DateTime value, string sharedName = null) => Put(key, value.ToBinary().ToString(CultureInfo.InvariantCulture), sharedName);

        private static T Get<T>(string key, string sharedName, T defaultValue, Func<string, T> parse)
        {
            return Read(sharedName).TryGetValue(key, out var value) && value != null ? parse(value) : defaultValue;
        }

        private static void Put(string key, string value, string sharedName)
        {
            Update(sharedName, values =>
            {
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
            });
        }

        private static string FilePath(string sharedName)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "shared_prefs");
            // With no shared name, every default preference goes to one "Preferences.json" file
            // here, while Xamarin.Essentials on Android uses a default shared-preferences name
            // built from the app's package name.
            return Path.Combine(folder, (string.IsNullOrEmpty(sharedName) ? "Preferences" : sharedName) + ".json");
        }

        private static Dictionary<string, string> Read(string sharedName)
        {
            lock (Sync)
            {
                var path = FilePath(sharedName);
                return File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                    : new Dictionary<string, string>();
            }
        }

        private static void Update(string sharedName, Action<Dictionary<string, string>> change)
        {
            lock (Sync)
            {
                var values = Read(sharedName);
                change(values);
                var path = FilePath(sharedName);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonSerializer.Serialize(values));
            }
        }
    }
}
