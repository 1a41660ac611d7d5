/*
 * Hub view model that hosts the single newsletters page and keeps its load state in an int for
 * ViewModelStateMachine and Interlocked. StartAsync adds the page only on the transition out of
 * Uninitialized. It then marks the pages loaded and raises the Pages change and PagesUpdated;
 * later calls in the loaded state only raise those notifications again. CurrentPage keeps
 * selection consistent by clearing IsSelected on every selectable page before selecting the new
 * one.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Analytics;
using Shared.Core.Infrastructure.Collections;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.Networking;
using Shared.Core.ViewModels;

namespace Plugins.Newsletters.ViewModels
{
    public class NewslettersHubViewModel : BaseViewModel, IHubViewModel
    {
        private enum NewslettersHubViewModelState
        {
            Uninitialized = 0,
            PagesLoading = 1,
            PagesLoaded = 2,
            PagesLoadingError = 3,
        }

        private const string LogTag = nameof(NewslettersHubViewModel);

        private readonly IStrings strings;
        private readonly IConfigurationManager configurationManager;
        private readonly INetworkManager networkManager;

        private readonly NewslettersViewModel newsletters;

        /// <summary>
        /// Held as an int rather than the enum so it can be passed by ref to the state transitions
        /// and to Interlocked.Exchange.
        /// </summary>
        private int state = (int)NewslettersHubViewModelState.Uninitialized;

        public ObservableCollectionWithRange<IViewModel> Pages { get; } = new ObservableCollectionWithRange<IViewModel>();

		private IViewModel currentPage;

		public bool ResetOnMarketChanged
		{
			get;
            set;
		} = true;

        public NewslettersHubViewModel(
            IStrings strings,
            IConfigurationManager configurationManager,
            INetworkManager networkManager,
            NewslettersViewModel newslettersViewModel)
		{
            this.strings = strings;
            this.configurationManager = configurationManager;
            this.networkManager = networkManager;
            newsletters = newslettersViewModel;

			// Runs before the page is in Pages, so no other page is deselected; the newsletters
			// page is marked selected if it is selectable.
			CurrentPage = newsletters;
        }

        #region IHubViewModel

		public string Title => strings.GetString("newsletters_service_name");

        public string Description => null;

        public IViewModel CurrentPage
        {
            get
            {
                return currentPage;
            }

            set
            {
				// Assigning the same page again does nothing, including the selection updates.
				if (currentPage != value)
				{
					currentPage = value;

					// ToList snapshots the pages before their IsSelected flags change.
					foreach (var viewModel in Pages.OfType<ISelectableViewModel>().ToList())
					{
						viewModel.IsSelected = false;
					}

					if (currentPage != null && currentPage is ISelectableViewModel page)
					{
						page.IsSelected = true;
					}
				}
			}
        }

        public event EventHandler PagesUpdated;

		#endregion // IHubViewModel

		public async override Task StartAsync()
        {
            // The transition only succeeds from Uninitialized, so the page is added once. Calls
            // made while loading or in the error state do nothing.
            if (ViewModelStateMachine.GoToState(ref state, (int)NewslettersHubViewModelState.Uninitialized, (int)NewslettersHubViewModelState.PagesLoading))
            {
                Pages.Add(newsletters);

                ViewModelStateMachine.GoToState(ref state, (int)NewslettersHubViewModelState.PagesLoading, (int)NewslettersHubViewModelState.PagesLoaded);

                ToPagesLoaded();
            }
			else if (state == (int)NewslettersHubViewModelState.PagesLoaded)
			{
				ToPagesLoaded();
			}
		}

        private void RefreshNewsletters()
        {
			Logger.Instance.LogMessage(LogTag, LoggingLevel.Verbose, $"RefreshNewsletters");

            // Runs the refresh on the thread pool without awaiting it; faults go to
            // LogAndContinueOnFaulted.
            Task.Run(() => newsletters.RefreshAsync(false, true)).LogAndContinueOnFaulted();
		}

		private void ToPagesLoaded()
		{
            RaisePropertyChanged(nameof(Pages));
            PagesUpdated?.Invoke(this, EventArgs.Empty);
        }

        private void Reset()
        {
			Logger.Instance.LogMessage(LogTag, LoggingLevel.Verbose, $"Reset: ExploreNewslettersViewModelState.Uninitialized");

            // Back in Uninitialized, the next StartAsync takes the first-load path again.
            Interlocked.Exchange(ref state, (int)NewslettersHubViewModelState.Uninitialized);
        }
    }
}
