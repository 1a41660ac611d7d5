// Stand-in for the Android.Content namespace of Mono.Android: contexts, intents and shared preferences.
// StartActivity records the intent in PendingActivityStarts for the device to act on; system services are the
// recording stand-ins of Android.App and Android.Views; shared preferences are kept by the Xamarin.Essentials stand-in.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Android.App;
using Android.App.Job;
using Android.Content.PM;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.OS;
using Android.Util;

namespace Android.Content
{
    public enum TrimMemory
    {
        Complete = 80,
        Moderate = 60,
        Background = 40,
        UiHidden = 20,
        RunningCritical = 15,
        RunningLow = 10,
        RunningModerate = 5
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        NoHistory = 0x40000000,
        MultipleTask = 0x8000000,
        NewTask = 0x10000000,
        ClearTop = 0x4000000,
        NewDocument = 0x80000,
        ClearTask = 0x8000
    }

    public enum FileCreationMode
    {
        Private = 0,
        Append = 0x8000
    }

    public enum IntentUriType
    {
        None = 0,
        Scheme = 1
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string DownloadService = "download";
        public const string InputMethodService = "input_method";
        public const string JobSchedulerService = "jobscheduler";
        public const string NotificationService = "notification";
        public const string WindowService = "window";

        private static readonly ConcurrentDictionary<string, Java.Lang.Object> Services = new ConcurrentDictionary<string, Java.Lang.Object>();
        /// <summary>The app's resources, which the device fills from src/Resources.</summary>
        internal static readonly Resources AppResources = new Resources();
        private Resources.Theme theme;

        protected Context()
        {
        }

        protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The intents given to StartActivity, oldest first, for the device to start.</summary>
        public static ConcurrentQueue<Intent> PendingActivityStarts { get; } = new ConcurrentQueue<Intent>();

        public virtual Context ApplicationContext => Application.Context;

        public virtual Resources Resources => AppResources;

        public virtual Resources.Theme Theme => theme ??= Resources.NewTheme();

        public virtual string PackageName => PackageManager.PackageName;

        public virtual PackageManager PackageManager => PackageManager.Instance;

        public virtual ApplicationInfo ApplicationInfo => PackageManager.GetApplicationInfo(PackageName, PackageInfoFlags.MetaData);

        /// <summary>
        /// Never launches anything and never throws: unlike Android, no ActivityNotFoundException
        /// is raised when nothing handles the intent, and a call from outside an activity needs no
        /// NewTask flag.
        /// </summary>
        public virtual void StartActivity(Intent intent)
        {
            PendingActivityStarts.Enqueue(intent);
        }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            return Services.GetOrAdd(name, key => key switch
            {
                ActivityService => new ActivityManager(),
                DownloadService => new DownloadManager(),
                InputMethodService => new InputMethodManager(),
                JobSchedulerService => new JobScheduler(),
                NotificationService => new NotificationManager(),
                WindowService => new WindowManager(),
                _ => null
            });
        }

        /// <summary>
        /// Any class but JobScheduler gives null, unlike Android, which maps each system service
        /// class to its service.
        /// </summary>
        public Java.Lang.Object GetSystemService(Java.Lang.Class serviceClass)
        {
            return serviceClass.Type == typeof(JobScheduler) ? GetSystemService(JobSchedulerService) : null;
        }

        /// <summary>A context whose resources carry the given configuration (its locale, ...).</summary>
        public virtual Context CreateConfigurationContext(Configuration overrideConfiguration)
        {
            return new ConfigurationContext(this, new Resources(Resources, overrideConfiguration));
        }

        /// <summary>The attributes' values; the layout reader hands no attribute values over, so each is its default.</summary>
        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => new TypedArray();

        public virtual Java.IO.File GetFileStreamPath(string name)
        {
            return new Java.IO.File(System.IO.Path.Combine(FilesDir, name));
        }

        public virtual System.IO.Stream OpenFileOutput(string name, FileCreationMode mode)
        {
            System.IO.Directory.CreateDirectory(FilesDir);
            return new System.IO.FileStream(
                System.IO.Path.Combine(FilesDir, name),
                mode == FileCreationMode.Append ? System.IO.FileMode.Append : System.IO.FileMode.Create);
        }

        private static string FilesDir => System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

        private sealed class ConfigurationContext : ContextWrapper
        {
            private readonly Resources resources;

            public ConfigurationContext(Context baseContext, Resources resources) : base(baseContext)
            {
                this.resources = resources;
            }

            public override Resources Resources => resources;
        }
    }

    public class ContextWrapper : Context
    {
        private Context baseContext;

        public ContextWrapper(Context baseContext)
        {
            this.baseContext = baseContext;
        }

        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Context BaseContext => baseContext;

        /// <summary>
        /// With no base context this falls back to Context's own shared values, where Android's
        /// wrapper would fail on the missing base.
        /// </summary>
        public override Context ApplicationContext => baseContext?.ApplicationContext ?? base.ApplicationContext;

        public override Resources Resources => baseContext?.Resources ?? base.Resources;

        public override void StartActivity(Intent intent)
        {
            if (baseContext != null)
            {
                baseContext.StartActivity(intent);
            }
            else
            {
                base.StartActivity(intent);
            }
        }

        /// <summary>
        /// Replaces a base context already set, unlike Android, which throws IllegalStateException
        /// on a second call.
        /// </summary>
        protected internal virtual void AttachBaseContext(Context @base)
        {
            baseContext = @base;
        }
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string packageName, string className)
        {
            PackageName = packageName;
            ClassName = className;
        }

        /// <summary>
        /// ClassName is the .NET full type name, not the Java class name Android would give, and a
        /// null context leaves PackageName null rather than throwing.
        /// </summary>
        public ComponentName(Context context, System.Type type) : this(context?.PackageName, type.FullName)
        {
            Type = type;
        }

        public ComponentName(Context context, Java.Lang.Class cls) : this(context, cls.Type)
        {
        }

        public string PackageName { get; }

        public string ClassName { get; }

        /// <summary>The activity class, for a component named by type.</summary>
        public System.Type Type { get; }

        public override string ToString() => PackageName + "/" + ClassName;
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        private const string ActionChooser = "android.intent.action.CHOOSER";
        private const string ExtraIntent = "android.intent.extra.INTENT";
        private const string ExtraTitle = "android.intent.extra.TITLE";

        private readonly Bundle extras = new Bundle();
        private readonly List<string> categories = new List<string>();

        public Intent()
        {
        }

        public Intent(string action, Net.Uri uri = null)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, System.Type type)
        {
            Component = new ComponentName(packageContext, type);
        }

        public Intent(Context packageContext, Java.Lang.Class type) : this(packageContext, type.Type)
        {
        }

        public string Action { get; set; }

        public Net.Uri Data { get; set; }

        public string DataString => Data?.ToString();

        public string Type { get; private set; }

        public ComponentName Component { get; private set; }

        public string Package { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public IList<string> Categories => categories;

        public Intent Selector { get; set; }

        public Bundle Extras => extras;

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.extras.Put(ExtraIntent, target);
            chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        /// <summary>Reads an intent: URI ("intent://host#Intent;scheme=s;package=p;S.key=value;end").</summary>
        public static Intent ParseUri(string uri, IntentUriType flags)
        {
            // Only intent: URIs are read and any other string throws, unlike Android, which turns
            // a plain URI into a VIEW intent for it; of the fragment's keys only scheme, package,
            // action and S. string extras are kept, so component, category, flags and other typed
            // extras are dropped.
            var hash = uri.IndexOf("#Intent;", StringComparison.Ordinal);
            if (!uri.StartsWith("intent:", StringComparison.Ordinal) || hash < 0 || !uri.EndsWith(";end", StringComparison.Ordinal))
            {
                throw new Java.Net.URISyntaxException(uri, "not an intent: URI");
            }

            var intent = new Intent(ActionView);
            var scheme = "http";
            foreach (var part in uri.Substring(hash + 8, uri.Length - hash - 12).Split(';'))
            {
                var equals = part.IndexOf('=');
                var key = equals < 0 ? part : part.Substring(0, equals);
                var value = equals < 0 ? string.Empty : Net.Uri.Decode(part.Substring(equals + 1));
                if (key == "scheme")
                {
                    scheme = value;
                }
                else if (key == "package")
                {
                    intent.Package = value;
                }
                else if (key == "action")
                {
                    intent.Action = value;
                }
                else if (key.StartsWith("S.", StringComparison.Ordinal))
                {
                    intent.PutExtra(key.Substring(2), value);
                }
            }

            intent.Data = Net.Uri.Parse(scheme + ":" + uri.Substring(7, hash - 7));
            return intent;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent SetComponent(ComponentName component)
        {
            Component = component;
            return this;
        }

        public Intent AddCategory(string category)
        {
            categories.Add(category);
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras.PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            extras.PutInt(name, value);
            return this;
        }

        public Intent PutExtra(string name, Intent value)
        {
            extras.Put(name, value);
            return this;
        }

        public string GetStringExtra(string name) => extras.GetString(name);

        /// <summary>The activity that would handle the intent: its named component, or for an implicit intent the
        /// system's (the device hands it on), so an action is always handled.</summary>
        public ComponentName ResolveActivity(PackageManager packageManager)
        {
            // Returns a component even when no installed activity matches, where Android returns
            // null.
            return Component ?? (Action != null ? new ComponentName("android", Action) : null);
        }

        public override string ToString()
        {
            return "Intent { " + string.Join(" ", new[]
            {
                Action != null ? "act=" + Action : null,
                Data != null ? "dat=" + Data : null,
                Component != null ? "cmp=" + Component : null,
                Flags != 0 ? "flg=" + Flags : null
            }) + " }";
        }
    }

    public interface ISharedPreferences : IJavaObject
    {
        ISharedPreferencesEditor Edit();

        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor : IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);

        void Apply();

        bool Commit();
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum PackageInfoFlags
    {
        MetaData = 0x80
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        /// <summary>The manifest's meta-data; the device fills it from the [MetaData] attributes.</summary>
        public Bundle MetaData { get; } = new Bundle();

        public int Uid { get; set; } = 10000;
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; } = "1.0";

        public int VersionCode { get; set; } = 1;
    }

    public class PackageManager : Java.Lang.Object
    {
        public static PackageManager Instance { get; } = new PackageManager();

        public string PackageName { get; set; } = "azure.app";

        public ApplicationInfo ApplicationInfo { get; } = new ApplicationInfo();

        public PackageInfo PackageInfo { get; } = new PackageInfo();

        /// <summary>The permissions granted to the app (WriteExternalStorage, ...).</summary>
        public ISet<string> GrantedPermissions { get; } = new HashSet<string>();

        /// <summary>The permission requests made (ActivityCompat.RequestPermissions), oldest first.</summary>
        public IList<(string[] Permissions, int RequestCode)> PermissionRequests { get; } = new List<(string[], int)>();

        /// <summary>
        /// Ignores both arguments: the same ApplicationInfo comes back for any package name, with
        /// meta-data present whatever the flags, unlike Android, which throws NameNotFoundException
        /// for an unknown package and leaves the meta-data null without the MetaData flag.
        /// </summary>
        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags) => ApplicationInfo;

        /// <summary>
        /// Also ignores its arguments, where Android throws NameNotFoundException for an unknown
        /// package.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => PackageInfo;
    }
}
