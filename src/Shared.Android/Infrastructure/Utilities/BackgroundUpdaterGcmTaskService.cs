using Android.App;
using Android.Content;
using Android.Gms.Gcm;
using Android.OS;
using Shared.Android.Infrastructure.AppCenter;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Async;
using Shared.Core.Infrastructure.AppInfo;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Logging;

namespace Shared.Android.Infrastructure.Utilities
{
    /// <summary>
    /// The service is exported, but only callers holding the GCM network task permission can bind.
    /// It receives ACTION_TASK_READY.
    /// </summary>
    [Service(Name = "android.services.BackgroundUpdater", Exported = true, Permission = "com.google.android.gms.permission.BIND_NETWORK_TASK_SERVICE")]
    [IntentFilter(new string[] { "com.google.android.gms.gcm.ACTION_TASK_READY" })]
    public class BackgroundUpdaterGcmTaskService : GcmTaskService
    {
        public class BackgroundUpdaterBinder : Binder
        {
            private BackgroundUpdaterGcmTaskService service;
            public BackgroundUpdaterBinder(BackgroundUpdaterGcmTaskService service)
            {
                this.service = service;
            }

            public BackgroundUpdaterGcmTaskService GetBackgroundService()
            {
                return service;
            }
        }

        private IBinder binder;
        private IAppInfo appInfo;

        // Resolved lazily, so the Locator must be initialized before the first access.
        private IAppInfo AppInfo => appInfo ?? (appInfo = Locator.Instance.Resolve<IAppInfo>());

        public override IBinder OnBind(Intent intent)
        {
            // This is method can be used to bind a service with the client that created it
            // The client may interact with the service via the IBinder interface
            // More information: https://developer.android.com/reference/android/app/Service

            // Use this method if you want to communicate with the service when needed and send data objects back to the caller
            binder = base.OnBind(intent);
            return binder;
        }

        // The update runs synchronously on the task thread. The result reports only the updater,
        // not App Center registration.
        public override int OnRunTask(TaskParams @params)
        {
            // This is the task method
            try
            {
                // RunSync blocks until the updater completes, so the task is not reported done
                // early.
                AsyncHelpers.RunSync(() => MainBackgroundUpdaterHelper.Run(Application));

                // This is fire-and-forget. Faults are logged, and success may be returned before
                // registration finishes.
                AppCenterSetup.RegisterAsync(AppInfo).LogAndContinueOnFaulted();

                return GcmNetworkManager.ResultSuccess;
            }
            catch (System.Exception e)
            {
                // Try to log and ignore
                try
                {
                    // Logging can itself fail when setup did not complete, so it is wrapped too.
                    Logger.Instance.LogMessage(nameof(BackgroundUpdaterGcmTaskService), LoggingLevel.Error, e);
                }
                catch (System.Exception)
                {
                }
                // Returned whether or not the exception could be logged.
                return GcmNetworkManager.ResultFailure;
            }
        }

        // GcmNetworkManager calls this after an app or Play Services update clears scheduled
        // tasks, so the periodic task is rescheduled here.
        public override void OnInitializeTasks()
        {
            try
            {
                // Set up Android project correctly in order to find resources
                var setup = AndroidSetup.GetInstance(ApplicationContext);
                // Only the minimum setup is run, in this order: the locator first, since the later
                // steps resolve services from it.
                if (setup.State == AndroidSetup.SetupStates.NotInitialized)
                {
                    setup.InitializeLocator();
                    setup.InitializeAppInfo();
                    setup.InitializeLoggerAndAppCenter();
                    AsyncHelpers.RunSync(() => setup.InitializeSignInStartAsync());
                }

                BackgroundUpdaterManager backgroundUpdaterManager = new BackgroundUpdaterManager(Locator.Instance.Resolve<IConfigurationManager>(), ApplicationContext);
                backgroundUpdaterManager.Schedule();

                AppCenterSetup.RegisterAsync(AppInfo).LogAndContinueOnFaulted();
            }
            catch (System.Exception)
            {
            }

            // Runs even when setup or scheduling threw, because every exception above is
            // swallowed.
            base.OnInitializeTasks();
        }
    }
}
