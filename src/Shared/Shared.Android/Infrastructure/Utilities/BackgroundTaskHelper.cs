/*
 * Schedules and cancels periodic background work through two Android APIs: the GCM Network
 * Manager, where work is identified by tag and service type, and JobScheduler, where it is
 * identified by job id. Every method catches any exception and logs it as a warning, so callers
 * never see a scheduling failure.
 */
using Android.Content;
using Android.Gms.Gcm;
using Android.OS;
using Java.Lang;
using Shared.Core.Infrastructure.Logging;

namespace Shared.Android.Infrastructure.Utilities
{
    public static class BackgroundTaskHelper
    {
        /// <summary>
        /// SetUpdateCurrent(true) replaces an existing task with the same tag instead of adding a
        /// second one; the period is given in seconds.
        /// </summary>
        public static void SchedulePeriodic(string tag, global::System.Type gcmServiceType, int periodInS, Context applicationContext)
        {
            try
            {
                var gcmManager = GcmNetworkManager.GetInstance(applicationContext);
                var serviceType = Class.FromType(gcmServiceType);

                var taskBuilder =
                    new PeriodicTask.Builder()
                        .SetPeriod(periodInS)
                        .SetService(serviceType)
                        .SetUpdateCurrent(true)
                        .SetTag(tag);


                gcmManager.Schedule(taskBuilder.Build());
            }
            catch (global::System.Exception exception)
            {
                Logger.Instance.LogMessage(nameof(BackgroundTaskHelper), LoggingLevel.Warning, exception);
            }
        }

        public static void Cancel(string tag, global::System.Type gcmServiceType, Context applicationContext)
        {
            try
            {
                var gcmManager = GcmNetworkManager.GetInstance(applicationContext);
                var serviceType = Class.FromType(gcmServiceType);
                // Cancels only the task that matches both the tag and the service class.
                gcmManager.CancelTask(tag, serviceType);
            }
            catch (global::System.Exception exception)
            {
                Logger.Instance.LogMessage(nameof(BackgroundTaskHelper), LoggingLevel.Warning, exception);
            }
        }

        public static void SchedulePeriodic(int jobId, global::System.Type jobServiceType, int periodInS, Context applicationContext)
        {
            try
            {
                // Below Lollipop, nothing is scheduled and no warning is logged.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
                    var componentName = new global::Android.Content.ComponentName(applicationContext, Java.Lang.Class.FromType(jobServiceType));
                    var jobBuilder = new global::Android.App.Job.JobInfo.Builder(jobId, componentName);
                    // JobInfo takes milliseconds, so 900 seconds becomes 900000.
                    jobBuilder.SetPeriodic(periodInS * 1000);
                    // The job runs only while the device is idle and on a non-roaming network, and
                    // it is kept across reboots.
                    jobBuilder.SetRequiresDeviceIdle(true);
                    jobBuilder.SetRequiredNetworkType(global::Android.App.Job.NetworkType.NotRoaming);
                    jobBuilder.SetPersisted(true);

                    var jobScheduler = (global::Android.App.Job.JobScheduler)applicationContext.GetSystemService(Context.JobSchedulerService);
                    jobScheduler.Schedule(jobBuilder.Build());
                }
            }
            catch (global::System.Exception exception)
            {
                Logger.Instance.LogMessage(nameof(BackgroundTaskHelper), LoggingLevel.Warning, exception);
            }
        }

        public static void Cancel(int jobId, Context applicationContext)
        {
            try
            {
                // Looks the scheduler up by its class instead of by service name.
                var jobScheduler = (global::Android.App.Job.JobScheduler)applicationContext.GetSystemService(Java.Lang.Class.FromType(typeof(global::Android.App.Job.JobScheduler)));
                jobScheduler.Cancel(jobId);
            }
            catch (global::System.Exception exception)
            {
                Logger.Instance.LogMessage(nameof(BackgroundTaskHelper), LoggingLevel.Warning, exception);
            }
        }
    }
}
