// Stand-in for the Android.Content.Res namespace of Mono.Android: Resources answers from its tables of resource
// names and values (which whoever loads the app's resources fills), a Theme from its attribute values.
using System;
using System.Collections.Generic;
using Android.Util;

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public Configuration()
        {
        }

        public Configuration(Configuration other)
        {
            Locale = other.Locale;
            FontScale = other.FontScale;
            ScreenWidthDp = other.ScreenWidthDp;
            ScreenHeightDp = other.ScreenHeightDp;
            SmallestScreenWidthDp = other.SmallestScreenWidthDp;
        }

        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;

        public float FontScale { get; set; } = 1f;

        public int ScreenWidthDp { get; set; } = 411;

        public int ScreenHeightDp { get; set; } = 731;

        public int SmallestScreenWidthDp { get; set; } = 411;

        public void SetLocale(Java.Util.Locale locale) => Locale = locale;
    }

    public class Resources : Java.Lang.Object
    {
        private readonly Dictionary<string, int> identifiers;
        private readonly Dictionary<int, object> values;
        private readonly Dictionary<int, TypedValue> attributes;

        public Resources()
        {
            identifiers = new Dictionary<string, int>();
            values = new Dictionary<int, object>();
            attributes = new Dictionary<int, TypedValue>();
            Configuration = new Configuration();
            DisplayMetrics = new DisplayMetrics();
        }

        /// <summary>The same tables seen with another configuration (a context made for a locale).</summary>
        public Resources(Resources other, Configuration configuration)
        {
            identifiers = other.identifiers;
            values = other.values;
            attributes = other.attributes;
            Configuration = configuration;
            DisplayMetrics = other.DisplayMetrics;
        }

        /// <summary>Resource ids by "type/name" (e.g. "string/app_name").</summary>
        public IDictionary<string, int> Identifiers => identifiers;

        /// <summary>Resource values by id: string, bool, int (colors), float (dimensions, fractions).</summary>
        public IDictionary<int, object> Values => values;

        /// <summary>The theme attribute values by attribute id.</summary>
        public IDictionary<int, TypedValue> ThemeAttributes => attributes;

        public Configuration Configuration { get; private set; }

        public DisplayMetrics DisplayMetrics { get; }

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            // defPackage is ignored and name must be a bare entry name; Android also accepts a
            // full "package:type/name" name here.
            return identifiers.TryGetValue(defType + "/" + name, out var id) ? id : 0;
        }

        public string GetText(int id, string def)
        {
            return values.TryGetValue(id, out var value) ? value?.ToString() : def;
        }

        public bool GetBoolean(int id) => (bool)Get(id);

        public int GetColor(int id) => (int)Get(id);

        public void GetValue(int id, TypedValue outValue, bool resolveRefs)
        {
            var value = Get(id);
            outValue.ResourceId = id;
            outValue.Float = value is float number ? number : 0f;
            outValue.Data = value is int data ? data : 0;
            outValue.String = value as string;
        }

        public void UpdateConfiguration(Configuration config, DisplayMetrics metrics)
        {
            // The metrics argument is ignored and DisplayMetrics stays as it was, whereas Android
            // applies the given metrics too.
            Configuration = config;
        }

        public Theme NewTheme() => new Theme(this);

        private object Get(int id)
        {
            return values.TryGetValue(id, out var value) ? value : throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }

        public class Theme : Java.Lang.Object
        {
            private readonly Resources resources;

            internal Theme(Resources resources)
            {
                this.resources = resources;
            }

            /// <summary>The style the theme was set from (Activity.SetTheme).</summary>
            public int StyleResourceId { get; set; }

            public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs)
            {
                if (!resources.attributes.TryGetValue(resid, out var value))
                {
                    return false;
                }

                outValue.Data = value.Data;
                outValue.Float = value.Float;
                outValue.ResourceId = value.ResourceId;
                outValue.String = value.String;
                return true;
            }
        }
    }

    public class TypedArray : Java.Lang.Object
    {
        /// <summary>
        /// Always gives defValue, whatever the attribute holds, unlike Android, which returns the
        /// attribute's value.
        /// </summary>
        public bool GetBoolean(int index, bool defValue) => defValue;

        public void Recycle()
        {
        }
    }

    public class ColorStateList : Java.Lang.Object
    {
        private readonly int[][] states;
        private readonly int[] colors;

        public ColorStateList(int[][] states, int[] colors)
        {
            this.states = states;
            this.colors = colors;
        }

        /// <summary>The color of the state list's last (catch-all) entry.</summary>
        public int DefaultColor => colors.Length == 0 ? 0 : colors[colors.Length - 1];

        public int GetColorForState(int[] stateSet, int defaultColor)
        {
            for (var i = 0; i < states.Length; i++)
            {
                // Every state of an entry must be present in stateSet; Android also reads a
                // negative state as one that must be absent, which this stub does not.
                if (Array.TrueForAll(states[i], state => Array.IndexOf(stateSet, state) >= 0))
                {
                    return colors[i];
                }
            }

            return defaultColor;
        }
    }
}
