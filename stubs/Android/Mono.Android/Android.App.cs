// Stand-in for the Android.App namespace of Mono.Android: the application, activities and services with the
// lifecycle methods the app overrides (protected internal, so the device in this assembly can call them),
// dialogs that record what they show, and the notification, download and memory services as recording stand-ins.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// The attributes only hold the values they are given. The lifecycle methods of Activity do
    /// nothing but flip IsDestroyed. Finish, Recreate, OverridePendingTransition and
    /// SetTaskDescription only record what was asked. Dialogs, notification channels, downloads and
    /// jobs are kept in lists or maps rather than shown, run or scheduled.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Name { get; set; }

        public string Label { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public LaunchMode LaunchMode { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        public Type ParentActivity { get; set; }

        public bool ExcludeFromRecents { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Name { get; set; }

        public string Label { get; set; }

        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }

        public bool Exported { get; set; }

        public string Permission { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        public string[] Categories { get; set; }

        public string DataScheme { get; set; }

        public string[] DataSchemes { get; set; }

        public string DataHost { get; set; }

        public string[] DataHosts { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string Value { get; set; }
    }

    public class Application : ContextWrapper
    {
        /// <summary>The application's context; the device sets it to the application it creates.</summary>
        internal static Context _context;

        /// <summary>The application the device runs: an activity's Application, whatever context the app later swaps in as Application.Context.</summary>
        internal static Application Running;

        public Application() : base(null)
        {
            _context ??= this;
        }

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            _context ??= this;
        }

        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);

            void OnActivityStarted(Activity activity);

            void OnActivityResumed(Activity activity);

            void OnActivityPaused(Activity activity);

            void OnActivityStopped(Activity activity);

            void OnActivitySaveInstanceState(Activity activity, Bundle outState);

            void OnActivityDestroyed(Activity activity);
        }

        /// <summary>The application's context (the first Application made).</summary>
        public static Context Context => _context;

        /// <summary>Posts to the main looper's queue.</summary>
        public static SynchronizationContext SynchronizationContext { get; } = new LooperSynchronizationContext();

        /// <summary>The callbacks registered, for the device to call as activities move through their lifecycle.</summary>
        public IList<IActivityLifecycleCallbacks> ActivityLifecycleCallbacks { get; } = new List<IActivityLifecycleCallbacks>();

        public override Context ApplicationContext => this;

        public virtual void OnCreate()
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            ActivityLifecycleCallbacks.Add(callback);
        }

        private sealed class LooperSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                new Handler(Looper.MainLooper).Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Looper.MainLooper.IsCurrentThread)
                {
                    d(state);
                }
                else
                {
                    using var done = new ManualResetEventSlim();
                    Post(_ =>
                    {
                        d(state);
                        done.Set();
                    }, null);
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class Activity : ContextThemeWrapper
    {
        private View contentView;

        public Activity() : base(null, 0)
        {
        }

        public Intent Intent { get; set; }

        public Window Window { get; } = new Window();

        public Application Application => Application.Running ?? Application.Context as Application;

        public string Title { get; set; }

        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        public bool IsFinishing { get; private set; }

        public bool IsDestroyed { get; private set; }

        /// <summary>Whether this activity is the first of its task; the device sets it.</summary>
        public bool IsTaskRoot { get; set; } = true;

        /// <summary>Set by Recreate: the device destroys the activity and creates it again.</summary>
        public bool IsRecreateRequested { get; private set; }

        public ActivityManager.TaskDescription TaskDescription { get; private set; }

        /// <summary>The (enter, exit) animations asked for with the last OverridePendingTransition.</summary>
        public (int Enter, int Exit) PendingTransition { get; private set; }

        public void SetContentView(int layoutResID)
        {
            SetContentView(LayoutInflater.From(this).Inflate(layoutResID, null));
        }

        public virtual void SetContentView(View view)
        {
            if (contentView != null)
            {
                Window.DecorView.RemoveView(contentView);
            }

            contentView = view;
            Window.DecorView.AddView(view);
        }

        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        /// <summary>
        /// This stub always returns true and never throws, unlike Android, which throws when a
        /// feature is requested after content has been added.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId)
        {
            Window.Features |= featureId;
            return true;
        }

        public void SetTaskDescription(ActivityManager.TaskDescription taskDescription)
        {
            TaskDescription = taskDescription;
        }

        public void Finish()
        {
            // This only sets the flag. On Android, finish() itself leads to the activity being
            // paused, stopped and destroyed.
            IsFinishing = true;
        }

        public void Recreate()
        {
            IsRecreateRequested = true;
        }

        public void OverridePendingTransition(int enterAnim, int exitAnim)
        {
            PendingTransition = (enterAnim, exitAnim);
        }

        /// <summary>Runs the action now on the UI thread, else posts it to the main looper.</summary>
        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
            {
                action();
            }
            else
            {
                new Handler(Looper.MainLooper).Post(action);
            }
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public virtual void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
        }

        public virtual View OnCreateView(View parent, string name, Context context, Util.IAttributeSet attrs)
        {
            return OnCreateView(name, context, attrs);
        }

        public virtual View OnCreateView(string name, Context context, Util.IAttributeSet attrs)
        {
            return null;
        }

        /// <summary>
        /// On Android, an override that skips base.OnCreate throws SuperNotCalledException. Here,
        /// skipping it only leaves IsDestroyed unchanged.
        /// </summary>
        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
            IsDestroyed = false;
        }

        protected internal virtual void OnStart()
        {
        }

        protected internal virtual void OnResume()
        {
        }

        protected internal virtual void OnPause()
        {
        }

        protected internal virtual void OnStop()
        {
        }

        protected internal virtual void OnDestroy()
        {
            IsDestroyed = true;
        }

        protected internal virtual void OnNewIntent(Intent intent)
        {
        }

        protected internal virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        protected internal virtual void OnRestoreInstanceState(Bundle savedInstanceState)
        {
        }
    }

    public class Service : ContextWrapper
    {
        public Service() : base(null)
        {
        }

        public Application Application => Application.Context as Application;

        public virtual IBinder OnBind(Intent intent) => null;
    }

    public class ActivityManager : Java.Lang.Object
    {
        public static ActivityManager FromContext(Context context)
        {
            return (ActivityManager)context.GetSystemService(Context.ActivityService);
        }

        public void GetMemoryInfo(MemoryInfo outInfo)
        {
            // These figures describe the .NET heap's view of this process, not device RAM as on
            // Android. For example, with 8 GiB available and a 6 GiB load, AvailMem is 2 GiB.
            // Threshold is a load level: LowMemory turns true when the load reaches it, whereas
            // Android compares free memory against its threshold.
            var info = GC.GetGCMemoryInfo();
            outInfo.TotalMem = info.TotalAvailableMemoryBytes;
            outInfo.AvailMem = info.TotalAvailableMemoryBytes - info.MemoryLoadBytes;
            outInfo.Threshold = info.HighMemoryLoadThresholdBytes;
            outInfo.LowMemory = info.MemoryLoadBytes >= info.HighMemoryLoadThresholdBytes;
        }

        public class MemoryInfo : Java.Lang.Object
        {
            public long AvailMem { get; set; }

            public long TotalMem { get; set; }

            public long Threshold { get; set; }

            public bool LowMemory { get; set; }
        }

        public class TaskDescription : Java.Lang.Object
        {
            public TaskDescription(string label)
            {
                Label = label;
            }

            public string Label { get; }
        }
    }

    public class Dialog : Java.Lang.Object
    {
        /// <summary>The dialogs on screen, oldest first, for the device to show and answer.</summary>
        public static IList<Dialog> Showing { get; } = new List<Dialog>();

        public event EventHandler ShowEvent;

        public bool IsShowing => Showing.Contains(this);

        public void Show()
        {
            if (!IsShowing)
            {
                Showing.Add(this);
            }

            // ShowEvent is raised on every call here. Android's Dialog.show() returns early
            // without notifying its show listener when the dialog is already showing.
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Dismiss()
        {
            Showing.Remove(this);
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public class AlertDialog : Dialog
    {
        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;

        public string Title { get; private set; }

        public string Message { get; private set; }

        public bool Cancelable { get; private set; } = true;

        /// <summary>The buttons' texts and handlers, by ButtonPositive/ButtonNegative.</summary>
        public IDictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons { get; } =
            new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

        /// <summary>Taps a button: the dialog closes and the button's handler runs.</summary>
        public void Click(int which)
        {
            Dismiss();
            if (Buttons.TryGetValue(which, out var button))
            {
                button.Handler?.Invoke(this, new DialogClickEventArgs(which));
            }
        }

        public class Builder : Java.Lang.Object
        {
            private readonly AlertDialog dialog;

            public Builder(Context context) : this(new AlertDialog())
            {
            }

            protected Builder(AlertDialog dialog)
            {
                this.dialog = dialog;
            }

            public Builder SetTitle(string title)
            {
                dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.Message = message;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                dialog.Cancelable = cancelable;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons[ButtonPositive] = (text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons[ButtonNegative] = (text, handler);
                return this;
            }

            /// <summary>
            /// Create returns the same dialog every time, so setters called after Create still
            /// change it. Android's Builder.create() makes a new dialog on each call.
            /// </summary>
            public AlertDialog Create() => dialog;
        }
    }

    public enum NotificationImportance
    {
        Low = 2,
        Default = 3,
        High = 4
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; }

        public NotificationImportance Importance { get; }

        public bool ShouldVibrate { get; private set; }

        public void EnableVibration(bool vibration) => ShouldVibrate = vibration;
    }

    /// <summary>The notification shade is not rebuilt: this records the channels created.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        private readonly ConcurrentDictionary<string, NotificationChannel> channels = new ConcurrentDictionary<string, NotificationChannel>();

        public IReadOnlyCollection<NotificationChannel> Channels => channels.Values.ToList();

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            return channels.TryGetValue(channelId, out var channel) ? channel : null;
        }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            // A channel with an existing id is replaced outright. Android keeps the existing
            // channel and updates only a few of its settings, such as its name.
            channels[channel.Id] = channel;
        }
    }

    public enum DownloadVisibility
    {
        Visible = 0,
        VisibleNotifyCompleted = 1
    }

    /// <summary>Downloads are not made: this records the requests enqueued.</summary>
    public class DownloadManager : Java.Lang.Object
    {
        public ConcurrentQueue<Request> Enqueued { get; } = new ConcurrentQueue<Request>();

        public long Enqueue(Request request)
        {
            Enqueued.Enqueue(request);
            // The returned id is the queue length after adding: 1, 2, 3 and so on. Android assigns
            // ids from its download provider.
            return Enqueued.Count;
        }

        public class Request : Java.Lang.Object
        {
            public Request(Net.Uri uri)
            {
                Uri = uri;
            }

            public Net.Uri Uri { get; }

            public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>();

            public string MimeType { get; private set; }

            public string Title { get; private set; }

            public string Description { get; private set; }

            public DownloadVisibility NotificationVisibility { get; private set; }

            /// <summary>The public folder and file name it would be saved as.</summary>
            public string Destination { get; private set; }

            public bool ScannedByMediaScanner { get; private set; }

            public void AllowScanningByMediaScanner() => ScannedByMediaScanner = true;

            public Request SetMimeType(string mimeType)
            {
                MimeType = mimeType;
                return this;
            }

            public Request AddRequestHeader(string header, string value)
            {
                Headers[header] = value;
                return this;
            }

            public Request SetTitle(string title)
            {
                Title = title;
                return this;
            }

            public Request SetDescription(string description)
            {
                Description = description;
                return this;
            }

            public Request SetNotificationVisibility(DownloadVisibility visibility)
            {
                NotificationVisibility = visibility;
                return this;
            }

            public Request SetDestinationInExternalPublicDir(string dirType, string subPath)
            {
                // This only joins the two parts with a slash. Android also creates the folder and
                // throws IllegalStateException when it cannot.
                Destination = dirType + "/" + subPath;
                return this;
            }
        }
    }
}

namespace Android.App.Job
{
    public enum NetworkType
    {
        None = 0,
        Any = 1,
        Unmetered = 2,
        NotRoaming = 3
    }

    public class JobInfo : Java.Lang.Object
    {
        public int Id { get; private set; }

        public ComponentName Service { get; private set; }

        public long IntervalMillis { get; private set; }

        public bool IsRequireDeviceIdle { get; private set; }

        public NetworkType NetworkType { get; private set; }

        public bool IsPersisted { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly JobInfo job = new JobInfo();

            public Builder(int jobId, ComponentName jobService)
            {
                job.Id = jobId;
                job.Service = jobService;
            }

            public Builder SetPeriodic(long intervalMillis)
            {
                // The interval is stored as given. Android raises intervals below its minimum
                // period of 15 minutes up to that minimum.
                job.IntervalMillis = intervalMillis;
                return this;
            }

            public Builder SetRequiresDeviceIdle(bool requiresDeviceIdle)
            {
                job.IsRequireDeviceIdle = requiresDeviceIdle;
                return this;
            }

            public Builder SetRequiredNetworkType(NetworkType networkType)
            {
                job.NetworkType = networkType;
                return this;
            }

            public Builder SetPersisted(bool isPersisted)
            {
                job.IsPersisted = isPersisted;
                return this;
            }

            /// <summary>
            /// Build returns the same JobInfo without validation, unlike Android, which checks the
            /// builder's settings and builds a new object.
            /// </summary>
            public JobInfo Build() => job;
        }
    }

    /// <summary>Jobs are not run by a scheduler: this records the jobs scheduled, by id.</summary>
    public class JobScheduler : Java.Lang.Object
    {
        public const int ResultSuccess = 1;

        private readonly ConcurrentDictionary<int, JobInfo> jobs = new ConcurrentDictionary<int, JobInfo>();

        public IReadOnlyCollection<JobInfo> AllPendingJobs => jobs.Values.ToList();

        public int Schedule(JobInfo job)
        {
            jobs[job.Id] = job;
            // Success is always returned. Android can return a failure result.
            return ResultSuccess;
        }

        public void Cancel(int jobId)
        {
            jobs.TryRemove(jobId, out _);
        }
    }

    public class JobParameters : Java.Lang.Object
    {
        public JobParameters(int jobId)
        {
            JobId = jobId;
        }

        public int JobId { get; }
    }

    public abstract class JobService : Service
    {
        public abstract bool OnStartJob(JobParameters @params);

        public abstract bool OnStopJob(JobParameters @params);
    }
}
