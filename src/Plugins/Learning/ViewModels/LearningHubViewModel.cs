/*
 * Runs the learning hub's tab list and its load cycle. The home tab, myLearning, sits at index 0
 * of Pages, followed by a collections tab, one tab per favorite topic with a learning service, and
 * a search tab last. An int state, changed through GoToState calls that name the expected current
 * state, orders StartAsync, RefreshPages and HandleFavoritesChanged so a page load starts only
 * from InitializedMyLearning or, for favorites changes, PagesLoaded. A favorites change arriving
 * during a load is replayed once afterward, and a market change rewinds the state so the next
 * StartAsync rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugins.Learning.ViewModels;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Collections;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Favorites;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.Networking;
using Shared.Core.ViewModels;

namespace Plugins.Learning.ViewModels
{
    public class LearningHubViewModel : BaseViewModel, IHubViewModel, ICanHandleFavoritesChanged
    {
        /// <summary>
        /// Lifecycle stages, stored as ints in state; PagesLoadingError is only passed through on
        /// the way back to InitializedMyLearning, which leaves the hub ready to retry.
        /// </summary>
        private enum LearningHubViewModelState
        {
            Uninitialized = 0,
            InitializingMyLearning = 1,
            InitializedMyLearning = 2,
            PagesLoading = 3,
            PagesLoaded = 4,
            PagesLoadingError = 5
        }

        public bool ShowMyLearningFirst { get; set; } = true;

        private readonly IStrings strings;
        private readonly IConfigurationManager configurationManager;
        private readonly INetworkManager networkManager;
        private readonly IFavoritesManager favoritesManager;
        /// <summary>
        /// An int rather than the enum so it can be passed by ref to Interlocked.Exchange in Reset
        /// and to ViewModelStateMachine.GoToState.
        /// </summary>
        private int state;
        private readonly LearningCardsViewModel myLearning;
        private IViewModel currentPage;
        /// <summary>
        /// Set when a favorites change arrives while the home tab is shown on an active hub; the
        /// home refresh then waits until CurrentPage moves to another page.
        /// </summary>
        private bool myLearningRefreshNeeded;
        /// <summary>
        /// Marks that a favorites change came in during a load; HandleFavoritesChanged replays once
        /// when that load ends, so several changes in that window collapse into one replay.
        /// </summary>
        private bool shouldHandleFavoritesChanged;

        public ObservableCollectionWithRange<IViewModel> Pages { get; } = new ObservableCollectionWithRange<IViewModel>();

        public bool ResetOnMarketChanged { get; set; } = true;

        public LearningHubViewModel(
            IStrings strings, 
            IConfigurationManager configurationManager, 
            INetworkManager networkManager, 
            IFavoritesManager favoritesManager, 
            LearningCardsViewModel myLearningViewModel)
        {
            this.strings = strings;
            this.configurationManager = configurationManager;
            this.networkManager = networkManager;
            this.favoritesManager = favoritesManager;
            state = (int)LearningHubViewModelState.Uninitialized;
            myLearning = myLearningViewModel;
            myLearning.Title = this.strings.GetString("learning_service_home_tab");
            // Lets the home tab call RefreshPages, which only starts a load while the state is
            // InitializedMyLearning, as after a failed load.
            myLearning.RefreshPagesIfNeeded = RefreshPages;

            // Pages is still empty here, so the setter only selects myLearning if it is
            // selectable; it joins Pages later through ToMyLearningLoaded or SetPages.
            CurrentPage = myLearning;
        }

        public string Title
        {
            get
            {
                return strings.GetString("learning_service_name");
            }
        }

        public string Description
        {
            get
            {
                return null;
            }
        }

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
                    // A deferred home refresh runs as soon as the user leaves the home tab, so it
                    // does not reload while that tab is on screen.
                    if (myLearningRefreshNeeded && myLearning != null && value != myLearning)
                    {
                        RefreshMyLearning();
                    }

                    currentPage = value;

                    // Every selectable page in Pages is deselected from a snapshot before the new
                    // page is selected; a value that is not ISelectableViewModel leaves all of
                    // them deselected.
                    foreach (ISelectableViewModel selectableViewModel in Pages.OfType<ISelectableViewModel>().ToList())
                    {
                        selectableViewModel.IsSelected = false;
                    }

                    if (currentPage != null)
                    {
                        ISelectableViewModel viewModel = currentPage as ISelectableViewModel;
                        if (viewModel != null)
                        {
                            viewModel.IsSelected = true;
                        }
                    }
                }
            }
        }

        public event EventHandler PagesUpdated;

        public override async Task StartAsync()
        {            

                // Passes only on the first call or the first after Reset: the home tab is added
                // and the state goes straight on to InitializedMyLearning.
                if (ViewModelStateMachine.GoToState(ref state, (int)LearningHubViewModelState.Uninitialized, (int)LearningHubViewModelState.InitializingMyLearning))
                {
                    myLearningRefreshNeeded = false;
                    ViewModelStateMachine.GoToState(ref state, (int)LearningHubViewModelState.InitializingMyLearning, (int)LearningHubViewModelState.InitializedMyLearning);
                    ToMyLearningLoaded();
                }

                // Loads pages from InitializedMyLearning; on failure the state drops back there
                // through PagesLoadingError, so the next StartAsync or RefreshPages tries again.
                if (ViewModelStateMachine.GoToState(ref state, (int)LearningHubViewModelState.InitializedMyLearning, (int)LearningHubViewModelState.PagesLoading))
                {
                    if (await LoadPagesAsync(true))
                    {
                        ViewModelStateMachine.GoToState(ref state, (int)LearningHubViewModelState.PagesLoading, (int)LearningHubViewModelState.PagesLoaded);
                        ToPagesLoaded();
                    }
                    else
                    {
                        ViewModelStateMachine.GoToState(ref state, (int)LearningHubViewModelState.PagesLoading, (int)LearningHubViewModelState.PagesLoadingError);
                        ViewModelStateMachine.GoToState(ref state, (int)LearningHubViewModelState.PagesLoadingError, (int)LearningHubViewModelState.InitializedMyLearning);
                    }
                }
                else if (state == (int)LearningHubViewModelState.PagesLoaded)
                {
                    // Pages are already loaded, so a repeat StartAsync only re-raises the change
                    // notifications; during PagesLoading nothing happens.
                    ToPagesLoaded();
                }
       
        }

        private async Task<bool> LoadPagesAsync(bool forceCreateNewPages)
        {
            Logger.Instance.LogMessage("LearningHubViewModel", LoggingLevel.Verbose, "RefreshPages: forceCreateNewPages:{0}", forceCreateNewPages);
            bool returnValue = false;
            try
            {
                // Keeps favorites having a service named learning; a topic whose Services is null
                // yields null, not true, and is dropped.
                IEnumerable<Shared.Core.Models.FavoriteTopic> favorites = favoritesManager.GetFavoriteTopics().Where(topic => topic.Services?.Any(service => service.Name == "learning") == true);

                List<IViewModel> pages;

                // A forced rebuild creates a view model for every topic through
                // CreateTopicLearningCardsViewModel instead of reusing current tabs.
                if (forceCreateNewPages)
                {
                    pages = favorites.Select(favoriteLearningTopic => CreateTopicLearningCardsViewModel(favoriteLearningTopic)).ToList();
                }
                else
                {
                    // Reuses the existing tab whose QueryPath equals a favorite's Id. Example:
                    // tabs for topics a and b, favorites b and c: b keeps its instance, c gets a
                    // new one, a is dropped.
                    var previousTopics = Pages.OfType<LearningCardsViewModel>();
                    pages = new List<IViewModel>();

                    foreach (var favoriteTopic in favorites)
                    {
                        var viewModel = GetViewModelForFavoriteTopic(previousTopics, favoriteTopic);
                        pages.Add(viewModel);
                    }
                }

                var popularModel = Locator.Instance.Resolve<LearningCardsViewModel>();
                popularModel.Init("collections");
                popularModel.Title = strings.GetString("learning_service_collections_tab");
                // Collections goes first and search last; with two learning favorites SetPages
                // then yields myLearning, collections, t1, t2, search, five entries.
                pages.Insert(0, popularModel);

                var searchModel = Locator.Instance.Resolve<SearchLearningCardsViewModel>();
                pages.Add(searchModel);

                SetPages(pages);
                returnValue = true;
            }
            catch (Exception e)
            {
                Logger.Instance.LogMessage("LearningHubViewModel", LoggingLevel.Error, e);

                // On failure the current pages are kept; only an empty list gets the home tab, so
                // the hub still has one tab to show.
                if (Pages.Count == 0)
                {
                    Pages.Add(myLearning);
                    RaisePropertyChanged(nameof(Pages));
                    PagesUpdated?.Invoke(this, EventArgs.Empty);
                }
            }

            return returnValue;
        }

        private void SetPages(IList<IViewModel> pages)
        {
            // Pages are applied only while a load is in progress; if Reset ran meanwhile the
            // loaded list is discarded, though LoadPagesAsync still returns true.
            if (state == (int)LearningHubViewModelState.PagesLoading)
            {
                // Reorder MyLearning to be the first one (it may not be due to an asynchronous call)
                if (Pages.Count == 0 || Pages[0] != myLearning)
                {
                    Pages.Insert(0, myLearning);
                }

                // Count - 1 is the number of entries after myLearning at index 0; they go to
                // RemoveRangeEnd before the new list is appended.
                if (Pages.Count > 1)
                {
                    Pages.RemoveRangeEnd(Pages.Count - 1, true);
                }

                Pages.AppendRange(pages);

                // Keeps the user's tab if that instance is still in Pages, otherwise falls back to
                // home; for example, unfavoriting the topic being viewed drops its tab and selects
                // myLearning.
                if (CurrentPage == null || !Pages.Contains(CurrentPage))
                {
                    CurrentPage = myLearning;
                }

                Logger.Instance.LogMessage("LearningHubViewModel", LoggingLevel.Verbose, "SetPages(Pages:{0})", Pages.Count);
            }
        }

        /// <summary>
        /// Returns the first LearningCardsViewModel tab whose DoParametersMatch accepts the topic,
        /// or null; the search tab is another class and is never returned.
        /// </summary>
        public IViewModel GetPageForNavigation(TopicStreamNavigationParameters navigationParameters)
        {
            foreach (var page in Pages)
            {
                var pageAsLearningCardsViewModel = page as LearningCardsViewModel;
                if (
                    pageAsLearningCardsViewModel != null &&
                    pageAsLearningCardsViewModel.DoParametersMatch(navigationParameters.Topic))
                {
                    return page;
                }
            }

            return null;
        }

        public bool RefreshPages()
        {
            if (ViewModelStateMachine.GoToState(ref state, (int)LearningHubViewModelState.InitializedMyLearning, (int)LearningHubViewModelState.PagesLoading))
            {
                // The load is not awaited; the continuation settles the state, and a faulted load
                // also takes the else branch back to InitializedMyLearning.
                LoadPagesAsync(true).ContinueWith(t =>
                {
                    if (t.Status == TaskStatus.RanToCompletion && t.Result)
                    {
                        ViewModelStateMachine.GoToState(ref state, (int)LearningHubViewModelState.PagesLoading, (int)LearningHubViewModelState.PagesLoaded);
                        ToPagesLoaded();
                    }
                    else
                    {
                        ViewModelStateMachine.GoToState(ref state, (int)LearningHubViewModelState.PagesLoading, (int)LearningHubViewModelState.PagesLoadingError);
                        ViewModelStateMachine.GoToState(ref state, (int)LearningHubViewModelState.PagesLoadingError, (int)LearningHubViewModelState.InitializedMyLearning);
                    }
                }).LogAndContinueOnFaulted();
            }

            // Returns true whether or not a load was started.
            return true;
        }

        public async Task HandleFavoritesChanged(FavoritesChangedEventArgs e, bool isActive)
        {
            // Any reason other than a market change reloads the tabs, reusing existing topic view
            // models.
            if (e.Reason != FavoritesChangedReason.MarketChanged)
            {
                // Starts from InitializedMyLearning or PagesLoaded; during PagesLoading the change
                // is flagged for replay, and in other states it is ignored.
                if (ViewModelStateMachine.GoToState(ref state, (int)LearningHubViewModelState.InitializedMyLearning, (int)LearningHubViewModelState.PagesLoading)
                    || ViewModelStateMachine.GoToState(ref state, (int)LearningHubViewModelState.PagesLoaded, (int)LearningHubViewModelState.PagesLoading))
                {
                    shouldHandleFavoritesChanged = false;

                    // The home tab is refreshed now unless it is the page shown on an active hub,
                    // in which case the refresh waits for CurrentPage to change.
                    if (!isActive || CurrentPage != myLearning)
                    {
                        RefreshMyLearning();
                    }
                    else
                    {
                        myLearningRefreshNeeded = true;
                    }

                    if (await LoadPagesAsync(false))
                    {
                        ToPagesLoaded();
                    }

                    // Moves PagesLoading to PagesLoaded after the reload attempt, so the next
                    // favorites change can start a load.
                    ViewModelStateMachine.GoToState(ref state, (int)LearningHubViewModelState.PagesLoading, (int)LearningHubViewModelState.PagesLoaded);

                    // Replays with this call's arguments; the state is now PagesLoaded, so the
                    // replay's check passes.
                    if (shouldHandleFavoritesChanged)
                    {
                        shouldHandleFavoritesChanged = false;
                        await HandleFavoritesChanged(e, isActive);
                    }
                }
                else if (state == (int)LearningHubViewModelState.PagesLoading)
                {
                    shouldHandleFavoritesChanged = true;
                }
            }
            else if (e.Reason == FavoritesChangedReason.MarketChanged && ResetOnMarketChanged)
            {
                // Only rewinds the state; Pages and CurrentPage stay until the next StartAsync
                // rebuilds them. With ResetOnMarketChanged false a market change does nothing.
                Reset();
            }
        }

        private void RefreshMyLearning()
        {
            myLearningRefreshNeeded = false;
            // The flag is cleared before the refresh is queued on the thread pool; the task is not
            // awaited and its faults go to LogAndContinueOnFaulted.
            Task.Run(() => myLearning.RefreshAsync(false, true)).LogAndContinueOnFaulted();
        }

        private void ToMyLearningLoaded()
        {
            // Adds the home tab only to an empty list, so a StartAsync after Reset, with
            // myLearning still in Pages, does not add it twice.
            if (ShowMyLearningFirst && Pages.Count == 0)
            {
                Pages.Add(myLearning);
                RaisePropertyChanged(nameof(Pages));
                PagesUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        private void ToPagesLoaded()
        {
            RaisePropertyChanged(nameof(Pages));
            PagesUpdated?.Invoke(this, EventArgs.Empty);
        }

        private IViewModel CreateTopicLearningCardsViewModel(Shared.Core.Models.Topic topic)
        {

                LearningCardsViewModel viewModel = Locator.Instance.Resolve<LearningCardsViewModel>();
                viewModel.Init(topic.Id);
                // Falls back to Name only when ShortName is null; an empty ShortName is kept.
                viewModel.Title = topic.ShortName ?? topic.Name;
                return viewModel;

        }

        private void Reset()
        {
            // An unconditional write, unlike the GoToState checks, so it applies from any state,
            // including mid-load.
            Interlocked.Exchange(ref state, (int)LearningHubViewModelState.Uninitialized);
        }

        private IViewModel GetViewModelForFavoriteTopic(IEnumerable<LearningCardsViewModel> previousTopics, Shared.Core.Models.FavoriteTopic favoriteTopic)
        {
            // Ordinal, case-sensitive match; tabs with a null QueryPath are skipped, and when
            // several match the first in Pages order wins.
            IViewModel viewModel = previousTopics.FirstOrDefault(i => i.QueryPath != null && i.QueryPath.Equals(favoriteTopic.Id, StringComparison.Ordinal));

            return viewModel ?? CreateTopicLearningCardsViewModel(favoriteTopic);
        }
    }
}
