// Stand-in for Xamarin.Essentials.Platform (not served here): Init remembers the activity and, as the real one
// does, follows the application's activity lifecycle callbacks to keep CurrentActivity up to date.
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        private static Application trackedApplication;

        /// <summary>
        /// This keeps a strong reference to the activity, while Xamarin.Essentials holds the
        /// current activity through a weak reference and so does not keep a finished one alive.
        /// </summary>
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
            var application = activity.Application;
            if (application != null && application != trackedApplication)
            {
                trackedApplication = application;
                application.RegisterActivityLifecycleCallbacks(new LifecycleListener());
            }
        }

        private sealed class LifecycleListener : Java.Lang.Object, Application.IActivityLifecycleCallbacks
        {
            public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => CurrentActivity = activity;

            public void OnActivityResumed(Activity activity) => CurrentActivity = activity;

            public void OnActivityDestroyed(Activity activity)
            {
                if (CurrentActivity == activity)
                {
                    CurrentActivity = null;
                }
            }

            public void OnActivityStarted(Activity activity)
            {
            }

            public void OnActivityPaused(Activity activity)
            {
            }

            public void OnActivityStopped(Activity activity)
            {
            }

            public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
            {
            }
        }
    }
}
