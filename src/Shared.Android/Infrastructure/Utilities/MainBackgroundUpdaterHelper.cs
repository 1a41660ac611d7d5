using Android.App;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Analytics;
using System.Threading.Tasks;

namespace Shared.Android.Infrastructure.Utilities
{
    public static class MainBackgroundUpdaterHelper
    {
        public static async Task Run(Application application)
        {
            var setup = AndroidSetup.GetInstance(application);
            // Captured before initialization, so analytics reports the state at wake-up, not after
            // setup.
            var initialState = setup.State;

            // Any state other than NotInitialized or Finished skips setup and preloading and only
            // tracks.
            if (setup.State == AndroidSetup.SetupStates.NotInitialized)
            {
                //It is possible that the SyncAdapter or Service runs while the application is shutting down.
                //This is okay since the context is need by the data manager.
                //Thus we call the setup that initializes the most critical part.
                setup.InitializeLocator();
                // The order matters. App info, logging and the later steps resolve services from
                // the locator set up just before.
                setup.InitializeAppInfo();
                setup.InitializeLoggerAndAppCenter();
                setup.InitializeCardLayoutFactoryManager();
                await setup.InitializeSignInStartAsync().ConfigureAwait(false);

                //This methods call is needed to make sure that every data container is set up correctly and we do not run into null pointer exceptions
                setup.InitializeCritical();
                // Must run after InitializeCritical, so containers exist before services are
                // registered.
                setup.InitializeIOC();

                await setup.InitializeCorePlatformServicesAsync().ConfigureAwait(false);

                //Preload all viewModels first even if it may take longer but it does not clash with the ui thread.
                //And it is time decoupled from the data updating.
                await setup.PreloadViewModelsAsync().ConfigureAwait(false);
            }
            else if (setup.State == AndroidSetup.SetupStates.Finished)
            {
                //Preload all viewModels first even if it may take longer but it does not clash with the ui thread.
                //And it is time decoupled from the data updating.
                await setup.PreloadViewModelsAsync().ConfigureAwait(false);
            }

            //Start tracking
            Locator.Instance.Resolve<IAnalyticsManager>().TrackBackgroundUpdater(initialState.ToString());
        }        
    }
}
