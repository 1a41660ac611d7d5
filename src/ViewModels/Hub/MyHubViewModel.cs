/*
 * Hosts the Topics tab's pages, topic cards followed by settings, and steps its int state through
 * overview, history and bookmark stages in one StartAsync call. Only the overview stage does work:
 * it resolves and adds both pages, picks topic cards as current unless a current page already in
 * Pages was set, and raises PagesUpdated. CurrentPage keeps IsSelected on the selectable pages in
 * step with the selection.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Collections;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.ViewModels.Topics;

namespace Shared.Core.ViewModels
{
    public class MyHubViewModel : BaseViewModel, IHubViewModel, ITitleProvider
    {
        private enum MyHubViewModelState
        {
            Uninitialized,
            InitializingOverview,
            InitializedOverview,
            InitializingHistory,
            InitializedHistory,
            InitializingBookmarks,
            InitializedBookmarks
        }

        private readonly IStrings strings;
        private readonly IConfigurationManager configurationManager;
        /// <summary>
        /// Holds a MyHubViewModelState as an int so it can be passed by ref to
        /// ViewModelStateMachine.GoToState; the enum order is the stage order.
        /// </summary>
        private int state = (int)MyHubViewModelState.Uninitialized;

        public event EventHandler PagesUpdated;

        public ObservableCollectionWithRange<IViewModel> Pages { get; } = new ObservableCollectionWithRange<IViewModel>();

        public bool ResetOnMarketChanged { get; set; } = true;

        public MyHubViewModel(IStrings strings, IConfigurationManager configurationManager)
        {
            this.strings = strings;
            this.configurationManager = configurationManager;
        }

        public string Title => strings.GetString("topics");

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
                    // Clears IsSelected on every selectable page over a ToList snapshot before
                    // marking the new one, so at most one page stays selected; null clears all.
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
            // Each stage runs only when GoToState reports the move out of the previous stage's
            // completed state, so the pages are added only through the Uninitialized transition.
            if (ViewModelStateMachine.GoToState(ref state, (int)MyHubViewModelState.Uninitialized, (int)MyHubViewModelState.InitializingOverview))
            {
                var topicCardsViewModel = Locator.Instance.Resolve<TopicCardsViewModel>();
                // Added in this order, so topic cards sit at index 0 and settings at index 1.
                this.Pages.Add(topicCardsViewModel);

                var settingsSubHubViewModel = Locator.Instance.Resolve<Settings.SettingsViewModel>();
                this.Pages.Add(settingsSubHubViewModel);

                if (CurrentPage == null || !Pages.Contains(CurrentPage))
                {
                    CurrentPage = topicCardsViewModel;
                }

                ViewModelStateMachine.GoToState(ref state, (int)MyHubViewModelState.InitializingOverview, (int)MyHubViewModelState.InitializedOverview);
                PagesUpdated?.Invoke(this, EventArgs.Empty);
            }

            // History and bookmark stages have no work of their own and step straight from
            // Initializing to Initialized, carrying the state on to InitializedBookmarks.
            if (ViewModelStateMachine.GoToState(ref state, (int)MyHubViewModelState.InitializedOverview, (int)MyHubViewModelState.InitializingHistory))
            {
                ViewModelStateMachine.GoToState(ref state, (int)MyHubViewModelState.InitializingHistory, (int)MyHubViewModelState.InitializedHistory);
            }

            if (ViewModelStateMachine.GoToState(ref state, (int)MyHubViewModelState.InitializedHistory, (int)MyHubViewModelState.InitializingBookmarks))
            {
                ViewModelStateMachine.GoToState(ref state, (int)MyHubViewModelState.InitializingBookmarks, (int)MyHubViewModelState.InitializedBookmarks);
            }
        }

        /// <summary>
        /// No pause or resume work is needed in this hub.
        /// </summary>
        public void OnPause()
        {
        }

        public void OnResume()
        {
        }
    }
}
