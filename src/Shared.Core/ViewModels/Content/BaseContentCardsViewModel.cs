/*
 * Drives a page of content cards through a state machine held in an int, where each operation
 * proceeds only when ViewModelStateMachine.GoToState reports a move out of the expected state.
 * StartAsync loads the first cards, RefreshAsync either reloads data or rebuilds the layout, and
 * ExtendLayoutAsync pages in more cards; each settles back in CardsPlaced. UpdateScreenLayoutAsync
 * builds streams and a CardLayout through factory methods that subclasses supply, optionally
 * loading placeholder cards first, and subscribes to the layout's events. Layout updates are
 * snapshotted under layoutLock and forwarded through LayoutUpdated, with placeholder updates
 * delayed. Cards that fail to load are queued and replaced only once the state is back in
 * CardsPlaced.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.DataStore;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Features;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Models;
using Shared.Core.ViewModels.CardLayouts;

namespace Shared.Core.ViewModels.Content
{
    public abstract class BaseContentCardsViewModel : BaseViewModel, IContentCardsViewModel
    {
        /// <summary>
        /// Page name given to the factory manager for both placeholder streams and placeholder
        /// layouts.
        /// </summary>
        private const string PlaceholderPageName = "PlaceholderPage";
        /// <summary>
        /// Delay before a placeholder layout is forwarded; restored on every start and set to zero
        /// after a style change.
        /// </summary>
        private const int InitialPlaceholdersDelayMs = 1000;

        /// <summary>
        /// Last layout reported by CardLayout, kept together with oldLayoutStyleInfo under
        /// layoutLock so GetCurrentLayoutState returns a matching pair.
        /// </summary>
        private AbstractLayout oldLayout = new AbstractLayout(1, null);
        /// <summary>
        /// Retry action handed to ErrorContext; it runs a placeholder refresh on the thread pool
        /// and logs any fault.
        /// </summary>
        private readonly Action reloadAction;
        /// <summary>
        /// Filled from the CardLoadFailed handler and drained by TryReplaceFailedCardsAsync on
        /// another task, hence the concurrent queue.
        /// </summary>
        private readonly ConcurrentQueue<IAsyncCard> cardsToBeRemoved = new ConcurrentQueue<IAsyncCard>();
        private readonly object layoutLock = new object();

        /// <summary>
        /// Holds a State as an int so it can be passed by ref to GoToState and
        /// Interlocked.Exchange.
        /// </summary>
        private int cardLayoutStateInt;
        /// <summary>
        /// Style of the last reported layout; compared against currentLayoutStyleInfo to decide
        /// whether streams and layout must be rebuilt.
        /// </summary>
        private CardLayoutStyleInfo oldLayoutStyleInfo;
        private CardLayoutStyleInfo currentLayoutStyleInfo;
        /// <summary>
        /// True while the current CardLayout is the placeholder one; decides whether its updates
        /// are delayed before being forwarded.
        /// </summary>
        private bool isUsingPlaceholders;
        /// <summary>
        /// When false, failed cards are still dequeued but are not passed to ReplaceCardsAsync.
        /// </summary>
        private bool enableFallbackCards;
        /// <summary>
        /// Set when a forced refresh arrives while another forced refresh is running, so one extra
        /// refresh runs afterwards.
        /// </summary>
        private bool needsAnotherRefresh;
        private CancellationTokenSource placeholderTaskCancellationTokenSource;
        private int placeholdersDelayMs = InitialPlaceholdersDelayMs;
        private bool isSelected;
        private Random random;
        /// <summary>
        /// When true, StartAsync does nothing and the first load happens on a refresh while the
        /// page is selected.
        /// </summary>
        private bool isDebugModeEnabled = false;

        /// <summary>
        /// Old and current style start equal, so the first layout build sees no style change; the
        /// state stays Uninitialized until StartAsync.
        /// </summary>
        protected BaseContentCardsViewModel(IStrings strings, IFeatureService featureService, ICardLayoutStyleManager cardLayoutStyleManager, CardLayoutFactoryManager cardLayoutFactoryManager)
        {
            CardLayoutStyleManager = cardLayoutStyleManager;
            this.cardLayoutFactoryManager = cardLayoutFactoryManager;
            Strings = strings;
            enableFallbackCards = true;
            cardLayoutStateInt = (int)State.Uninitialized;
            oldLayoutStyleInfo = CardLayoutStyleManager.CurrentStyleInfo;
            currentLayoutStyleInfo = oldLayoutStyleInfo;
            reloadAction = () => Task.Run(() => RefreshAsync(usePlaceholders: true)).LogAndContinueOnFaulted();
        }

        public event EventHandler<CardLayoutUpdatedEventArgs> LayoutUpdated;

        public virtual string PageName { get; set; }
        public virtual string Title { get; set; }
        public virtual string Description { get; set; }
        public virtual string SponsorBannerText { get; set; }
        /// <summary>
        /// Invoked before a data refresh; its return value is not used.
        /// </summary>
        public Func<bool> RefreshPagesIfNeeded { get; set; }
        /// <summary>
        /// Read only by TryStartAsync, to decide whether placeholders are loaded before the real
        /// cards.
        /// </summary>
        public bool ShowPlaceholders { get; set; }
        public string QueryPath { get; private set; }
        public string Url { get; private set; }
        public virtual bool IsSearch { get; set; } = false;
        public string SearchText { get; private set; }

        /// <summary>
        /// Supplies the real card streams for a style; called from UpdateScreenLayoutAsync when
        /// streams are missing or the style name changed.
        /// </summary>
        public abstract CardStreams CreateCardStreams(CardLayoutStyleInfo info);

        public abstract CardLayout CreateCardLayout(CardStreams streams, CardLayoutStyleInfo info);

        /// <summary>
        /// Placeholder streams and layout come from the factory manager under the placeholder page
        /// name, sharing one Random.
        /// </summary>
        public virtual CardStreams CreatePlaceholderCardStreams(CardLayoutStyleInfo info)
        {
            return cardLayoutFactoryManager.BuildStreams(PlaceholderPageName, info, Random);
        }

        public virtual CardLayout CreatePlaceholderCardLayout(CardStreams streams, CardLayoutStyleInfo info)
        {
            return cardLayoutFactoryManager.BuildCardLayout(PlaceholderPageName, info, streams, Random);
        }

        /// <summary>
        /// Created on first use and reused afterwards.
        /// </summary>
        protected Random Random => random ?? (random = new Random());
        protected ICardLayoutStyleManager CardLayoutStyleManager { get; private set; }
        protected IStrings Strings { get; private set; }
        protected CardLayout CardLayout { get; private set; }
        protected CardStreams CardStreams { get; private set; }
        protected CardStreams PlaceholderStreams { get; private set; }
        protected CardLayoutFactoryManager cardLayoutFactoryManager;

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }

            set
            {
                // Moving to RefreshingData keeps other operations off CardLayout while it is
                // reset; if the state is not CardsPlaced, nothing is cleared.
                if (isDebugModeEnabled && ViewModelStateMachine.GoToState(ref cardLayoutStateInt, (int)State.CardsPlaced, (int)State.RefreshingData))
                {
                    // CardsPlaced is reached only after a successful load, so CardLayout is set
                    // here.
                    if (CardLayout.Layout.NumCards > 0)
                    {
                        ClearCardsToReplace();
                        CardLayout.Reset(CardLayout.NumColumns);
                    }

                    // Returns to CardsPlaced whether or not cards were cleared.
                    ViewModelStateMachine.GoToState(ref cardLayoutStateInt, (int)State.RefreshingData, (int)State.CardsPlaced);
                }

                isSelected = value;
            }
        }

        public override async Task StartAsync()
        {
            if (!isDebugModeEnabled)
            {
                await TryStartAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns true whenever it won the Uninitialized to Initializing move, even if loading
        /// failed; false means some other state was active.
        /// </summary>
        private async Task<bool> TryStartAsync()
        {
            if (ViewModelStateMachine.GoToState(ref cardLayoutStateInt, (int)State.Uninitialized, (int)State.Initializing))
            {
                // Removing before adding keeps a restart after OnDestroy or an error from
                // subscribing the handler twice.
                CardLayoutStyleManager.CardLayoutStyleChanged -= OnCardLayoutTypeChanged;
                CardLayoutStyleManager.CardLayoutStyleChanged += OnCardLayoutTypeChanged;

                bool success = false;

                try
                {
                    // A style change may have set the delay to zero, so each start restores it.
                    placeholdersDelayMs = InitialPlaceholdersDelayMs;
                    success = await LoadAsync(ShowPlaceholders).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    Logger.Instance.LogMessage(nameof(LogCategory.EntityClusterData), LoggingLevel.Error,
                        $"Exception occured while initializing layout. Exception: {e}");
                    success = false;
                }

                if (success)
                {
                    // Failed cards queued during the load could not be replaced while
                    // Initializing, so they are handled right after reaching CardsPlaced.
                    await GoToStateThenTryReplaceAsync(State.Initializing, State.CardsPlaced).ConfigureAwait(false);
                }
                else
                {
                    // RefreshAsync recovers from this state by going back to Uninitialized and
                    // starting again.
                    ViewModelStateMachine.GoToState(ref cardLayoutStateInt, (int)State.Initializing, (int)State.InitializingError);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Topic parameters win over collection parameters; if neither is present, nothing is set.
        /// </summary>
        public override void Init(IDataStore dataStore)
        {
            var topicStreamParameters = dataStore.GetNavigationParameter<TopicStreamNavigationParameters>();
            if (topicStreamParameters != null)
            {
                Init(topicStreamParameters);
                return;
            }

            var collectionParameters = dataStore.GetNavigationParameter<CollectionNavigationParameters>();

            if (collectionParameters != null)
            {
                Init(collectionParameters);
                return;
            }
        }

        public void Init(TopicStreamNavigationParameters navigationParameters)
        {
            // The topic Id becomes QueryPath; the title prefers ShortName and falls back to Name.
            Init(navigationParameters?.Topic?.Id);
            Title = navigationParameters?.Topic?.ShortName ?? navigationParameters?.Topic?.Name;
        }

        /// <summary>
        /// Sets Url, Title and Description only; QueryPath is left as it was.
        /// </summary>
        public void Init(CollectionNavigationParameters navigationParameters)
        {
            Url = navigationParameters?.Url;
            Title = navigationParameters.Title;
            Description = navigationParameters.Description;
        }

        public void Init(string queryPath)
        {
            QueryPath = queryPath;
        }

        public async Task SearchAsync(string searchText)
        {
            // LoadAsync reads SearchText to decide whether an empty result counts as an error.
            SearchText = searchText;

            // If a forced refresh is already running, this call only sets needsAnotherRefresh.
            await RefreshAsync(usePlaceholders: false, forceRefresh: true);
        }

        /// <summary>
        /// Compares with string.Equals, which is ordinal and case-sensitive: Id "News" does not
        /// match QueryPath "news", though the string overload below would match them.
        /// </summary>
        public bool DoParametersMatch(Topic topic)
        {
            if (topic != null && QueryPath != null)
            {
                if (!string.IsNullOrEmpty(topic.Id))
                {
                    if (topic.Id.Equals(QueryPath))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Case-insensitive; false when either path is null or empty.
        /// </summary>
        public bool DoParametersMatch(string queryPath)
        {
            if (!string.IsNullOrEmpty(queryPath))
            {
                if (!string.IsNullOrEmpty(QueryPath))
                {
                    if (queryPath.Equals(QueryPath, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public async Task TriggerRefreshForLayoutChangeAsync(bool forceRefresh = false)
        {
            // After a failed initialization there is no layout to rebuild.
            if (cardLayoutStateInt == (int)State.InitializingError)
            {
                return;
            }

            // No need to refresh sinces the styles didn't change.
            if (!CardLayoutStyleManager.UpdateStyle() && forceRefresh)
            {
                // The rebuild goes straight to RebuildLayoutAsync without a state transition.
                await RebuildLayoutAsync(forceRefresh).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Three paths: recovery from a failed start, a forced data reload, or a layout-only
        /// rebuild from the existing streams.
        /// </summary>
        public virtual async Task RefreshAsync(bool usePlaceholders = false, bool forceRefresh = false)
        {
            // A failed initialization is reset so StartAsync can run the whole start again.
            if (ViewModelStateMachine.GoToState(ref cardLayoutStateInt, (int)State.InitializingError, (int)State.Uninitialized))
            {
                RefreshPagesIfNeeded?.Invoke();
                await StartAsync().ConfigureAwait(false);
                return;
            }

            // In debug mode the first refresh while selected performs the initial start instead.
            if (isDebugModeEnabled && IsSelected)
            {
                if (await TryStartAsync().ConfigureAwait(false))
                {
                    return;
                }
            }

            if (forceRefresh)
            {
                // Only one forced refresh can hold RefreshingData; a call in any other state takes
                // the branches below.
                if (ViewModelStateMachine.GoToState(ref cardLayoutStateInt, (int)State.CardsPlaced, (int)State.RefreshingData))
                {
                    // Since we are about to get new cards, we reset our flag to know if another refresh is necessary.
                    needsAnotherRefresh = false;

                    RefreshPagesIfNeeded?.Invoke();
                    // Queued failures belong to cards that are about to be replaced, so they are
                    // dropped.
                    ClearCardsToReplace();

                    bool loaded;
                    try
                    {
                        loaded = await LoadAsync(usePlaceholders, true).ConfigureAwait(false);
                    }
                    catch
                    {
                        // Passing through RefreshingDataError back to CardsPlaced keeps later
                        // calls from being blocked before the exception is rethrown.
                        ViewModelStateMachine.GoToState(ref cardLayoutStateInt, (int)State.RefreshingData, (int)State.RefreshingDataError);
                        ViewModelStateMachine.GoToState(ref cardLayoutStateInt, (int)State.RefreshingDataError, (int)State.CardsPlaced);
                        throw;
                    }

                    if (loaded)
                    {
                        await GoToStateThenTryReplaceAsync(State.RefreshingData, State.CardsPlaced).ConfigureAwait(false);
                    }
                    else
                    {
                        // Loading succeeded but produced no cards; the error is already in
                        // ErrorContext, and the state still returns to CardsPlaced.
                        ViewModelStateMachine.GoToState(ref cardLayoutStateInt, (int)State.RefreshingData, (int)State.RefreshingDataError);
                        ViewModelStateMachine.GoToState(ref cardLayoutStateInt, (int)State.RefreshingDataError, (int)State.CardsPlaced);
                    }

                    // This means we ignored a call to refresh since we are doing a refresh and refresh was called again.
                    // During the first refresh we currently fire off 3 calls: OnResume, HandleDynamicSettings and SearchClicked.
                    // Ideally we would want to ignore the second and thrid calls but at the same time we need them to go through
                    // because otherwise the Home screen would be stuck. It's currently very rare when we are refreshing that we need
                    // to fire the refresh twice but if we do, we want to save un unnecessary call since it would replace all of
                    // our refreshed cards in the Screen and would be a weird UX.
                    if (needsAnotherRefresh)
                    {
                        needsAnotherRefresh = false;
                        await RefreshAsync(forceRefresh: true).ConfigureAwait(false);
                    }
                }
                else if (cardLayoutStateInt == (int)State.RefreshingData)
                {
                    needsAnotherRefresh = true;
                }
            }
            else if (ViewModelStateMachine.GoToState(ref cardLayoutStateInt, (int)State.CardsPlaced, (int)State.RefreshingLayout))
            {
                // RebuildLayoutAsync forces a rebuild without loading cards, so the streams are
                // reset and laid out again with their current cards.
                if (await RebuildLayoutAsync().ConfigureAwait(false))
                {
                    await GoToStateThenTryReplaceAsync(State.RefreshingLayout, State.CardsPlaced).ConfigureAwait(false);
                }
                else
                {
                    ViewModelStateMachine.GoToState(ref cardLayoutStateInt, (int)State.RefreshingLayout, (int)State.RefreshingLayoutError);
                    ViewModelStateMachine.GoToState(ref cardLayoutStateInt, (int)State.RefreshingLayoutError, (int)State.CardsPlaced);
                }
            }
        }

        /// <summary>
        /// Returns true only when paging and extending succeeded; false also when the state was not
        /// CardsPlaced.
        /// </summary>
        public async Task<bool> ExtendLayoutAsync()
        {
            if (ViewModelStateMachine.GoToState(ref cardLayoutStateInt, (int)State.CardsPlaced, (int)State.ExtendingLayout))
            {
                if (await ExtendLayoutAsyncInternal().ConfigureAwait(false))
                {
                    await GoToStateThenTryReplaceAsync(State.ExtendingLayout, State.CardsPlaced).ConfigureAwait(false);
                    return true;
                }
                else
                {
                    ViewModelStateMachine.GoToState(ref cardLayoutStateInt, (int)State.ExtendingLayout, (int)State.ExtendingLayoutError);
                    ViewModelStateMachine.GoToState(ref cardLayoutStateInt, (int)State.ExtendingLayoutError, (int)State.CardsPlaced);
                }
            }
            return false;
        }

        public bool CanExtendLayout()
        {
            if (cardLayoutStateInt == (int)State.CardsPlaced)
            {
                // No extension is offered while any operation is running or before streams exist.
                return CardStreams?.CanPageMoreCards() ?? false;
            }
            return false;
        }

        public override void OnDestroy()
        {
            // Dropping all subscribers keeps views from receiving updates after destruction.
            LayoutUpdated = null;

            CardLayoutStyleManager.CardLayoutStyleChanged -= OnCardLayoutTypeChanged;

            if (CardLayout != null)
            {
                CardLayout.LayoutUpdated -= OnCardLayoutUpdated;
                CardLayout.CardLoadFailed -= OnCardLoadFailed;
                // Handlers are detached before the reset, so the reset's events do not reach this
                // object.
                CardLayout.Reset(CardLayout.NumColumns);
            }

            CardStreams?.OnDestroy();
            PlaceholderStreams?.OnDestroy();
            CardStreams = null;
            PlaceholderStreams = null;

            ClearCardsToReplace();
            CancelPlaceholders();

            lock (layoutLock)
            {
                // The snapshot is replaced with an empty layout and the current style so a later
                // GetCurrentLayoutState reflects no cards.
                oldLayout = new AbstractLayout();
                oldLayoutStyleInfo = CardLayoutStyleManager.CurrentStyleInfo;
            }

            // Forces Uninitialized whatever the current state, so StartAsync can run again.
            Interlocked.Exchange(ref cardLayoutStateInt, (int)State.Uninitialized);
        }

        /// <summary>
        /// Info and layout are read together under the lock so they belong to the same update; the
        /// layout is returned through Copy.
        /// </summary>
        public (CardLayoutStyleInfo info, AbstractLayout layout) GetCurrentLayoutState()
        {
            CardLayoutStyleInfo outputLayoutStyleInfo;
            AbstractLayout outputOldLayout;
            lock (layoutLock)
            {
                outputLayoutStyleInfo = oldLayoutStyleInfo;
                outputOldLayout = oldLayout;
            }

            return (outputLayoutStyleInfo, outputOldLayout.Copy());
        }

        private void CancelPlaceholders()
        {
            placeholderTaskCancellationTokenSource?.CancelAndDispose();
            placeholderTaskCancellationTokenSource = null;
        }

        /// <summary>
        /// Copies the layout's event args, records the result as the latest snapshot, then forwards
        /// it either at once or after the placeholder delay.
        /// </summary>
        private void OnCardLayoutUpdated(object sender, LayoutChangedEventArgs e)
        {
            Logger.Instance.LogMessage(nameof(BaseContentCardsViewModel), LoggingLevel.Information, Title + ": OnCardLayoutUpdated");

            LayoutChangedEventArgs eventArgsCopy = new CardLayoutUpdatedEventArgs();
            eventArgsCopy.Copy(e);

            // Pairs the update with the style it was built for and the style of the previous
            // update.
            var layoutUpdatedEventArgs = new CardLayoutUpdatedEventArgs(eventArgsCopy, currentLayoutStyleInfo, oldLayoutStyleInfo);
            var outputLayout = layoutUpdatedEventArgs.NewLayout.Copy();

            lock (layoutLock)
            {
                // From here on, the next UpdateScreenLayoutAsync compares against the style this
                // update reported.
                oldLayoutStyleInfo = layoutUpdatedEventArgs.NewLayoutStyleInfo;
                oldLayout = outputLayout;
            }

            // A newer update cancels a pending placeholder update. For example, placeholders
            // reported at 0 ms with a 1000 ms delay and real cards at 300 ms: the placeholder task
            // is cancelled and only the real cards are forwarded.
            if (isUsingPlaceholders)
            {
                CancelPlaceholders();
                placeholderTaskCancellationTokenSource = new CancellationTokenSource();
                DoPlaceholderLayoutUpdateAsync(placeholderTaskCancellationTokenSource.Token, layoutUpdatedEventArgs).LogAndContinueOnFaulted();
            }
            else
            {
                Logger.Instance.LogMessage(nameof(BaseContentCardsViewModel), LoggingLevel.Information, Title + ": OnCardLayoutUpdated - Updating news cards");
                // A pending placeholder update is cancelled so it cannot overwrite the real cards
                // later.
                CancelPlaceholders();

                LayoutUpdated?.Invoke(this, layoutUpdatedEventArgs);
            }
        }

        private async Task DoPlaceholderLayoutUpdateAsync(CancellationToken token, CardLayoutUpdatedEventArgs args)
        {
            // Cancellation is checked only after the full delay, so a cancelled task still waits
            // before returning.
            await Task.Delay(placeholdersDelayMs).ConfigureAwait(false);
            if (token.IsCancellationRequested)
            {
                return;
            }

            Logger.Instance.LogMessage(nameof(BaseContentCardsViewModel), LoggingLevel.Information, Title + ": OnCardLayoutUpdated - Updating placeholder cards");
            LayoutUpdated?.Invoke(this, args);
        }

        /// <summary>
        /// Turns any exception into false after logging; no cards are loaded, only the layout is
        /// rebuilt.
        /// </summary>
        private async Task<bool> RebuildLayoutAsync(bool forceRefresh = true)
        {
            try
            {
                await UpdateScreenLayoutAsync(false, isUsingPlaceholders, forceRefresh).ConfigureAwait(false);
                return true;
            }
            catch (Exception e)
            {
                Logger.Instance.LogMessage(nameof(LogCategory.EntityClusterData), LoggingLevel.Error,
                    $"Exception occured while rebuilding layout. Exception: {e}");

                return false;
            }
        }

        /// <summary>
        /// Returns true only when the final layout holds at least one card; failures are reported
        /// through ErrorContext rather than the return value, unless it rethrows.
        /// </summary>
        private async Task<bool> LoadAsync(bool usePlaceholders = false, bool forceRefresh = false)
        {
            bool isLoadAsyncSuccessful = false;
            // Clears any previous error so a successful load leaves no stale message.
            ErrorContext.Reset();

            try
            {
                // If placeholders should be used, we first load those, then the regular cards
                if (usePlaceholders)
                {
                    // Update layout with placeholder cards
                    await UpdateScreenLayoutAsync(loadCards: true, usePlaceholders: true, forceRefresh: true).ConfigureAwait(false);
                }

                // Update layout with regular cards
                await UpdateScreenLayoutAsync(loadCards: true, usePlaceholders: false, forceRefresh: forceRefresh).ConfigureAwait(false);

                if (CardLayout.Layout.NumCards == 0)
                {
                    // An empty search with blank text is not an error: with IsSearch true and
                    // SearchText "", no message is set and false is returned.
                    if (!IsSearch || !string.IsNullOrWhiteSpace(SearchText))
                    {
                        ErrorContext.SetError(Strings.GetString("no_content_available"), null, reloadAction);
                    }
                }
                else
                {
                    isLoadAsyncSuccessful = true;
                }
            }
            catch (Exception e)
            {
                CancelPlaceholders();

                // With throwIfNotHandled the exception may still reach the caller, where
                // RefreshAsync and TryStartAsync catch it.
                ErrorContext.SetError(e, reloadAction, throwIfNotHandled: true);
            }

            return isLoadAsyncSuccessful;
        }

        private async Task<bool> ExtendLayoutAsyncInternal()
        {
            bool success = false;
            try
            {
                // Cached pages may be used; the layout is extended only after the page has loaded.
                await CardStreams.LoadCardsOfNextPageAsync(bypassCache: false).ConfigureAwait(false);

                CardLayout.ExtendLayout(useCleanLineBreak: false);

                success = true;
            }
            catch (Exception e)
            {
                Logger.Instance.LogMessage(nameof(ExtendLayoutAsync), LoggingLevel.Error, e);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Returns false and does nothing when a non-empty layout exists, the style is unchanged,
        /// the placeholder mode is the same and no refresh is forced.
        /// </summary>
        private async Task<bool> UpdateScreenLayoutAsync(bool loadCards, bool usePlaceholders = false, bool forceRefresh = false)
        {
            currentLayoutStyleInfo = CardLayoutStyleManager.CurrentStyleInfo;
            // if we are forcing refresh, don't have a layout, or our styles have changed
            if (forceRefresh
                || CardLayout == null
                || CardLayout.NumSections == 0
                || CardLayout.Layout == null
                || CardLayout.Layout.NumCards == 0
                || !currentLayoutStyleInfo.Equals(oldLayoutStyleInfo)
                || usePlaceholders != isUsingPlaceholders)
            {
                // Recorded before building, so layout updates raised during loading are already
                // routed by the new mode.
                isUsingPlaceholders = usePlaceholders;

                // Streams are recreated only when missing or when the style name changes; other
                // style differences reuse them after the Reset below.
                if (PlaceholderStreams == null || CardStreams == null || currentLayoutStyleInfo.StyleName != oldLayoutStyleInfo.StyleName)
                {
                    PlaceholderStreams = CreatePlaceholderCardStreams(currentLayoutStyleInfo);
                    CardStreams = CreateCardStreams(currentLayoutStyleInfo);
                }

                var currentStreams = usePlaceholders ? PlaceholderStreams : CardStreams;

                // The old layout's handlers are detached before it is replaced, so its later
                // events do not reach this object.
                if (CardLayout != null)
                {
                    CardLayout.LayoutUpdated -= OnCardLayoutUpdated;
                    CardLayout.CardLoadFailed -= OnCardLoadFailed;
                }

                if (usePlaceholders)
                {
                    CardLayout = CreatePlaceholderCardLayout(PlaceholderStreams, currentLayoutStyleInfo);
                }
                else
                {
                    CardLayout = CreateCardLayout(CardStreams, currentLayoutStyleInfo);
                }

                // Streams are reset to the current style before loading, so reused streams start
                // clean.
                currentStreams.Reset(currentLayoutStyleInfo);

                if (loadCards)
                {
                    await currentStreams.LoadCardsAsync(forceRefresh).ConfigureAwait(false);
                }

                // Handlers are attached after loading and before RefreshLayout, so the refresh's
                // update is forwarded.
                CardLayout.LayoutUpdated += OnCardLayoutUpdated;
                CardLayout.CardLoadFailed += OnCardLoadFailed;

                // this must happen on the UI thread, and should wait for the response
                // we don't need this to generate UpdatedLayoutEvents because we are waiting for the layout
                // instead, we are handing the layout in this function
                CardLayout.RefreshLayout(useCleanLineBreak: false); // fix the place holders and missing stories
                return true;
            }

            return false;
        }

        /// <summary>
        /// If the state is not CardsPlaced, the card waits in the queue until the next
        /// GoToStateThenTryReplaceAsync.
        /// </summary>
        private void OnCardLoadFailed(object sender, CardLoadFailedEventArgs e)
        {
            cardsToBeRemoved.Enqueue(e.Card);
            Task.Run(TryReplaceFailedCardsAsync).LogAndContinueOnFaulted();
        }

        private void ClearCardsToReplace()
        {
            while (cardsToBeRemoved.TryDequeue(out _))
            {
            }
        }

        /// <summary>
        /// Runs at most 10 passes; each pass drains every queued card into one batch, and cards
        /// that fail during a replacement are handled by the next pass.
        /// </summary>
        private async Task TryReplaceFailedCardsAsync()
        {
            if (cardsToBeRemoved.IsEmpty)
            {
                return;
            }

            if (ViewModelStateMachine.GoToState(ref cardLayoutStateInt, (int)State.CardsPlaced, (int)State.ReplacingCards))
            {
                var iteration = 0;
                // The cap keeps replacements that keep failing from looping forever.
                while (!cardsToBeRemoved.IsEmpty && iteration < 10)
                {
                    Logger.Instance.LogMessage(nameof(BaseContentCardsViewModel), LoggingLevel.Information, $"Replace cards: iteration={iteration}");

                    try
                    {
                        var cardsToReplace = new List<IAsyncCard>();
                        while (cardsToBeRemoved.TryDequeue(out var card))
                        {
                            cardsToReplace.Add(card);
                        }

                        if (enableFallbackCards)
                        {
                            await CardLayout.ReplaceCardsAsync(cardsToReplace).ConfigureAwait(false);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Instance.LogMessage(nameof(BaseContentCardsViewModel), LoggingLevel.Error,
                            $"Exception occured while replacing cards in the layout. Exception: {e}");
                    }

                    iteration++;
                }

                if (iteration >= 10)
                {
                    Logger.Instance.LogMessage(nameof(BaseContentCardsViewModel), LoggingLevel.Error, $"Maximum number of card replacement iterations exceeded");
                }

                // Always returns to CardsPlaced, even after hitting the cap.
                ViewModelStateMachine.GoToState(ref cardLayoutStateInt, (int)State.ReplacingCards, (int)State.CardsPlaced);
            }
        }

        /// <summary>
        /// Returns a completed task when the move fails, so callers can always await the result.
        /// </summary>
        private Task GoToStateThenTryReplaceAsync(State fromState, State toState)
        {
            if (ViewModelStateMachine.GoToState(ref cardLayoutStateInt, (int)fromState, (int)toState))
            {
                return TryReplaceFailedCardsAsync();
            }

            return Task.FromResult(0);
        }

        private void OnCardLayoutTypeChanged(object sender, CardLayoutStyleInfo info)
        {
            // Placeholders are shown only when the style name changes; other style changes refresh
            // in place.
            var usePlaceholders = info.StyleName != currentLayoutStyleInfo.StyleName;
            // Zero delay shows placeholders at once; the value stays zero until the next
            // TryStartAsync.
            placeholdersDelayMs = 0;

            // A forced data refresh on the thread pool; if one is already running it only sets
            // needsAnotherRefresh.
            Task.Run(() => RefreshAsync(usePlaceholders, true)).LogAndContinueOnFaulted();
        }

        /// <summary>
        /// Every error state except InitializingError is left for CardsPlaced right after it is
        /// entered.
        /// </summary>
        protected enum State
        {
            Uninitialized,
            Initializing,
            InitializingError,
            CardsPlaced,
            RefreshingData,
            RefreshingDataError,
            RefreshingLayout,
            RefreshingLayoutError,
            ReplacingCards,
            ExtendingLayout,
            ExtendingLayoutError
        }
    }
}
