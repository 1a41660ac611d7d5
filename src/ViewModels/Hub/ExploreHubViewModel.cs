/*
 * Hosts the More tab's pages. On first start it resolves ServiceCardsViewModel, adds it as the
 * only page, selects it unless a current page already in Pages was set, and raises PagesUpdated.
 * CurrentPage keeps IsSelected on the selectable pages in step with the selection.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Collections;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Localization;

namespace Shared.Core.ViewModels
{
    public class ExploreHubViewModel : BaseViewModel, IHubViewModel, ITitleProvider
    {
        private enum ExploreHubViewModelState
        {
            Uninitialized,
            Initializing,
            InitializedServices
        }

        private readonly IStrings strings;
        private readonly IConfigurationManager configurationManager;
        /// <summary>
        /// Holds an ExploreHubViewModelState as an int so it can be passed by ref to
        /// ViewModelStateMachine.GoToState.
        /// </summary>
        private int state = (int)ExploreHubViewModelState.Uninitialized;

        public event EventHandler PagesUpdated;

        public ObservableCollectionWithRange<IViewModel> Pages { get; } = new ObservableCollectionWithRange<IViewModel>();

        public bool ResetOnMarketChanged { get; set; } = true;

        public ExploreHubViewModel(IStrings strings, IConfigurationManager configurationManager)
        {
            this.strings = strings;
            this.configurationManager = configurationManager;
        }

        public string Title => strings.GetString("more");

        public string Description => null;

        private IViewModel currentPage;
        public IViewModel CurrentPage
        {
            get
            {
                return currentPage;
            }

            set
            {
                if (currentPage != value)
                {
                    this.currentPage = value;
                    // Every selectable page is cleared first, over a ToList snapshot, so at most
                    // one page ends up selected; setting null leaves none selected and setting the
                    // same page again does nothing.
                    foreach (var page in Pages.OfType<ISelectableViewModel>().ToList())
                    {
                        page.IsSelected = false;
                    }

                    if (currentPage != null)
                    {
                        if (this.currentPage is ISelectableViewModel selectablePage)
                        {
                            selectablePage.IsSelected = true;
                        }
                    }
                }
            }
        }

        public override async Task StartAsync()
        {
            // Page setup runs only when GoToState reports the move from Uninitialized to
            // Initializing, so the services page is added only through that transition.
            if (ViewModelStateMachine.GoToState(ref state, (int)ExploreHubViewModelState.Uninitialized, (int)ExploreHubViewModelState.Initializing))
            {
                var servicesViewModel = Locator.Instance.Resolve<Services.ServiceCardsViewModel>();
                this.Pages.Add(servicesViewModel);

                // Keeps a previously chosen page if it is among Pages; otherwise falls back to the
                // service cards.
                if (CurrentPage == null || !Pages.Contains(CurrentPage))
                {
                    CurrentPage = servicesViewModel;
                }

                ViewModelStateMachine.GoToState(ref state, (int)ExploreHubViewModelState.Initializing, (int)ExploreHubViewModelState.InitializedServices);
                // Raised after the move to InitializedServices, once the page list and current
                // page are in place.
                PagesUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Pausing and resuming need no work in this hub.
        /// </summary>
        public void OnPause()
        {
        }

        public void OnResume()
        {
        }
    }
}
