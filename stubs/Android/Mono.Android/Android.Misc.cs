// Stand-in for the smaller parts of Mono.Android the app calls: Android.Provider.Settings, Android.Manifest,
// the framework's Android.Resource ids, Android.Preferences (shared preferences kept by the Xamarin.Essentials
// stand-in, in a file named after the package) and Android.Renderscripts (nothing is rendered, so scripts do nothing).
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }

    public static class Resource
    {
        public static class Attribute
        {
            public const int StateChecked = 16842912;
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionAppNotificationSettings = "android.settings.APP_NOTIFICATION_SETTINGS";
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ExtraAppPackage = "android.provider.extra.APP_PACKAGE";
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            return new SharedPreferences(context.PackageName + "_preferences");
        }

        private sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
        {
            private readonly string name;

            public SharedPreferences(string name)
            {
                this.name = name;
            }

            public ISharedPreferencesEditor Edit() => this;

            public string GetString(string key, string defValue) => Xamarin.Essentials.Preferences.Get(key, defValue, name);

            /// <summary>
            /// The value is written at once, so Apply and Commit have nothing left to do and an
            /// edit takes effect even if neither is called, unlike Android, which holds edits until
            /// one of them runs.
            /// </summary>
            public ISharedPreferencesEditor PutString(string key, string value)
            {
                Xamarin.Essentials.Preferences.Set(key, value, name);
                return this;
            }

            public void Apply()
            {
            }

            public bool Commit() => true;
        }
    }
}

namespace Android.Renderscripts
{
    public enum AllocationUsage
    {
        Script = 1,
        Shared = 128
    }

    public class BaseObj : Java.Lang.Object
    {
        public void Destroy()
        {
        }
    }

    public class RenderScript : BaseObj
    {
        public static RenderScript Create(Context context) => new RenderScript();
    }

    public class Element : BaseObj
    {
        public static Element U8_4(RenderScript rs) => new Element();
    }

    public class Type : BaseObj
    {
        private Type(Element element, int x, int y)
        {
            Element = element;
            (X, Y) = (x, y);
        }

        public Element Element { get; }

        public int X { get; }

        public int Y { get; }

        public static Type CreateXY(RenderScript rs, Element e, int dimX, int dimY) => new Type(e, dimX, dimY);
    }

    public class Allocation : BaseObj
    {
        private Allocation(Type type)
        {
            Type = type;
        }

        public Type Type { get; }

        public Element Element => Type.Element;

        public static Allocation CreateFromBitmap(RenderScript rs, Bitmap b, MipmapControl mips, AllocationUsage usage)
        {
            // mips and usage are ignored and the element is always U8_4, whereas Android picks the
            // element from the bitmap's config.
            return new Allocation(Type.CreateXY(rs, Element.U8_4(rs), b.Width, b.Height));
        }

        public static Allocation CreateTyped(RenderScript rs, Type type) => new Allocation(type);

        public void CopyTo(Bitmap b)
        {
        }

        public sealed class MipmapControl : Java.Lang.Object
        {
            private MipmapControl()
            {
            }

            public static MipmapControl MipmapNone { get; } = new MipmapControl();
        }
    }

    public class ScriptIntrinsicBlur : BaseObj
    {
        public static ScriptIntrinsicBlur Create(RenderScript rs, Element e) => new ScriptIntrinsicBlur();

        public void SetInput(Allocation ain)
        {
        }

        public void SetRadius(float radius)
        {
        }

        public void ForEach(Allocation aout)
        {
        }
    }

    public class ScriptIntrinsicResize : BaseObj
    {
        public static ScriptIntrinsicResize Create(RenderScript rs) => new ScriptIntrinsicResize();

        public void SetInput(Allocation ain)
        {
        }

        public void ForEach_bicubic(Allocation aout)
        {
        }
    }
}
