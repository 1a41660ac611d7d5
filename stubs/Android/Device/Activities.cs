// Stand-in for Android's activity manager: resolves StartActivity intents to the app's activity classes (explicit
// component, else ACTION_VIEW data matched against the activities' [IntentFilter] schemes and hosts; anything else
// is recorded as sent outside the app), keeps the back stack, and drives each activity's lifecycle (OnCreate,
// OnStart, OnResume, OnPause, OnStop, OnDestroy, OnNewIntent, Finish, Recreate) with the application's callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.Device
{
    internal sealed class Activities
    {
        private readonly Assembly app;
        private readonly Func<Application> application;
        private readonly Dictionary<Activity, int> states = new Dictionary<Activity, int>();

        public Activities(Assembly app, Func<Application> application)
        {
            this.app = app;
            this.application = application;
            Fragments = new Fragments(StateOf);
        }

        public Fragments Fragments { get; }

        /// <summary>The back stack, oldest first.</summary>
        public List<Activity> Stack { get; } = new List<Activity>();

        public Activity Top => Stack.LastOrDefault();

        /// <summary>The intents no activity of the app handles (a browser, the share sheet, system settings ...), oldest first.</summary>
        public List<Intent> SentOutside { get; } = new List<Intent>();

        /// <summary>The activities made anew by Recreate (as a theme change asks), oldest first.</summary>
        public List<Activity> Recreated { get; } = new List<Activity>();

        /// <summary>The fragment state an activity's state allows: created, started or resumed.</summary>
        public int StateOf(Activity activity) => states.TryGetValue(activity, out var state) ? state : Fragments.Gone;

        /// <summary>Starts the queued intents, finishes the finishing activities, recreates the ones that asked,
        /// and resumes the top one; true if there was anything to do.</summary>
        public bool Process()
        {
            var worked = false;
            while (Context.PendingActivityStarts.TryDequeue(out var intent))
            {
                Start(intent);
                worked = true;
            }

            foreach (var activity in Stack.ToList())
            {
                if (activity.IsFinishing)
                {
                    Destroy(activity);
                    worked = true;
                }
                else if (activity.IsRecreateRequested)
                {
                    Recreate(activity);
                    worked = true;
                }
            }

            worked |= Fragments.ProcessTransactions();
            if (Top != null && StateOf(Top) != Fragments.Resumed)
            {
                Resume(Top);
                worked = true;
            }

            return worked;
        }

        /// <summary>The app's activity class an intent names or whose [IntentFilter] takes it, or null.</summary>
        public Type Resolve(Intent intent)
        {
            if (intent.Component?.Type != null)
            {
                return intent.Component.Type;
            }

            if (intent.Component != null)
            {
                return app.GetType(intent.Component.ClassName);
            }

            var scheme = intent.Data?.Scheme;
            var host = intent.Data?.Host;
            // Only intents with data reach the filters, and categories, MIME types and paths are
            // never checked. Android can match a filter without data to an intent without data,
            // and requires the intent's categories to be in the filter.
            return intent.Data == null ? null : app.GetTypes()
                .Where(type => typeof(Activity).IsAssignableFrom(type) && !type.IsAbstract)
                .FirstOrDefault(type => type.GetCustomAttributes<IntentFilterAttribute>().Any(filter =>
                    filter.Actions.Contains(intent.Action)
                    && Matches(filter.DataSchemes, filter.DataScheme, scheme)
                    && (filter.DataHost == null && filter.DataHosts == null || Matches(filter.DataHosts, filter.DataHost, host))));
        }

        public void Start(Intent intent)
        {
            var type = Resolve(intent);
            if (type == null)
            {
                SentOutside.Add(intent);
                return;
            }

            var previous = Top;
            var existing = Stack.FindLastIndex(a => a.GetType() == type);
            var clearTop = intent.Flags.HasFlag(ActivityFlags.ClearTop) && existing >= 0;
            // Only SingleTop is honoured, and only without ClearTask. SingleTask and
            // SingleInstance activities get a new instance like Standard ones, whereas Android
            // reuses the existing SingleTask instance in its task and hands it the intent through
            // OnNewIntent.
            if (type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode == LaunchMode.SingleTop && !intent.Flags.HasFlag(ActivityFlags.ClearTask)
                && (clearTop || previous?.GetType() == type))
            {
                var target = clearTop ? Stack[existing] : previous;
                Stack.Skip(Stack.IndexOf(target) + 1).ToList().ForEach(Destroy);
                Pause(target);
                target.OnNewIntent(intent);
                Resume(target);
                return;
            }

            var cleared = intent.Flags.HasFlag(ActivityFlags.ClearTask) ? Stack.ToList()
                : clearTop ? Stack.Skip(existing).ToList()
                : new List<Activity>();
            if (previous != null)
            {
                Pause(previous);
            }

            Launch(type, intent, null, Stack.Count - cleared.Count == 0);
            cleared.ForEach(Destroy);
            if (previous != null && !cleared.Contains(previous) && !previous.IsFinishing && previous != Top)
            {
                Stop(previous);
            }
        }

        /// <summary>The Back key: the activity handles it (by default it finishes).</summary>
        public void Back()
        {
            Top?.OnBackPressed();
        }

        public void Destroy(Activity activity)
        {
            if (!Stack.Contains(activity))
            {
                return;
            }

            Pause(activity);
            Stop(activity);
            states[activity] = Fragments.Gone;
            Fragments.Follow(activity);
            activity.OnDestroy();
            Callbacks(callback => callback.OnActivityDestroyed(activity));
            activity.Window.DecorView.DispatchAttached(false);
            Stack.Remove(activity);
            states.Remove(activity);
        }

        private void Launch(Type type, Intent intent, Bundle savedInstanceState, bool taskRoot,
            IList<(Type, int, string, Bundle)> savedFragments = null, int index = -1)
        {
            var activity = (Activity)Activator.CreateInstance(type, true);
            activity.Intent = intent;
            activity.AttachBaseContext(application());
            activity.IsTaskRoot = taskRoot;
            Stack.Insert(index < 0 ? Stack.Count : index, activity);
            states[activity] = Fragments.ViewCreated;
            activity.OnCreate(savedInstanceState);
            Callbacks(callback => callback.OnActivityCreated(activity, savedInstanceState));
            if (activity.IsFinishing)
            {
                Destroy(activity);
                return;
            }

            if (savedFragments != null)
            {
                Fragments.Restore(activity, savedFragments);
            }

            Fragments.ProcessTransactions();
            Fragments.Follow(activity);
            if (activity == Top)
            {
                Resume(activity);
            }

            // OnRestoreInstanceState runs last, after Resume when the activity is on top. Android
            // calls it between OnStart and OnResume.
            if (savedInstanceState != null)
            {
                activity.OnRestoreInstanceState(savedInstanceState);
            }
        }

        private void Recreate(Activity activity)
        {
            var saved = new Bundle();
            activity.OnSaveInstanceState(saved);
            var fragments = Fragments.Save(activity);
            var index = Stack.IndexOf(activity);
            var wasTop = activity == Top;
            Destroy(activity);
            Launch(activity.GetType(), activity.Intent, saved, index == 0, fragments, index);
            Recreated.Add(Stack[index]);
            if (!wasTop)
            {
                Stop(Stack[index]);
            }
        }

        private void Resume(Activity activity)
        {
            if (StateOf(activity) < Fragments.Started)
            {
                activity.OnStart();
                states[activity] = Fragments.Started;
                Callbacks(callback => callback.OnActivityStarted(activity));
                Fragments.Follow(activity);
            }

            if (StateOf(activity) < Fragments.Resumed)
            {
                activity.OnResume();
                states[activity] = Fragments.Resumed;
                Callbacks(callback => callback.OnActivityResumed(activity));
                Fragments.Follow(activity);
                activity.Window.DecorView.DispatchAttached(true);
            }
        }

        private void Pause(Activity activity)
        {
            if (StateOf(activity) == Fragments.Resumed)
            {
                states[activity] = Fragments.Started;
                Fragments.Follow(activity);
                activity.OnPause();
                Callbacks(callback => callback.OnActivityPaused(activity));
            }
        }

        private void Stop(Activity activity)
        {
            if (StateOf(activity) == Fragments.Started)
            {
                states[activity] = Fragments.ViewCreated;
                Fragments.Follow(activity);
                activity.OnStop();
                Callbacks(callback => callback.OnActivityStopped(activity));
            }
        }

        private void Callbacks(Action<Application.IActivityLifecycleCallbacks> call)
        {
            foreach (var callback in application()?.ActivityLifecycleCallbacks.ToList() ?? new List<Application.IActivityLifecycleCallbacks>())
            {
                call(callback);
            }
        }

        private static bool Matches(string[] many, string one, string value)
        {
            return value != null && ((many ?? new string[0]).Contains(value, StringComparer.OrdinalIgnoreCase)
                || string.Equals(one, value, StringComparison.OrdinalIgnoreCase));
        }
    }
}
