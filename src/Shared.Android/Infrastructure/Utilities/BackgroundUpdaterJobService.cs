/*
 * Runs the periodic background update through the platform job scheduler when Play Services are
 * unavailable. It runs the shared updater synchronously, starts the app-center registration
 * without waiting for it, and then reports the job as finished.
 */
using Android.App;
using Android.App.Job;
using Shared.Android.Infrastructure.AppCenter;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Async;
using Shared.Core.Infrastructure.AppInfo;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Logging;

namespace Shared.Android.Infrastructure.Utilities
{
    [Service(Name = "android.services.BackgroundUpdaterJobService", Permission = "android.permission.BIND_JOB_SERVICE")]
    public class BackgroundUpdaterJobService : JobService
    {
        private IAppInfo appInfo;

        private IAppInfo AppInfo => appInfo ?? (appInfo = Locator.Instance.Resolve<IAppInfo>());

        public override bool OnStartJob(JobParameters @params)
        {
            try
            {
                AsyncHelpers.RunSync(() => MainBackgroundUpdaterHelper.Run(Application));

                AppCenterSetup.RegisterAsync(AppInfo).LogAndContinueOnFaulted();

                // Returning false tells the scheduler that no work is still pending, since
                // everything above finished synchronously. The failure path also returns false.
                return false;
            }
            catch (System.Exception e)
            {
                // Try to log and return false to stop the worker
                try
                {
                    Logger.Instance.LogMessage(nameof(BackgroundUpdaterJobService), LoggingLevel.Error, e);
                }
                catch (System.Exception)
                {
                }
                return false;
            }
        }

        public override bool OnStopJob(JobParameters @params)
        {
            // Returning true asks the scheduler to reschedule the job if it is stopped early.
            return true;
        }
    }
}
