/*
 * Schedules or cancels the periodic background update. It uses the Play Services task service when
 * Play Services report success, and the platform job service otherwise. The period and the enabled
 * flag are set to their defaults in Init.
 */
using Android.Content;
using Android.Gms.Common;
using Shared.Core.Infrastructure.Configuration;

namespace Shared.Android.Infrastructure.Utilities
{
    public class BackgroundUpdaterManager
    {
        /// <summary>
        /// The default period is 3600 seconds, which is one hour between updates.
        /// </summary>
        private const int DefaultPeriodicRefreshInS = 3600;
        private const bool DefaultBackgroundDataRefreshEnabled = true;

        /// <summary>
        /// Scheduling and cancelling on the job-service path share this id, so both refer to the
        /// same job.
        /// </summary>
        public const int BackgroundUpdaterJobId = 1;

        private int periodInS;
        private bool enabled;
        private Context applicationContext;
        private string backgroundUpdaterTag;

        public BackgroundUpdaterManager(IConfigurationManager configurationManager, Context applicationContext)
        {
            Init(configurationManager, applicationContext);
        }

        private void Init(IConfigurationManager configurationManager, Context applicationContext)
        {
            periodInS = DefaultPeriodicRefreshInS;
            enabled = DefaultBackgroundDataRefreshEnabled;
            this.applicationContext = applicationContext;
            // The tag is the key for the task on the Play Services path; a package named a.b gives
            // a.b.BackgroundUpdater.
            backgroundUpdaterTag = applicationContext.PackageName + ".BackgroundUpdater";
        }

        public void Schedule()
        {
            //Check for Play Services availability to use the GcmNetworkManager if possible
            if (GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(applicationContext) == ConnectionResult.Success)
            {
                // The Play Services path schedules and cancels by tag, while the job path uses the
                // numeric id. A change to either key must keep scheduling and cancelling in step.
                if (enabled)
                {
                    // We are using GcmNetworkManager instead of JobManager because service is started faster
                    BackgroundTaskHelper.SchedulePeriodic(backgroundUpdaterTag, typeof(BackgroundUpdaterGcmTaskService), periodInS, applicationContext);
                }
                else
                {
                    BackgroundTaskHelper.Cancel(backgroundUpdaterTag, typeof(BackgroundUpdaterGcmTaskService), applicationContext);
                }
            }
            else
            {
                if (enabled)
                {
                    BackgroundTaskHelper.SchedulePeriodic(BackgroundUpdaterJobId, typeof(BackgroundUpdaterJobService), periodInS, applicationContext);
                }
                else
                {
                    BackgroundTaskHelper.Cancel(BackgroundUpdaterJobId, applicationContext);
                }
            }
        }
    }
}
