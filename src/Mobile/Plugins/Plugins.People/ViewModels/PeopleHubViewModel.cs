/*
 * Runs the people hub. It keeps a fixed My People page and builds a page list from a collections
 * page, one card page per favorite topic tagged with the people service, and a search page last.
 * An int state advanced through ViewModelStateMachine.GoToState guards StartAsync, RefreshPages
 * and HandleFavoritesChanged, and its result decides whether each step runs. A load passes through
 * PagesLoading to PagesLoaded, or back to InitializedMyPeople after an error. LoadPagesAsync
 * builds the list and SetPages writes it into Pages, and then PagesUpdated and a Pages property
 * change inform the view. A market change resets the state to Uninitialized; other favorites
 * changes trigger a reload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Plugins.People.Infrastructure.Layout;

using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Collections;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Favorites;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.Networking;
using Shared.Core.Models;
using Shared.Core.ViewModels;
using Shared.Core.ViewModels.Topics;

namespace Plugins.People.ViewModels
{
    public class PeopleHubViewModel : BaseViewModel, IHubViewModel, ICanHandleFavoritesChanged
    {
        /// <summary>
        /// Normal path: Uninitialized, InitializingMyPeople, InitializedMyPeople, PagesLoading,
        /// PagesLoaded. A failed load goes from PagesLoading to PagesLoadingError and back to
        /// InitializedMyPeople, so a later StartAsync or RefreshPages can try again.
        /// </summary>
        private enum PeopleHubViewModelState : int
        {
            Uninitialized,
            InitializingMyPeople,
            InitializedMyPeople,
            PagesLoading,
            PagesLoaded,
            PagesLoadingError
        }

        /// <summary>
        /// Once loaded, My People sits at index 0, followed by the collections page, the topic
        /// pages and the search page.
        /// </summary>
        public ObservableCollectionWithRange<IViewModel> Pages { get; } = new ObservableCollectionWithRange<IViewModel>();

        /// <summary>
        /// When false, a MarketChanged favorites event is ignored instead of resetting the state.
        /// </summary>
        public bool ResetOnMarketChanged { get; set; } = true;

        private readonly IStrings strings;
        private readonly IConfigurationManager configurationManager;
        private readonly INetworkManager networkManager;
        private readonly IFavoritesManager favoritesManager;
        /// <summary>
        /// The fixed first page: it is kept across reloads and refreshed through RefreshMyPeople,
        /// never recreated here.
        /// </summary>
        private readonly PeopleCardsViewModel myPeople;

        /// <summary>
        /// Held as an int rather than the enum so it can be passed by ref to GoToState and
        /// Interlocked.Exchange.
        /// </summary>
        private int state;
        private IViewModel currentPage;

        /// <summary>
        /// Set when a favorites change arrives while My People is on screen; the CurrentPage setter
        /// runs the refresh once the user moves to another page.
        /// </summary>
        private bool myPeopleRefreshNeeded;
        /// <summary>
        /// Set when a favorites change arrives while a load is running, so HandleFavoritesChanged
        /// runs once more after that load ends.
        /// </summary>
        private bool shouldHandleFavoritesChanged;

        public PeopleHubViewModel(IStrings strings, IConfigurationManager configurationManager,
                                  INetworkManager networkManager, IFavoritesManager favoritesManager,
                                    PeopleCardsViewModel myPeopleViewModel)
        {
            this.strings = strings;
            this.configurationManager = configurationManager;
            this.networkManager = networkManager;
            this.favoritesManager = favoritesManager;

            state = (int)PeopleHubViewModelState.Uninitialized;

            myPeople = myPeopleViewModel;
            myPeople.Title = this.strings.GetString("people_service_home_tab");
            // Hands RefreshPages to My People as its refresh callback, so that page can trigger a
            // hub reload.
            myPeople.RefreshPagesIfNeeded = RefreshPages;

            // Pages is still empty here, so the setter only marks My People selected, and only if
            // it is selectable.
            CurrentPage = myPeople;
        }

        public string Title => strings.GetString("people_service_name");

        public string Description => null;

        public bool ShowMyPeopleFirst
        {
            get;
            set;
        }

        /// <summary>
        /// Assigning the current page again does nothing. Otherwise, a deferred My People refresh
        /// runs first when the new page is not My People. Then every selectable page is deselected
        /// and the new page is selected. The loop walks a ToList copy, so changes to Pages during
        /// selection do not break the enumeration.
        /// </summary>
        public IViewModel CurrentPage
        {
            get { return currentPage; }
            set
            {
                if (currentPage != value)
                {
                    if (myPeopleRefreshNeeded && myPeople != null && value != myPeople)
                    {
                        RefreshMyPeople();
                    }

                    currentPage = value;

                    foreach (var page in Pages.OfType<ISelectableViewModel>().ToList()) // Deselect page.
                    {
                        page.IsSelected = false;
                    }

                    if (currentPage != null)
                    {
                        var selectableViewModel = currentPage as ISelectableViewModel;

                        if (selectableViewModel != null)
                        {
                            selectableViewModel.IsSelected = true;
                        }
                    }
                }
            }
        }

        public event EventHandler PagesUpdated;

        /// <summary>
        /// Can be called repeatedly. Only a call from Uninitialized runs the My People step. A load
        /// starts only from InitializedMyPeople. A call in PagesLoaded just raises the page
        /// notifications again, and a call during a running load does nothing.
        /// </summary>
        public override async Task StartAsync()
        {
            if (ViewModelStateMachine.GoToState(ref state, (int)PeopleHubViewModelState.Uninitialized,
                                                (int)PeopleHubViewModelState.InitializingMyPeople))
            {
                // A fresh start, including the first one after Reset, clears any deferred My
                // People refresh.
                myPeopleRefreshNeeded = false;

                ViewModelStateMachine.GoToState(ref state, (int)PeopleHubViewModelState.InitializingMyPeople,
                                                (int)PeopleHubViewModelState.InitializedMyPeople);
                // With ShowMyPeopleFirst set, My People shows as the only page until the other
                // pages load.
                ToMyPeopleLoaded();
            }

            if (ViewModelStateMachine.GoToState(ref state, (int)PeopleHubViewModelState.InitializedMyPeople,
                                                (int)PeopleHubViewModelState.PagesLoading))
            {
                if (await LoadPagesAsync(true))
                {
                    ViewModelStateMachine.GoToState(ref state, (int)PeopleHubViewModelState.PagesLoading,
                                                    (int)PeopleHubViewModelState.PagesLoaded);

                    ToPagesLoaded();
                }
                else
                {
                    // Returning to InitializedMyPeople lets the next StartAsync or RefreshPages
                    // retry the load.
                    ViewModelStateMachine.GoToState(ref state, (int)PeopleHubViewModelState.PagesLoading,
                                                    (int)PeopleHubViewModelState.PagesLoadingError);

                    ViewModelStateMachine.GoToState(ref state, (int)PeopleHubViewModelState.PagesLoadingError,
                                                    (int)PeopleHubViewModelState.InitializedMyPeople);
                }
            }
            else if (state == (int)PeopleHubViewModelState.PagesLoaded)
            {
                ToPagesLoaded();
            }
        }

        /// <summary>
        /// Returns true once SetPages has run. Any exception is logged and the result is false. If
        /// Pages is still empty at that point, My People is added and announced, so a failed first
        /// load still leaves one page.
        /// </summary>
        private async Task<bool> LoadPagesAsync(bool forceCreateNewPages)
        {
            Logger.Instance.LogMessage(nameof(PeopleHubViewModel), LoggingLevel.Verbose, "RefreshPages: forceCreateNewPages:{0}",
                                       forceCreateNewPages);

            bool success = false;

            try
            {
                // Only favorite topics with a service named "people" qualify, and a topic whose
                // Services is null fails the == true test. The query is lazy and is evaluated when
                // the pages below are built.
                var topics = favoritesManager.GetFavoriteTopics().Where(topic =>
                    {
                        return topic.Services?.Any(service => service.Name == "people") == true;
                    });

                var pages = new List<IViewModel>();

                // With forceCreateNewPages every topic gets a new view model; otherwise pages are
                // reused by topic Id and pages for removed topics drop out.
                if (forceCreateNewPages)
                {
                    // Create new pages.
                    pages = topics.Select(favoriteTopic => 
                    {
                        return CreateTopicPeopleCardsViewModel(favoriteTopic);
                    }).ToList();
                }
                else
                {
                    // Create only different pages.
                    var previousTopics = Pages.OfType<PeopleCardsViewModel>();
                    pages = new List<IViewModel>();

                    foreach (var favoriteTopic in topics)
                    {
                        // previousTopics is a lazy view over Pages, read here before SetPages
                        // changes Pages; a topic with no matching page gets a new view model.
                        var viewModelForFavoriteTopic = GetViewModelForFavoriteTopic(previousTopics, favoriteTopic);
                        pages.Add(viewModelForFavoriteTopic);
                    }
                }

                // The collections page is resolved fresh on every load and put ahead of the topic
                // pages, and the search page goes last. Example: favorites A and B give
                // [collections, A, B, search], and SetPages puts My People in front.
                var vm = Locator.Instance.Resolve<PeopleCardsViewModel>();
                vm.Init("collections");
                vm.Title = strings.GetString("people_service_collections_tab");
                pages.Insert(0, vm);
                
                var searchPeopleViewModel = Locator.Instance.Resolve<SearchPeopleCardsViewModel>();
                pages.Add(searchPeopleViewModel);
                
                SetPages(pages);
                success = true;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogMessage(nameof(PeopleHubViewModel), LoggingLevel.Error, ex);

                if (Pages.Count == 0)
                {
                    Pages.Add(myPeople);
                    RaisePropertyChanged(nameof(Pages));
                    PagesUpdated?.Invoke(this, EventArgs.Empty);
                }
            }

            return success;
        }

        /// <summary>
        /// Writes only while the state is PagesLoading, so if Reset runs during a load, that load
        /// leaves Pages untouched. It keeps My People at index 0, calls RemoveRangeEnd over the
        /// pages after it, then appends the new list.
        /// </summary>
        void SetPages(System.Collections.Generic.IList<IViewModel> pages)
        {
            if (state == (int)PeopleHubViewModelState.PagesLoading)
            {
                // Add or update the first page if it is missing or has changed.
                if (Pages.Count == 0 || Pages[0] != myPeople)
                {
                    Pages.Insert(0, myPeople);
                }

                if (Pages.Count > 1)
                {
                    Pages.RemoveRangeEnd(Pages.Count - 1, true);
                }

                Pages.AppendRange(pages);

                // Select the first page if none is selected.
                if (CurrentPage == null || !Pages.Contains(CurrentPage))
                {
                    // A reused topic page can stay current across a reload, and a page missing
                    // from the new list falls back to My People.
                    CurrentPage = myPeople;
                }

                Logger.Instance.LogMessage(nameof(PeopleHubViewModel), LoggingLevel.Verbose, "SetPages(Pages:{0})", Pages.Count);
            }
        }

        /// <summary>
        /// Returns the first PeopleCardsViewModel page whose DoParametersMatch accepts the topic,
        /// or null; the search page is never returned. PeopleHubFragment turns a match into a tab
        /// selection.
        /// </summary>
        public IViewModel GetPageForNavigation(TopicStreamNavigationParameters navigationParameters)
        {
            foreach (var page in Pages)
            {
                var peopleCardsViewModel = page as PeopleCardsViewModel;

                if (peopleCardsViewModel != null && peopleCardsViewModel.DoParametersMatch(navigationParameters.Topic))
                {
                    return page;
                }
            }

            return null;
        }

        /// <summary>
        /// Starts a reload only from InitializedMyPeople and does not await it. It returns true in
        /// every case, including when the state blocks the reload.
        /// </summary>
        public bool RefreshPages()
        {
            Logger.Instance.LogMessage(nameof(PeopleHubViewModel), LoggingLevel.Verbose, "RefreshPages()");

                if (ViewModelStateMachine.GoToState(ref state, (int)PeopleHubViewModelState.InitializedMyPeople,
                                                    (int)PeopleHubViewModelState.PagesLoading))
                {
                    // Refresh all pages but the first one.
                    LoadPagesAsync(forceCreateNewPages: true).ContinueWith(t =>
                            {
                        // Status is checked before Result, so a faulted or cancelled task does not
                        // rethrow here; it takes the error path back to InitializedMyPeople.
                        if (t.Status == TaskStatus.RanToCompletion && t.Result)
                                {
                            ViewModelStateMachine.GoToState(ref state, (int)PeopleHubViewModelState.PagesLoading,
                                                            (int)PeopleHubViewModelState.PagesLoaded);

                                    ToPagesLoaded();
                                }
                                else
                                {
                            ViewModelStateMachine.GoToState(ref state, (int)PeopleHubViewModelState.PagesLoading,
                                                            (int)PeopleHubViewModelState.PagesLoadingError);

                            ViewModelStateMachine.GoToState(ref state, (int)PeopleHubViewModelState.PagesLoadingError,
                                                            (int)PeopleHubViewModelState.InitializedMyPeople);
                                }
                    }).LogAndContinueOnFaulted();
                }

            return true;
        }

        /// <summary>
        /// A non-market change reloads pages from InitializedMyPeople or PagesLoaded. If a load is
        /// already running, the change is flagged and replayed after that load. In any other state,
        /// such as Uninitialized, it does nothing. A market change resets the state only when
        /// ResetOnMarketChanged is true.
        /// </summary>
        public async Task HandleFavoritesChanged(FavoritesChangedEventArgs e, bool isActive)
        {
            Logger.Instance.LogMessage(nameof(PeopleHubViewModel), LoggingLevel.Verbose, "HandleFavoritesChanged(Reason:{0})", e.Reason);

            if (e.Reason != FavoritesChangedReason.MarketChanged)
                {
                    if (ViewModelStateMachine.GoToState(ref state, (int)PeopleHubViewModelState.InitializedMyPeople,
                                                        (int)PeopleHubViewModelState.PagesLoading) ||
                        ViewModelStateMachine.GoToState(ref state, (int)PeopleHubViewModelState.PagesLoaded,
                                                        (int)PeopleHubViewModelState.PagesLoading))
                    {
                        // Cleared first, so only changes that arrive during this load cause a
                        // replay.
                        shouldHandleFavoritesChanged = false;

                    // If the hub is inactive or another page is showing, My People refreshes now.
                    // If My People is on screen, the refresh waits until CurrentPage changes.
                    if (!isActive || CurrentPage != myPeople)
                    {
                            RefreshMyPeople();
                        }
                        else
                        {
                        myPeopleRefreshNeeded = true;
                        }

                        // Reuses existing topic pages rather than recreating them all.
                        if (await LoadPagesAsync(forceCreateNewPages: false))
                    {
                        ToPagesLoaded();
                    }

                    // The state becomes PagesLoaded whether or not the load succeeded, but
                    // ToPagesLoaded is raised only on success.
                    ViewModelStateMachine.GoToState(ref state, (int)PeopleHubViewModelState.PagesLoading,
                                                    (int)PeopleHubViewModelState.PagesLoaded);

                        // The replay reuses this call's e and isActive, not those of the change
                        // that set the flag. The state is now PagesLoaded, so the replay passes
                        // the guard.
                        if (shouldHandleFavoritesChanged)
                        {
                            shouldHandleFavoritesChanged = false;
                            await HandleFavoritesChanged(e, isActive);
                        }
                    }
                    else if (state == (int)PeopleHubViewModelState.PagesLoading)
                    {
                        shouldHandleFavoritesChanged = true;
                    }
                }
                else if (e.Reason == FavoritesChangedReason.MarketChanged && ResetOnMarketChanged)
                {
                // Pages is left as is; the next StartAsync starts from Uninitialized and loads
                // again.
                Reset();
            }
        }
        
        /// <summary>
        /// Clears the deferred flag, then runs a forced refresh of My People without placeholders
        /// on the thread pool, without awaiting it.
        /// </summary>
        private void RefreshMyPeople()
        {
            Logger.Instance.LogMessage(nameof(PeopleHubViewModel), LoggingLevel.Verbose, "RefreshMyPeople()");

            myPeopleRefreshNeeded = false;

            Task.Run(() => { return myPeople.RefreshAsync(usePlaceholders: false, forceRefresh: true); })
                .LogAndContinueOnFaulted();
        }

        /// <summary>
        /// Adds My People only when ShowMyPeopleFirst is set and Pages is empty; a later SetPages
        /// keeps it at index 0.
        /// </summary>
        private void ToMyPeopleLoaded()
        {
            if (ShowMyPeopleFirst && Pages.Count == 0)
            {
                Pages.Add(myPeople);
                RaisePropertyChanged(nameof(Pages));
                PagesUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised after each successful load, and again when StartAsync finds the pages already
        /// loaded.
        /// </summary>
        private void ToPagesLoaded()
        {
            RaisePropertyChanged(nameof(Pages));

            PagesUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Resolves a new instance each time. The title uses ShortName and falls back to Name only
        /// when ShortName is null, not when it is empty.
        /// </summary>
        private IViewModel CreateTopicPeopleCardsViewModel(Topic topic)
        {
            var vm = Locator.Instance.Resolve<PeopleCardsViewModel>();
            vm.Init(topic.Id);
            vm.Title = topic.ShortName ?? topic.Name;
            return vm;
        }

        /// <summary>
        /// Overwrites the state whatever it is, even during a load; that load's SetPages then sees
        /// a state other than PagesLoading and leaves Pages unchanged.
        /// </summary>
        private void Reset()
        {
            Logger.Instance.LogMessage(nameof(PeopleHubViewModel), LoggingLevel.Verbose,
                                       "Reset: PeopleHubViewModelState.Uninitialized");

            Interlocked.Exchange(ref state, (int)PeopleHubViewModelState.Uninitialized);
        }

        // Finds the view model for a new favorite topic, from the ones that exist already (this way we don't recreate
        // them all when we just updated one).
        IViewModel GetViewModelForFavoriteTopic(IEnumerable<PeopleCardsViewModel> previousTopics,
                                                       FavoriteTopic favoriteTopic)
        {
            // The match is ordinal and case-sensitive, and pages with a null QueryPath never
            // match.
            var viewModel = previousTopics.FirstOrDefault(i => i.QueryPath != null &&
                                                               i.QueryPath.Equals(favoriteTopic.Id, StringComparison.Ordinal));

            return viewModel ?? CreateTopicPeopleCardsViewModel(favoriteTopic);
        }
    }
}
