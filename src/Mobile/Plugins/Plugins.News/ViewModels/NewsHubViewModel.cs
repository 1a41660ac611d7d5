/*
 * Builds and maintains the tab list of the news hub. The fixed myNews page comes first, followed
 * by an optional earlier-news page, one page per favorite topic that offers the news service, and
 * a search page last. An int state field is moved between the NewsHubViewModelState values through
 * ViewModelStateMachine.GoToState. Each entry point (StartAsync, RefreshPages,
 * HandleFavoritesChanged) proceeds only when its expected transition succeeds, so a load that is
 * already running is not started twice. SetPages applies a result only while the state is still
 * PagesLoading, and Reset returns the state to Uninitialized when the market changes. Favorite
 * changes can be deferred: a change that arrives during a load is replayed once that load ends,
 * and a refresh of myNews waits while myNews is the visible page.
 */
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
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Plugins.News.ViewModels
{
    public sealed class NewsHubViewModel : BaseViewModel, IHubViewModel, ICanHandleFavoritesChanged
    {
        #region private members

        /// <summary>
        /// The stages a hub moves through. A failed load passes through PagesLoadingError back to
        /// InitializedMyNews, so a later StartAsync or RefreshPages can try again.
        /// </summary>
        private enum NewsHubViewModelState
        {
            Uninitialized,
            InitializingMyNews,
            InitializedMyNews,
            PagesLoading,
            PagesLoaded,
            PagesLoadingError
        }

        private readonly IStrings strings;
        private readonly IConfigurationManager configurationManager;
        private readonly INetworkManager networkManager;
        private readonly IFavoritesManager favoritesManager;
        private readonly NewsCardsViewModel myNews;
        /// <summary>
        /// Kept as an int rather than the enum so it can be passed by ref to GoToState and
        /// Interlocked.Exchange.
        /// </summary>
        private int state;

        private IViewModel currentPage;
        /// <summary>
        /// Set when a favorites change arrives while myNews is the visible page; the CurrentPage
        /// setter performs the refresh once the user moves to another page.
        /// </summary>
        private bool myNewsRefreshNeeded;

        /// <summary>
        /// Set when a favorites change arrives while a page load is in progress; the running
        /// HandleFavoritesChanged call checks it afterwards and repeats itself once.
        /// </summary>
        private bool handleFavoritesChangeNeeded;

        private DictionaryConfigurationItem newsConfiguration;
        private bool shouldSeparateTodayNews;
        private bool shouldShowFakeNews;

        #endregion private members

        #region public members

        public ObservableCollectionWithRange<IViewModel> Pages { get; } = new ObservableCollectionWithRange<IViewModel>();

        public bool ResetOnMarketChanged { get; set; } = true;
        #endregion public members

        public NewsHubViewModel(IStrings strings,
                                IConfigurationManager configurationManager,
                                INetworkManager networkManager,
                                IFavoritesManager favoritesManager,
                                NewsCardsViewModel myNewsViewModel)
        {
            this.strings = strings;

            this.configurationManager = configurationManager;
            newsConfiguration = this.configurationManager.Custom?
                .GetDictionary("NewsConfiguration");

            // On Saturday and Sunday of the local date, the weekend setting replaces the weekday
            // one. For example, on a Sunday, SeparateTodayNews true with
            // SeparateTodayNewsAtWeekends false means no separation.
            shouldSeparateTodayNews = newsConfiguration.GetBool("SeparateTodayNews");
            if (DateTime.Today.DayOfWeek == DayOfWeek.Saturday || DateTime.Today.DayOfWeek == DayOfWeek.Sunday) {
                shouldSeparateTodayNews = newsConfiguration.GetBool("SeparateTodayNewsAtWeekends");
            }
            shouldShowFakeNews = newsConfiguration.GetBool("ShowFakeNews");

            this.networkManager = networkManager;
            this.favoritesManager = favoritesManager;

            state = (int)NewsHubViewModelState.Uninitialized;

            myNews = myNewsViewModel;
            if (shouldSeparateTodayNews) {
                // When separating, myNews covers only the last 24 hours, measured from
                // construction time. LoadPagesAsync adds an earlier-news page whose upper bound is
                // computed at load time.
                myNews.FromDateTime = DateTimeOffset.UtcNow.AddDays(-1);
                myNews.Title = this.strings.GetString("news_service_today_tab");
            }
            else {
                myNews.Title = this.strings.GetString("news_service_home_tab");
            }
            // Lets myNews ask the hub to reload its pages through RefreshPages.
            myNews.RefreshPagesIfNeeded = RefreshPages;
            CurrentPage = myNews;
        }

        public string Title
        {
            get
            {
                return strings.GetString("news_service_name");
            }
        }

        public string Description
        {
            get
            {
                return null;
            }
        }

        public bool ShowMyNewsFirst { get; set; }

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
                    // A deferred myNews refresh is started only when the user leaves myNews, so
                    // the page being looked at is not reloaded under them.
                    if (myNewsRefreshNeeded && myNews != null && value != myNews)
                    {
                        RefreshMyNews();
                    }

                    currentPage = value;

                    // Every selectable page is cleared first, from a snapshot list, so exactly one
                    // page ends up selected. The constructor sets myNews here while Pages is still
                    // empty.
                    foreach (var selectable in Pages.OfType<ISelectableViewModel>().ToList())
                    {
                        selectable.IsSelected = false;
                    }
                    if (currentPage != null)
                    {

                        if (currentPage is ISelectableViewModel selectable)
                        {
                            selectable.IsSelected = true;
                        }
                    }
                }
            }
        }

        public event EventHandler PagesUpdated;

        public override async Task StartAsync()
        {
            // Runs only on the first start or after Reset: Uninitialized passes straight through
            // InitializingMyNews to InitializedMyNews, and myNews may be shown on its own before
            // the other pages load.
            if (ViewModelStateMachine.GoToState(ref state, (int)NewsHubViewModelState.Uninitialized, (int)NewsHubViewModelState.InitializingMyNews))
            {
                myNewsRefreshNeeded = false;
                ViewModelStateMachine.GoToState(ref state, (int)NewsHubViewModelState.InitializingMyNews, (int)NewsHubViewModelState.InitializedMyNews);
                ToMyNewsLoaded();
            }

            // Loads the pages whenever the state is InitializedMyNews, which is true on a first
            // start or after an earlier load failed. While a load is in progress neither branch
            // runs.
            if (ViewModelStateMachine.GoToState(ref state, (int)NewsHubViewModelState.InitializedMyNews, (int)NewsHubViewModelState.PagesLoading))
            {
                if (await LoadPagesAsync(forceCreateNewPages: true))
                {
                    ViewModelStateMachine.GoToState(ref state, (int)NewsHubViewModelState.PagesLoading, (int)NewsHubViewModelState.PagesLoaded);
                    ToPagesLoaded();
                }
                else
                {
                    // A failure ends back at InitializedMyNews, so the next StartAsync or
                    // RefreshPages retries the load.
                    ViewModelStateMachine.GoToState(ref state, (int)NewsHubViewModelState.PagesLoading, (int)NewsHubViewModelState.PagesLoadingError);
                    ViewModelStateMachine.GoToState(ref state, (int)NewsHubViewModelState.PagesLoadingError, (int)NewsHubViewModelState.InitializedMyNews);
                }
            }
            else if (state == (int)NewsHubViewModelState.PagesLoaded)
            {
                // When the pages are already loaded, listeners are notified again without
                // reloading.
                ToPagesLoaded();
            }
        }

        /// <summary>
        /// Returns true when the new page list has been handed to SetPages, and false when anything
        /// threw. With forceCreateNewPages false, existing topic pages whose QueryPath matches a
        /// favorite's Id are reused, and new ones are created for the rest.
        /// </summary>
        async Task<bool> LoadPagesAsync(bool forceCreateNewPages)
        {
            Logger.Instance.LogMessage(nameof(NewsHubViewModel), LoggingLevel.Verbose, "LoadPagesAsync({0})", forceCreateNewPages);

            bool retVal = false;
            try
            {
                // Keeps only the favorites whose Services include one named "news". A topic with
                // null Services fails the == true test and is skipped.
                var favoriteNewsTopics =
                    favoritesManager
                        .GetFavoriteTopics()
                        .Where(topic => topic.Services?.Any(service => service.Name == "news") == true);

                List<IViewModel> pages;

                if (forceCreateNewPages)
                {
                    pages = favoriteNewsTopics.Select(favoriteNewsTopic =>
                    {
                        return CreateTopicNewsCardsViewModel(favoriteNewsTopic);
                    }).ToList();
                }
                else
                {
                    // This is a lazy query over Pages, re-evaluated for every favorite topic
                    // inside the loop.
                    var previousTopics = Pages.OfType<NewsCardsViewModel>();

                    pages = new List<IViewModel>();
                    foreach (var favoriteTopic in favoriteNewsTopics)
                    {
                        var vm = GetViewModelForFavoriteTopic(previousTopics, favoriteTopic);
                        pages.Add(vm);
                    }
                }

                var searchNewsCardsViewModel = Locator.Instance.Resolve<SearchNewsCardsViewModel>();

                // The search page always ends up after every topic page.
                pages.Add(searchNewsCardsViewModel);

                if (shouldSeparateTodayNews) {
                    var earlierNewsViewModel =  Locator.Instance.Resolve<NewsCardsViewModel>();
                    earlierNewsViewModel.ToDateTime = DateTimeOffset.UtcNow.AddDays(-1);
                    earlierNewsViewModel.Title = strings.GetString("news_service_earlier_tab");
                    // Inserted at index 0 of the new list, so after SetPages the order is myNews,
                    // earlier news, topics, search.
                    pages.Insert(0, earlierNewsViewModel);
                }

                SetPages(pages);

                retVal = true;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogMessage(nameof(NewsHubViewModel), LoggingLevel.Error, ex);
                // If nothing has been shown yet, myNews is added alone so the hub still has one
                // page after a failure.
                if (Pages.Count == 0)
                {
                    Pages.Add(myNews);
                    RaisePropertyChanged(nameof(Pages));
                    PagesUpdated?.Invoke(this, EventArgs.Empty);
                }
            }

            return retVal;
        }

        void SetPages(IList<IViewModel> pages)
        {
            // The list is applied only while the state is still PagesLoading; if Reset ran during
            // the load, the result is dropped.
            if (state == (int)NewsHubViewModelState.PagesLoading)
            {
                // Puts myNews at index 0 when it is missing, for example when ShowMyNewsFirst was
                // false during StartAsync.
                if (Pages.Count == 0 || Pages[0] != myNews)
                {
                    Pages.Insert(0, myNews);
                }

                if (Pages.Count > 1)
                {
                    // Called with Pages.Count - 1, which is 3 when Pages holds myNews plus three
                    // older pages, before the new list is appended.
                    Pages.RemoveRangeEnd(Pages.Count - 1);
                }

                Pages.AppendRange(pages);

                // Falls back to myNews when the selected page did not survive the rebuild.
                if (CurrentPage == null || !Pages.Contains(CurrentPage))
                {
                    CurrentPage = myNews;
                }
            }
        }

        #region INavigationHandler

        /// <summary>
        /// Returns the first NewsCardsViewModel whose parameters match the topic, or null when none
        /// does. The search page is never returned.
        /// </summary>
        public IViewModel GetPageForNavigation(TopicStreamNavigationParameters navigationParameters)
        {
            foreach (var model in Pages)
            {
                if (model is NewsCardsViewModel newsCardsViewModel &&
                    newsCardsViewModel.DoParametersMatch(navigationParameters.Topic))
                {
                    return model;
                }
            }
            return null;
        }

        #endregion INavigationHandler

        #region IRefreshable
        public bool RefreshPages()
        {
            Logger.Instance.LogMessage(nameof(NewsHubViewModel), LoggingLevel.Verbose, "RefreshPages");
            // Starts a load only from InitializedMyNews, meaning before any load has succeeded or
            // after a failed one. The result is handled in a continuation, and the method returns
            // true whether or not a load started.
            if (ViewModelStateMachine.GoToState(ref state, (int)NewsHubViewModelState.InitializedMyNews, (int)NewsHubViewModelState.PagesLoading))
            {
                LoadPagesAsync(forceCreateNewPages: true)
                    .ContinueWith(t =>
                    {
                        if (t.Status == TaskStatus.RanToCompletion && t.Result)
                        {
                            ViewModelStateMachine.GoToState(ref state, (int)NewsHubViewModelState.PagesLoading, (int)NewsHubViewModelState.PagesLoaded);
                            ToPagesLoaded();
                        }
                        else
                        {
                            ViewModelStateMachine.GoToState(ref state, (int)NewsHubViewModelState.PagesLoading, (int)NewsHubViewModelState.PagesLoadingError);
                            ViewModelStateMachine.GoToState(ref state, (int)NewsHubViewModelState.PagesLoadingError, (int)NewsHubViewModelState.InitializedMyNews);
                        }
                    })
                    .LogAndContinueOnFaulted();
            }
            return true;
        }

        #endregion

        #region ICanHandleFavoritesChanged

        public async Task HandleFavoritesChanged(FavoritesChangedEventArgs e, bool isActive)
        {
            Logger.Instance.LogMessage(nameof(NewsHubViewModel), LoggingLevel.Verbose, "HandleFavoritesChanged({0})", e.Reason);

            // A market change is not handled as a favorites update; it only triggers Reset when
            // ResetOnMarketChanged is true.
            if (e.Reason != FavoritesChangedReason.MarketChanged)
            {
                // Enters PagesLoading from either the idle-before-load state or the loaded state.
                // If a load is already running, the change is only flagged for a replay.
                if (ViewModelStateMachine.GoToState(ref state, (int)NewsHubViewModelState.InitializedMyNews, (int)NewsHubViewModelState.PagesLoading)
                    || ViewModelStateMachine.GoToState(ref state, (int)NewsHubViewModelState.PagesLoaded, (int)NewsHubViewModelState.PagesLoading))
                {
                    handleFavoritesChangeNeeded = false;

                    // When the hub is inactive or another page is showing, myNews is refreshed at
                    // once; otherwise the refresh is deferred until the user leaves myNews.
                    if (!isActive || currentPage != myNews)
                    {
                        RefreshMyNews();
                    }
                    else
                    {
                        myNewsRefreshNeeded = true;
                    }

                    // Passes false so topic pages that are still favorites keep their existing
                    // view models.
                    if (await LoadPagesAsync(forceCreateNewPages: false))
                    {
                        ToPagesLoaded();
                    }

                    // The state returns to PagesLoaded whether or not the load succeeded;
                    // listeners are notified only on success.
                    ViewModelStateMachine.GoToState(ref state, (int)NewsHubViewModelState.PagesLoading, (int)NewsHubViewModelState.PagesLoaded);

                    if (handleFavoritesChangeNeeded)
                    {
                        handleFavoritesChangeNeeded = false;
                        // The replay reuses this call's arguments, not those of the change that
                        // set the flag.
                        await HandleFavoritesChanged(e, isActive);
                    }
                }
                else if (state == (int)NewsHubViewModelState.PagesLoading)
                {
                    handleFavoritesChangeNeeded = true;
                }
            }
            else if (e.Reason == FavoritesChangedReason.MarketChanged && ResetOnMarketChanged)
            {
                Reset();
            }
        }

        /// <summary>
        /// Clears the deferral flag first, then reloads myNews in the background without
        /// placeholders and without waiting for it.
        /// </summary>
        void RefreshMyNews()
        {
            Logger.Instance.LogMessage(nameof(NewsHubViewModel), LoggingLevel.Verbose, "RefreshMyNews");
            myNewsRefreshNeeded = false;
            Task.Run(() => myNews.RefreshAsync(usePlaceholders: false, forceRefresh: true))
                .LogAndContinueOnFaulted();
        }

        void ToMyNewsLoaded()
        {
            // Shows myNews alone only when the view asked for it and no pages exist yet, for
            // example on the first StartAsync.
            if (ShowMyNewsFirst && Pages.Count == 0)
            {
                Pages.Add(myNews);
                RaisePropertyChanged("Pages");
                PagesUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        void ToPagesLoaded()
        {

            RaisePropertyChanged("Pages");
            PagesUpdated?.Invoke(this, EventArgs.Empty);
        }

        IViewModel CreateTopicNewsCardsViewModel(Topic topic)
        {
            NewsCardsViewModel vm = Locator.Instance.Resolve<NewsCardsViewModel>();
            vm.Init(topic.Id);
            // Uses the topic's short name as the tab title when it has one, otherwise its full
            // name.
            vm.Title = topic.ShortName ?? topic.Name;
            return vm;
        }

        #endregion ICanHandleFavoritesChanged

        void Reset()
        {
            // Only the state is reset; Pages is kept, and the next StartAsync rebuilds the pages
            // through SetPages.
            Interlocked.Exchange(ref state, (int)NewsHubViewModelState.Uninitialized);
        }

        IViewModel GetViewModelForFavoriteTopic(
                IEnumerable<NewsCardsViewModel> previousTopics,
                FavoriteTopic favoriteTopic)
        {
            // Matches by ordinal comparison of QueryPath with the favorite's Id; a page with a
            // null QueryPath never matches.
            var vm = previousTopics.FirstOrDefault(i => i.QueryPath != null && i.QueryPath.Equals(favoriteTopic.Id, StringComparison.Ordinal));

            return vm ?? CreateTopicNewsCardsViewModel(favoriteTopic);
        }
    }
}
