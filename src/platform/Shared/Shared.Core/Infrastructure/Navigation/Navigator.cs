using System;
using System.Runtime.CompilerServices;
using Shared.Core.Infrastructure.Analytics;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Launch;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.ViewModels;

namespace Shared.Core.Infrastructure.Navigation
{
    /// <summary>
    /// Navigator used by the app when wanting to change what THE user sees in the main UI. It should not be used for in-app-popups and other UI parts of the app
    /// </summary>
    public sealed class Navigator : INavigator
    {
        private readonly IViewDispatcher viewDispatcher;
        private readonly DataStore.IDataStore dataStore;
        private readonly IAnalyticsManager analyticsManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Shared.Core.Infrastructure.Navigation.Navigator"/> class.
        /// </summary>
        public Navigator(IViewDispatcher viewDispatcher, DataStore.IDataStore dataStore, IAnalyticsManager analyticsManager)
        {
            this.viewDispatcher = viewDispatcher;
            this.dataStore = dataStore;
            this.analyticsManager = analyticsManager;
        }

        /// <summary>
        /// Navigates to viewmodel
        /// </summary>
        public bool NavigateTo(Type viewModelType, object parameters = null, object sourceObject = null, bool animated = true, [CallerFilePath] string referral = null)
        {
            // viewModelType must not be null, because its Name is read before anything else.
            Logger.Instance.LogMessage(nameof(Navigator), LoggingLevel.Verbose, "Navigate to {0}", viewModelType.Name);

            // Tracked before the view is shown, so the event is recorded even if ShowViewModel
            // returns false.
            analyticsManager.TrackNavigationEvent(viewModelType, parameters, sourceObject);

            // Handling navigation parameters
            RegisterNavigationParameters(parameters);

            RegisterSourceObject(parameters as ContentNavigationParameters, sourceObject);

            // Parameters are registered in the data store before this call, so the store already
            // holds them when the view is created.
            return viewDispatcher.ShowViewModel(viewModelType, parameters, animated);
        }

        /// <summary>
        /// Navigates to an external browser.
        /// </summary>
        /// <param name="uri">The URI to point at.</param>
        /// <param name="sourceObject">Source object.</param>
        public bool NavigateToExternalBrowser(Uri uri, object sourceObject = null, string referrer = null)
        {
            // Only returns what the view dispatcher reports. No analytics or data store
            // registration happens on this path.
            return viewDispatcher.OpenInExternalBrowser(uri, sourceObject);
        }

        public bool NavigateToNotificationSettings(string referrer = null)
        {
            return viewDispatcher.ShowNotificationSettings();
        }

        /// <summary>
        /// Registers any navigation parameters to the data store
        /// </summary>
        private void RegisterNavigationParameters(object navParameters)
        {
            // Any object, including null, goes straight to the data store.
            dataStore.RegisterNavigationParameter(navParameters);
        }

        /// <summary>
        /// Meant to store the source view when navigating between cardpages.
        /// </summary>
        private void RegisterSourceObject(ContentNavigationParameters navParameters, object sourceObject)
        {
        }
    }
}
