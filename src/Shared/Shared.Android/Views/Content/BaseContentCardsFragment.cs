/*
 * Hosts a RecyclerView of content cards driven by a BaseContentCardsViewModel, plus an optional
 * search bar, sponsor banner and alert banner. OnCreate picks the view model's starting query from
 * navigation parameters or saved state, and OnCreateView finds the child views.
 * InitializeViewWithViewModel builds the card lookup, layout manager and adapter, which
 * BindFragment reattaches whenever OnPause or OnDestroyView has detached them. Layout changes
 * raised by the view model are posted to the UI thread and turned into narrow adapter
 * notifications where possible. Scrolling past three quarters of the items asks the view model to
 * extend the layout, and the scroll position is restored across pause and resume.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Bumptech.Glide;
using Shared.Android.Controls;
using Shared.Android.Controls.RecylerView;
using Shared.Android.Infrastructure.Extensions;
using Shared.Android.Infrastructure.Utilities;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.Screen;
using Shared.Core.Infrastructure.Sponsorships;
using Shared.Core.Infrastructure.Themes;
using Shared.Core.Models;
using Shared.Core.ViewModels.CardLayouts;
using Shared.Core.ViewModels.Content;
using Uri = System.Uri;

namespace Shared.Android.Views.Content
{
    /// <summary>
    /// Subclasses fix the view model type and can override UpdateLayoutCardLookup,
    /// OnCollectionThresholdExceeded, UpdateSponsorBanner and UpdateAlertBanner to change margins,
    /// paging and banners.
    /// </summary>
    public abstract class BaseContentCardsFragment<TViewModel> : BaseFragment<TViewModel>
        where TViewModel : BaseContentCardsViewModel
    {
        private INavigator navigator;
        private RecyclerView recyclerView;
        protected LinearLayout searchBarLayout;
        protected EditText searchInput;
        protected LinearLayout sponsorBannerLayout;
        protected TextView sponsorBannerText;
        protected GlideImageView sponsorBannerImage;
        protected ConstraintLayout alertBannerLayout;
        protected TextView alertBannerText;
        protected ImageView alertBannerCloseButton;
        private ProgressBar progressBar;
        private ErrorView errorView;
        private ContentCardsLayoutManager layoutManager;
        private SwipeRefreshLayout swipeRefreshLayout;
        private ViewGroup contentFrame;
        private ContentCardsAdapter adapter;
        /// <summary>
        /// CardId of the card the user last navigated to, set by OnCardNavigation;
        /// SetScrollPosition consumes it once and then clears it.
        /// </summary>
        private string lastArticle;
        private RecyclerScrollListener onScrollListener;
        private RecyclerView.RecycledViewPool recycledViewPool;
        private CardLayoutFragmentHelperFactory fragmentHelperFactory;
        /// <summary>
        /// The same instance is handed to the layout manager, so OnLayoutUpdated changes its Layout
        /// and LayoutStyleInfo in place rather than replacing it.
        /// </summary>
        private AbstractCardLookup layoutCardLookup;
        /// <summary>
        /// Set by every layout update; while true, the synthetic initial update from
        /// UpdateAdapterForCurrentCardLayout is ignored so it cannot overwrite a newer layout.
        /// BindFragment clears it when the view is rebuilt.
        /// </summary>
        private bool receivedLayoutUpdate;
        /// <summary>
        /// True while an extend request and its trailing delay are running, so scroll events do not
        /// start overlapping requests; cleared on a thread-pool thread.
        /// </summary>
        private bool isExtendingLayout;
        private ISponsorshipsManager sponsorshipsManager;
        /// <summary>
        /// Fraction of the item count that, once reached by the visible items, triggers a layout
        /// extension.
        /// </summary>
        private const double CardCollectionScrollThreshold = .75;
        private const int ExtendLayoutDelayMS = 500;
        protected override int FragmentId => Resource.Layout.fragment_content;
        /// <summary>
        /// First fully visible adapter position captured in OnPause; -1 means nothing to restore.
        /// </summary>
        private int lastScroll = -1;

        /// <summary>
        /// Resolved from the Locator on first use and cached, like the two properties below.
        /// </summary>
        private INavigator Navigator => navigator ?? (navigator = Locator.Instance.Resolve<INavigator>());
        /// <summary>
        /// BindFragment compares this pool by reference with the RecyclerView's current pool and
        /// only swaps it when they differ.
        /// </summary>
        private RecyclerView.RecycledViewPool RecycledViewPool => recycledViewPool ?? (recycledViewPool = Locator.Instance.Resolve<RecyclerView.RecycledViewPool>());
        private CardLayoutFragmentHelperFactory FragmentHelperFactory => fragmentHelperFactory ?? (fragmentHelperFactory = Locator.Instance.Resolve<CardLayoutFragmentHelperFactory>());

        /// <summary>
        /// Declared async void, so nothing awaits the search started at the end, and its failure is
        /// not seen by the caller. The sources are tried in a fixed order, and the first match
        /// initializes the view model and stops.
        /// </summary>
        public override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Nothing is initialized until Startup has completed.
            if (!Startup.IsCompleted)
                return;

            // A view model that already has a query path or URL is left as it is.
            if ((ViewModel.QueryPath != null) || (ViewModel.Url != null))
                return;

            // A Topic navigation parameter wins over every other source, saved state included.
            if (GetNavParameter("Topic") is Topic topic)
            {
                ViewModel.Init(topic.Id);
                return;
            }

            // A saved query path comes next; a key holding null falls through to the URL check.
            if (savedInstanceState != null && savedInstanceState.ContainsKey("QueryPath"))
            {
                var queryPath = savedInstanceState.GetString("QueryPath");
                if (queryPath != null)
                {
                    ViewModel.Init(queryPath);
                    return;
                }
            }

            var url = GetNavParameter("Url") as string;
            // A saved Url replaces the navigation parameter, so a restored fragment reopens what
            // the view model last showed.
            if (savedInstanceState != null && savedInstanceState.ContainsKey("Url"))
                url = savedInstanceState.GetString("Url");

            if (url != null)
            {
                string title = GetNavParameter("Title") as string;
                // OnSaveInstanceState always writes Title and Description, so after a restore the
                // saved value, even null, replaces the navigation parameter.
                if (savedInstanceState != null && savedInstanceState.ContainsKey("Title"))
                    title = savedInstanceState.GetString("Title");

                string description = GetNavParameter("Description") as string;
                if (savedInstanceState != null && savedInstanceState.ContainsKey("Description"))
                    description = savedInstanceState.GetString("Description");

                var parameters = new CollectionNavigationParameters()
                {
                    Title = title,
                    Description = description,
                    Url = url
                };

                ViewModel.Init(parameters);

                return;
            }

            // A search is used only when no topic, query path or URL was found.
            var searchText = GetNavParameter("SearchText") as string;
            if (savedInstanceState != null && savedInstanceState.ContainsKey("SearchText"))
                searchText = savedInstanceState.GetString("SearchText");

            if (searchText != null)
            {
                await ViewModel.SearchAsync(searchText);
            }
        }

        /// <summary>
        /// Keys match the ones OnCreate reads. QueryPath, Url and SearchText are written only when
        /// set, while Title and Description are always written.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            if (ViewModel?.QueryPath != null)
                outState.PutString("QueryPath", ViewModel.QueryPath);
            if (ViewModel?.Url != null)
                outState.PutString("Url", ViewModel.Url);
            if (ViewModel?.SearchText != null)
                outState.PutString("SearchText", ViewModel.SearchText);
            outState.PutString("Title", ViewModel?.Title);
            outState.PutString("Description", ViewModel?.Description);
            base.OnSaveInstanceState(outState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The progress bar, RecyclerView and swipe-refresh layout are required by the rest of
            // the class; the alert banner, search input and sponsor banner are optional and
            // null-checked.
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            progressBar = view.FindViewById<ProgressBar>(Resource.Id.fragment_content_progress);
            progressBar.Setup();

            alertBannerLayout = view.FindViewById<ConstraintLayout>(Resource.Id.fragment_content_content_alert);
            if (alertBannerLayout != null)
            {
                alertBannerLayout.Visibility = ViewStates.Gone;
                alertBannerLayout.Focusable = true;
                alertBannerLayout.FocusableInTouchMode = true;
                alertBannerText = view.FindViewById<TextView>(Resource.Id.fragment_content_content_alert_text);
                alertBannerCloseButton = view.FindViewById<ImageView>(Resource.Id.fragment_content_content_alert_button);
                if (alertBannerCloseButton != null)
                {
                    // Removing the handler before adding it keeps it attached once, even if this
                    // code runs again on the same view.
                    alertBannerCloseButton.Click -= OnClickToDismissAlertBanner;
                    alertBannerCloseButton.Click += OnClickToDismissAlertBanner;
                }
            }

            searchBarLayout = view.FindViewById<LinearLayout>(Resource.Id.content_search_bar);
            searchInput = view.FindViewById<EditText>(Resource.Id.search_input);
            if (searchInput != null)
            {
                searchInput.EditorAction -= OnSearchInput;
                searchInput.EditorAction += OnSearchInput;
            }
            
            sponsorBannerLayout = view.FindViewById<LinearLayout>(Resource.Id.sponsor_banner);
            if (sponsorBannerLayout != null)
            {
                // The sponsor banner stays hidden until UpdateSponsorBanner finds a sponsorship.
                sponsorBannerLayout.Visibility = ViewStates.Gone;
                sponsorBannerLayout.Focusable = true;
                sponsorBannerLayout.FocusableInTouchMode = true;
                sponsorBannerText = view.FindViewById<TextView>(Resource.Id.sponsor_banner_text);
                sponsorBannerImage = view.FindViewById<GlideImageView>(Resource.Id.sponsor_banner_image);
                if (sponsorBannerImage != null)
                {
                    sponsorBannerImage.ImagePriority = Priority.Immediate;
                    sponsorBannerImage.Click -= OnClickSponsorImage;
                    sponsorBannerImage.Click += OnClickSponsorImage;
                }
            }

            recyclerView = view.FindViewById<RecyclerView>(Resource.Id.activity_main_recycler_view);
            recyclerView.HasFixedSize = true;

            swipeRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.fragment_content_swipe_refresh_layout);
            // Subscribed without a prior removal; OnDestroy unsubscribes it.
            swipeRefreshLayout.Refresh += SwipeRefreshLayout_Refresh;

            contentFrame = view.FindViewById<ViewGroup>(Resource.Id.content_frame);

            return view;
        }

        /// <summary>
        /// Done, Search and Unspecified editor actions start a search. Any other action is left
        /// unhandled so the system processes it.
        /// </summary>
        private async void OnSearchInput(object sender, TextView.EditorActionEventArgs e)
        {
            if (e.ActionId == global::Android.Views.InputMethods.ImeAction.Done ||
                e.ActionId == global::Android.Views.InputMethods.ImeAction.Search ||
                e.ActionId == global::Android.Views.InputMethods.ImeAction.Unspecified)
            {
                // Focus is cleared and the soft keyboard hidden before searching, so the results
                // are not covered.
                searchInput.ClearFocus();
                var searchInputManager = (global::Android.Views.InputMethods.InputMethodManager)Context.GetSystemService(global::Android.Content.Context.InputMethodService);
                searchInputManager.HideSoftInputFromWindow(searchInput.WindowToken, global::Android.Views.InputMethods.HideSoftInputFlags.None);
                await ViewModel.SearchAsync(searchInput.Text);
                e.Handled = true;
            }
            else
                e.Handled = false;

        }

        /// <summary>
        /// The lookup is configured before the layout manager is built, because the manager takes
        /// it as a constructor argument.
        /// </summary>
        protected override void InitializeViewWithViewModel(Bundle savedInstanceState)
        {
            base.InitializeViewWithViewModel(savedInstanceState);

            layoutCardLookup = new AbstractCardLookup();
            UpdateLayoutCardLookup(layoutCardLookup);

            // The name combines the title with a suffix, so a manager rebuilt after rotation
            // differs from other managers.
            layoutManager = new ContentCardsLayoutManager(layoutCardLookup, Context.Resources.DisplayMetrics.DensityDpi)
            {
                // Layout Manager is recreated upon screen rotation.
                // Also need to make sure we init w/ a different name to avoid any issues like improper item heights during first layout
                Name = ViewModel.Title + "-Manager"
            };

            recyclerView.SetLayoutManager(layoutManager);
            adapter = new ContentCardsAdapter();

            recyclerView.SetAdapter(adapter);

            // Fills the adapter synchronously from the view model's current layout state, so cards
            // show before any LayoutUpdated event.
            UpdateAdapterForCurrentCardLayout();

            ViewModel.LayoutUpdated -= OnLayoutUpdated;
            ViewModel.LayoutUpdated += OnLayoutUpdated;

            UpdateAdapterForCurrentCardLayout();

            // Kept in a field so OnPause and OnDestroyView can remove it and BindFragment can add
            // it again.
            onScrollListener = new RecyclerScrollListener(OnRecyclerViewScrolled, OnRecyclerViewScrollStateChanged);
            recyclerView.AddOnScrollListener(onScrollListener);

            ViewModel.BusyContext.PropertyChanged -= BusyContext_PropertyChanged;
            ViewModel.BusyContext.PropertyChanged += BusyContext_PropertyChanged;

            // Brings the progress bar in line with the busy state at the time of binding; later
            // changes arrive through BusyContext_PropertyChanged.
            RefreshProgressBar();
        }

        /// <summary>
        /// Runs on every bind. A null adapter means OnPause or OnDestroyView detached the
        /// RecyclerView, so the layout manager, adapter, scroll listener and LayoutUpdated handler
        /// are reattached.
        /// </summary>
        protected override void BindFragment(Bundle savedInstanceState)
        {
            base.BindFragment(savedInstanceState);

            if (recyclerView.GetRecycledViewPool() != RecycledViewPool)
            {
                recyclerView.SetRecycledViewPool(RecycledViewPool);
            }

            if (recyclerView.GetAdapter() == null)
            {
                // Reset everything when the view is being recreated. We destroy the view when we pause.
                recyclerView.SetLayoutManager(layoutManager);
                recyclerView.SetAdapter(adapter);

                recyclerView.AddOnScrollListener(onScrollListener);

                // Cleared so the initial update just below is applied to the reattached adapter
                // instead of being skipped.
                receivedLayoutUpdate = false;
                ViewModel.LayoutUpdated -= OnLayoutUpdated;
                ViewModel.LayoutUpdated += OnLayoutUpdated;

                UpdateAdapterForCurrentCardLayout();

                // Asks for a background refresh without forcing; any new layout comes back through
                // OnLayoutUpdated.
                Task.Run(() => ViewModel.TriggerRefreshForLayoutChangeAsync(forceRefresh: false)).LogAndContinueOnFaulted();
            }
            
            if (errorView == null)
            {
                // Created once per view; OnDestroyView disposes it and sets the field to null so
                // the next bind creates a new one.
                errorView = new ErrorView(contentFrame, ViewModel.ErrorContext);
            }

            // Runs after the adapter has its cards, so a position found by card id matches the
            // current list.
            SetScrollPosition();

            adapter.CardNavigation -= OnCardNavigation;
            adapter.CardNavigation += OnCardNavigation;

            RefreshProgressBar();
        }

        /// <summary>
        /// The view is made invisible while the card lookup's margins and the layout are recomputed
        /// for the new configuration. It is shown again only if it was visible before.
        /// </summary>
        public override void OnConfigurationChanged(global::Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            var lastVisibility = View.Visibility;
            if (View.Visibility == ViewStates.Visible)
                View.Visibility = ViewStates.Invisible;

            if (layoutCardLookup != null)
            {
                UpdateLayoutCardLookup(layoutCardLookup);
            }

            Task.Run(() => TriggerRefreshAndUpdateVisibilityAsync(lastVisibility)).LogAndContinueOnFaulted();
        }

        /// <summary>
        /// Runs on a thread pool thread. Visibility is restored on the UI thread, and the step is
        /// skipped if the activity is destroyed or the view is gone.
        /// </summary>
        private async Task TriggerRefreshAndUpdateVisibilityAsync(ViewStates lastVisibility)
        {
            if (ViewModel != null)
            {
                await ViewModel.TriggerRefreshForLayoutChangeAsync(forceRefresh: false);
            }
            Activity.RunOnUiThreadIfNotDestroyed(() =>
            {
                if (View != null && lastVisibility == ViewStates.Visible)
                    View.Visibility = ViewStates.Visible;
            });
        }

        /// <summary>
        /// Chooses where to scroll: a saved lastScroll above 0 first, then the index of
        /// lastArticle, otherwise 0. A lastScroll of 0 counts as none, so a card id recorded by
        /// navigation can still apply. With lastScroll -1 and lastArticle matching the card at
        /// index 4, the list scrolls to 4.
        /// </summary>
        private void SetScrollPosition()
        {
            var currentPosition = 0;
            if (lastScroll > 0)
            {
                currentPosition = lastScroll;
            }
            else
            {
                if (lastArticle != null)
                {
                    var lastArticleViewModel = adapter.Cards.FirstOrDefault(i => i.CardId == lastArticle);
                    if (lastArticleViewModel != null)
                        currentPosition = adapter.Cards.IndexOf(lastArticleViewModel);
                    else
                        currentPosition = 0;
                }
                else
                {
                    currentPosition = 0;
                }
            }
            
            // lastArticle is used once; lastScroll is kept until the next OnPause overwrites it.
            lastArticle = null;

            // Clamp position for pause and resume
            if (currentPosition >= 0)
            {
                layoutManager.ScrollToPosition(currentPosition);
            }
        }

        /// <summary>
        /// Only cards that implement ICard are recorded, and their CardId is what SetScrollPosition
        /// later searches for.
        /// </summary>
        private void OnCardNavigation(object sender, CardNavigationEventArgs e)
        {
            if (e.Card is ICard card)
            {
                lastArticle = card.CardId;
            }
        }

        /// <summary>
        /// sponsorshipsManager stays null until a subclass calls EnableSponsorBanner, so before
        /// that this does nothing. After that, the banner is reloaded on every resume.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            EnableSponsorBanner(sponsorshipsManager);
        }

        public override void OnPause()
        {
            base.OnPause();

            // FindFirstCompletelyVisibleItemPosition gives -1 when no item is fully visible, and
            // SetScrollPosition then ignores it.
            if (layoutManager != null)
                lastScroll = layoutManager.FindFirstCompletelyVisibleItemPosition();
            else
                lastScroll = -1;

            if (adapter != null)
            {
                adapter.CardNavigation -= OnCardNavigation;
            }

            if (ViewModel != null)
                ViewModel.LayoutUpdated -= OnLayoutUpdated;

            // Recyclerview holds on for dear life... let it go
            recyclerView.SetLayoutManager(null);
            recyclerView.RemoveOnScrollListener(onScrollListener);
            recyclerView.SetAdapter(null);
        }

        /// <summary>
        /// The refresh forces new data without placeholders on a background thread. The finally
        /// block stops the spinner on the UI thread even when the refresh throws, and
        /// LogAndContinueOnFaulted logs the failure.
        /// </summary>
        private void SwipeRefreshLayout_Refresh(object sender, EventArgs e)
        {
            Task.Run(async () =>
            {
                try
                {
                    await ViewModel.RefreshAsync(usePlaceholders: false, forceRefresh: true);
                }
                finally
                {
                    Activity.RunOnUiThreadIfNotDestroyed(() =>
                    {
                        swipeRefreshLayout.Refreshing = false;
                    });
                }
            }).LogAndContinueOnFaulted();
        }

        public override void OnDestroyView()
        {
            // The error view is tied to this view hierarchy, so it is disposed here and recreated
            // by BindFragment.
            errorView?.Dispose();
            errorView = null;

            recyclerView.SetLayoutManager(null);
            recyclerView.RemoveOnScrollListener(onScrollListener);
            recyclerView.SetAdapter(null);

            base.OnDestroyView();
        }

        /// <summary>
        /// Handlers are removed first, then the Java-backed view wrappers and the adapter are
        /// disposed. The base call comes last.
        /// </summary>
        public override void OnDestroy()
        {
            if (alertBannerCloseButton != null)
            {
                alertBannerCloseButton.Click -= OnClickToDismissAlertBanner;
            }

            if (sponsorBannerImage != null)
            {
                sponsorBannerImage.Click -= OnClickSponsorImage;
            }

            if (swipeRefreshLayout != null)
            {
                swipeRefreshLayout.Refresh -= SwipeRefreshLayout_Refresh;
            }

            if (ViewModel != null)
            {
                ViewModel.BusyContext.PropertyChanged -= BusyContext_PropertyChanged;
                ViewModel.LayoutUpdated -= OnLayoutUpdated;
            }

            recyclerView?.RemoveOnScrollListener(onScrollListener);

            alertBannerText?.Dispose();
            alertBannerCloseButton?.Dispose();
            alertBannerLayout?.Dispose();
            sponsorBannerText?.Dispose();
            sponsorBannerImage?.Dispose();
            sponsorBannerLayout?.Dispose();
            layoutManager?.Dispose();
            progressBar?.Dispose();
            adapter?.Dispose();
            recyclerView?.Dispose();
            swipeRefreshLayout?.Dispose();
            contentFrame?.Dispose();
            base.OnDestroy();
        }

        /// <summary>
        /// StartViewModelAsync runs on the thread pool, and the returned task is not awaited.
        /// </summary>
        protected override void OnRetry()
        {
            Task.Run(async () =>
            {
                await StartViewModelAsync();
            });
        }

        /// <summary>
        /// Sets the base card margin to 10 scaled by the screen factor, truncated to whole pixels;
        /// a ScaleFactor of 2.625 gives 26 px.
        /// </summary>
        protected virtual void UpdateLayoutCardLookup(AbstractCardLookup cardLookup)
        {
            // Extensions to the content fragment can set a custom layout lookup
            var screen = Locator.Instance.Resolve<IScreen>();
            int margin = (int) (10*screen.ScaleFactor);
            cardLookup.BaseMarginPx = margin;
        }

        /// <summary>
        /// Wraps the view model's current layout in a Refresh event whose old and new layout and
        /// style are the same object. It is passed with isInitialUpdate true, so OnLayoutUpdated
        /// resets the whole data set unless a real update was already applied.
        /// </summary>
        private void UpdateAdapterForCurrentCardLayout()
        {
            Logger.Instance.LogMessage(nameof(BaseContentCardsFragment<TViewModel>), LoggingLevel.Information, $"{ViewModel?.Title}: Card Layout Changed: Update Current Layout");
            var (layoutStyleInfo, layout) = ViewModel.GetCurrentLayoutState();
            var args = new LayoutChangedEventArgs(LayoutChangedAction.Refresh, layout, layout);
            OnLayoutUpdated(new CardLayoutUpdatedEventArgs(args, layoutStyleInfo, layoutStyleInfo), true);
        }

        /// <summary>
        /// The view model may raise this off the UI thread, so the work is posted to the UI thread
        /// and dropped if the activity is destroyed.
        /// </summary>
        private void OnLayoutUpdated(object sender, CardLayoutUpdatedEventArgs e)
        {
            Logger.Instance.LogMessage(nameof(BaseContentCardsFragment<TViewModel>), LoggingLevel.Information, $"{ViewModel?.Title}: Card Layout Changed: {e?.Action.ToString()}");
            Activity.RunOnUiThreadIfNotDestroyed(() => OnLayoutUpdated(e, false));
        }

        private void OnLayoutUpdated(CardLayoutUpdatedEventArgs e, bool isInitialUpdate)
        {
            // A real update already applied is newer than the state read for the initial update,
            // so the initial one is skipped.
            if (isInitialUpdate && receivedLayoutUpdate)
            {
                // Skip initial card layout update as updates are now applied immediately if view is resumed
                Logger.Instance.LogMessage(nameof(BaseContentCardsFragment<TViewModel>), LoggingLevel.Information, "OnLayoutUpdated - Skipping initial card layout update");
                return;
            }

            // Set before the null checks, so even an update that returns early makes later initial
            // updates skip.
            receivedLayoutUpdate = true;

            Logger.Instance.LogMessage(nameof(BaseContentCardsFragment<TViewModel>), LoggingLevel.Information, $"{nameof(OnLayoutUpdated)} - isInitialUpdate:{isInitialUpdate}");
            try
            {
                if (adapter == null || ViewModel == null || e == null)
                {
                    Logger.Instance.LogMessage(nameof(BaseContentCardsFragment<TViewModel>), LoggingLevel.Information, "Adapter, ViewModel or e is null");
                    return;
                }

                // The shared lookup must point at the new layout before the adapter is notified,
                // because the layout manager reads positions from it.
                layoutCardLookup.Layout = e.NewLayout;
                layoutCardLookup.LayoutStyleInfo = e.NewLayoutStyleInfo;

                // The card list is rebuilt in full on every update; the notifications below decide
                // how many items are rebound.
                adapter.Cards.Clear();
                adapter.Cards.InsertRange(0, e.NewLayout.Cards.Select(card => (IContentCardViewModel)card.Card).ToList());

                // The template selector, view holder factory and pool sizes all depend on the
                // layout style, so they are replaced on every update.
                adapter.TemplateSelector = FragmentHelperFactory.GetTemplateSelector(e.NewLayoutStyleInfo);
                adapter.ViewHolderFactory = FragmentHelperFactory.GetViewHolderFactory(e.NewLayoutStyleInfo);

                var recycledViewPool = FragmentHelperFactory.GetRecycledViewPool(e.NewLayoutStyleInfo);
                recycledViewPool.SetPoolMaxSizes(e.NewLayoutStyleInfo);

                bool layoutSizeChanged = !e.NewLayoutStyleInfo.Equals(e.OldLayoutStyleInfo);

                // For performance reasons, we don't want to refresh and re-bind each view holder, just update cards that have changed (or the entire data set if card style changed)
                if (e.Action == LayoutChangedAction.Insert)
                {
                    // Announces only the appended range; for example, a NewCardsStartingIndex of
                    // 20 with 10 new cards marks positions 20 to 29 as inserted.
                    adapter.NotifyItemRangeInserted(e.NewCardsStartingIndex, e.NewCards.Count);
                }
                else if (e.Action == LayoutChangedAction.Replace)
                {
                    foreach (var newCard in e.NewCards)
                    {
                        // Each replaced card is found in the rebuilt list and that one position is
                        // rebound; a card not found is logged and skipped.
                        int idx = adapter.Cards.IndexOf((IContentCardViewModel)newCard.Card);
                        if (idx >= 0)
                        {
                            adapter.NotifyItemChanged(idx);
                        }
                        else
                        {
                            Logger.Instance.LogMessage(nameof(BaseContentCardsFragment<TViewModel>), LoggingLevel.Error, $"Card replacement position could not be determined");
                        }
                    }
                }
                else
                {
                    // Perform full data reset, i.e. reload everything...
                    adapter.NotifyDataSetChanged();
                }
            }
            catch (Exception ex)
            {
                // Any failure while applying the update is logged rather than thrown, since this
                // runs in a UI-thread callback.
                Logger.Instance.LogMessage(nameof(BaseContentCardsFragment<TViewModel>), LoggingLevel.Error, ex);
            }
        }

        private void OnRecyclerViewScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            // Checks are skipped while an extension is still in progress.
            if (!isExtendingLayout)
            {
                CheckIfCollectionThresholdExceeded(recyclerView);
            }
        }

        /// <summary>
        /// Compares the last visible position with the threshold. With 40 items the threshold is
        /// 30, so a first visible position of 24 with 6 attached children reaches it and triggers
        /// an extension.
        /// </summary>
        private void CheckIfCollectionThresholdExceeded(RecyclerView recyclerView)
        {
            var totalItemCount = recyclerView.GetAdapter().ItemCount;
            var firstVisibleItemPosition = layoutManager.FindFirstVisibleItemPosition();

            var threshold = totalItemCount * CardCollectionScrollThreshold;
            if (recyclerView.ChildCount + firstVisibleItemPosition >= threshold)
            {
                //Extend the layout
                OnCollectionThresholdExceeded();
            }
        }

        /// <summary>
        /// Scales each parallax view holder by how far its top is from the top of the list. For a
        /// 1000 px list and a 400 px item the run is 600 px, so a top of 300 gives 0.5, a top above
        /// 0 clamps to 0, and a top below 600 caps at 1. Items exactly as tall as the list are
        /// skipped to avoid dividing by zero.
        /// </summary>
        private void ApplyParallaxToCards(RecyclerView recyclerView)
        {
            for (var i = 0; i < recyclerView.ChildCount; i++)
            {
                var child = this.recyclerView.GetChildAt(i);
                var viewHolder = this.recyclerView.GetChildViewHolder(child) as IViewHolderWithParallax;
                if (viewHolder?.ItemView == null)
                    continue;

                var height = recyclerView.Height;
                var viewHeight = viewHolder.ItemView.Height;
                var itemTop = viewHolder.ItemView.GetY();
                var minTop = 0f;
                var maxTop = height - viewHeight;
                var distanceToRun = maxTop - minTop;

                if (distanceToRun == 0)
                    continue;

                var topToUse = Math.Max(minTop, itemTop);
                var parallaxPercent = Math.Min(1, (double) (topToUse / distanceToRun));
                viewHolder.ApplyParallax(0, parallaxPercent);
            }
        }

        private void OnRecyclerViewScrollStateChanged(RecyclerView recyclerView, int newState)
        {
        }

        /// <summary>
        /// Does nothing when the view model says the layout cannot grow. Otherwise the flag stays
        /// set for the request plus 500 ms, and new cards arrive through LayoutUpdated.
        /// </summary>
        protected virtual void OnCollectionThresholdExceeded()
        {
            if (!ViewModel.CanExtendLayout())
                return;

            isExtendingLayout = true;
            Task.Run(async () =>
            {
                try
                {
                    await ViewModel.ExtendLayoutAsync();
                    await Task.Delay(ExtendLayoutDelayMS);
                }
                finally
                {
                    isExtendingLayout = false;
                }
            }).LogAndContinueOnFaulted();
        }

        #region Helper methods shared among layouts

        private void BusyContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshProgressBar();
        }

        /// <summary>
        /// Reads the busy flag from the view model's BusyContext, so the view model must be set
        /// before this runs.
        /// </summary>
        private void RefreshProgressBar()
        {
            progressBar.Refresh(ViewModel.BusyContext.IsBusy);
        }

        /// <summary>
        /// Needs the content_search_bar view to exist in the layout.
        /// </summary>
        protected void EnableSearchBar()
        {
            searchBarLayout.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Stores the manager so that OnResume reloads the banner each time the fragment comes
        /// back; a null manager leaves the stored one unchanged.
        /// </summary>
        protected void EnableSponsorBanner(ISponsorshipsManager sponsorshipsManager)
        {
            if (sponsorshipsManager is null)
                return;

            this.sponsorshipsManager = sponsorshipsManager;
            if (this.sponsorshipsManager != null)
            {
                UpdateSponsorBanner();
            }
        }


        /// <summary>
        /// Ignores events raised by this fragment itself and otherwise reloads the banner on the UI
        /// thread.
        /// </summary>
        private void OnSponsorshipsUpdated(object sender, EventArgs e)
        {
            Activity?.RunOnUiThreadIfNotDestroyed(() =>
            {
                if (sender != this)
                {
                    UpdateSponsorBanner(); //make sure we are on the main thread
                }
            });
        }

        /// <summary>
        /// Any failure, including one from the awaited lookup, hides the banner. The sponsor URL is
        /// stored in the image's Tag for OnClickSponsorImage. The light-theme logo is used only
        /// when the current theme is Light; any other theme gets the dark one.
        /// </summary>
        protected virtual async void UpdateSponsorBanner()
        {
            try
            {
                var sponsorship = await sponsorshipsManager.GetSponsorshipAsync(ViewModel.PageName);
                if (sponsorship == null)
                {
                    sponsorBannerLayout.Visibility = ViewStates.Gone;
                }
                else
                {
                    sponsorBannerLayout.Visibility = ViewStates.Visible;
                    sponsorBannerText.Text = ViewModel.SponsorBannerText;
                    sponsorBannerImage.Tag = sponsorship.Sponsor.Url;

                    var settings = Locator.Instance.Resolve<IThemeSettings>();
                    sponsorBannerImage.ImageUrl = settings.CurrentTheme == Themes.Light
                        ? sponsorship.Sponsor.LogoForLightTheme
                        : sponsorship.Sponsor.LogoForDarkTheme;
                }
            }
            catch
            {
                sponsorBannerLayout.Visibility = ViewStates.Gone;
            }
        }
        private void OnClickSponsorImage(object sender, EventArgs e)
        {
            // The Tag holds the sponsor URL set by UpdateSponsorBanner; only a non-empty absolute
            // URI leads to navigation.
            var tag = sponsorBannerImage.Tag.ToString();
            if (!String.IsNullOrEmpty(tag) && Uri.TryCreate(tag, UriKind.Absolute, out Uri uri))
            {
                Navigator.NavigateTo(uri);
            }
        }

        /// <summary>
        /// Null or whitespace hides the banner; if the layout has no alert banner, nothing happens.
        /// </summary>
        protected virtual void UpdateAlertBanner(string message)
        {
            if (alertBannerLayout != null)
            {
                if (message.IsNullOrWhiteSpace())
                {
                    alertBannerLayout.Visibility = ViewStates.Gone;
                    return;
                }

                alertBannerText.Text = message;
                alertBannerLayout.Visibility = ViewStates.Visible;
            }
        }

        private void OnClickToDismissAlertBanner(object sender, EventArgs e)
        {
            if (alertBannerLayout != null)
            {
                alertBannerLayout.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Maps a touch to a character offset in a TextView and acts on the ClickableSpan at that
        /// offset. Down selects the span's text and Up invokes its click. The touch is consumed
        /// only when it lands on such a span.
        /// </summary>
        private class LinkMovementMethodOnTouchListener : Java.Lang.Object, View.IOnTouchListener
        {
            private ISpannable spannable;
            public LinkMovementMethodOnTouchListener(ISpannable spannable)
            {
                this.spannable = spannable;
            }

            public bool OnTouch(View v, MotionEvent e)
            {
                var action = e.Action;
                if (!(v is TextView textView))
                    return false;

                if (action == MotionEventActions.Up || action == MotionEventActions.Down)
                {
                    var x = (int)e.GetX();
                    var y = (int)e.GetY();
                    // Touch coordinates are converted to text-layout coordinates by removing
                    // padding and adding scroll offsets, then turned into a line and a character
                    // offset.
                    x -= textView.TotalPaddingLeft;
                    y -= textView.TotalPaddingTop;
                    x += textView.ScrollX;
                    y += textView.ScrollY;

                    var layout = textView.Layout;
                    var line = layout.GetLineForVertical(y);
                    var off = layout.GetOffsetForHorizontal(line, x);
                    var spans = spannable.GetSpans(off, off, Java.Lang.Class.FromType(typeof(ClickableSpan)));
                    if (spans.Length != 0)
                    {
                        // If the first span at the offset is not a ClickableSpan, any selection is
                        // cleared and the touch is passed on.
                        if (!(spans[0] is ClickableSpan span))
                        {
                            Selection.RemoveSelection(spannable);
                            return false;
                        }

                        if (action == MotionEventActions.Up)
                            span.OnClick(textView);
                        else if (action == MotionEventActions.Down)
                            Selection.SetSelection(spannable, spannable.GetSpanStart(span), spannable.GetSpanEnd(span));

                        return true;
                    }
                }

                return false;
            }
        }

        #endregion
    }
}
