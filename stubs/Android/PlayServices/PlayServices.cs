// Stand-in for the Google Play Services bindings (Android.Gms.Common, Android.Gms.Gcm): Play Services cannot be had
// here, so the phone reports them missing (settable); GcmNetworkManager does not run tasks, it records the tasks
// scheduled, by tag.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;

        public const int ServiceMissing = 1;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        /// <summary>What IsGooglePlayServicesAvailable answers (a ConnectionResult).</summary>
        public int Availability { get; set; } = ConnectionResult.ServiceMissing;

        public int IsGooglePlayServicesAvailable(Context context) => Availability;
    }
}

namespace Android.Gms.Gcm
{
    public class TaskParams : Java.Lang.Object
    {
        public TaskParams(string tag)
        {
            Tag = tag;
        }

        public string Tag { get; }
    }

    public class PeriodicTask : Java.Lang.Object
    {
        public long PeriodSeconds { get; private set; }

        public Java.Lang.Class Service { get; private set; }

        public bool IsUpdateCurrent { get; private set; }

        public string Tag { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly PeriodicTask task = new PeriodicTask();

            public Builder SetPeriod(long periodInSeconds)
            {
                task.PeriodSeconds = periodInSeconds;
                return this;
            }

            public Builder SetService(Java.Lang.Class gcmTaskService)
            {
                task.Service = gcmTaskService;
                return this;
            }

            public Builder SetUpdateCurrent(bool updateCurrent)
            {
                task.IsUpdateCurrent = updateCurrent;
                return this;
            }

            public Builder SetTag(string tag)
            {
                task.Tag = tag;
                return this;
            }

            /// <summary>
            /// Each Build returns the one task this builder fills in, so setters called afterwards
            /// change tasks already built, while Google's builder makes a new task on each Build.
            /// </summary>
            public PeriodicTask Build() => task;
        }
    }

    /// <summary>Records the tasks scheduled, by tag (a scheduled task with the same tag replaces the older one).</summary>
    public class GcmNetworkManager : Java.Lang.Object
    {
        public const int ResultSuccess = 0;
        public const int ResultFailure = 2;

        private static readonly GcmNetworkManager Instance = new GcmNetworkManager();
        private readonly ConcurrentDictionary<string, PeriodicTask> tasks = new ConcurrentDictionary<string, PeriodicTask>();

        public IReadOnlyCollection<PeriodicTask> ScheduledTasks => tasks.Values.ToList();

        public static GcmNetworkManager GetInstance(Context context) => Instance;

        public void Schedule(PeriodicTask task) => tasks[task.Tag] = task;

        /// <summary>
        /// The service argument is ignored; only the tag picks which task is removed.
        /// </summary>
        public void CancelTask(string tag, Java.Lang.Class gcmTaskService) => tasks.TryRemove(tag, out _);
    }

    public abstract class GcmTaskService : Service
    {
        public abstract int OnRunTask(TaskParams @params);

        public virtual void OnInitializeTasks()
        {
        }
    }
}
