/*
 * Hosts a screen for one content collection: it builds its view model from the service locator,
 * inflates the collection layout, embeds a card fragment whose type the subclass chooses, and
 * fills the header from the view model. InitializeOnce reads the view fields that InitializeView
 * assigns, so it depends on InitializeView having run first. A more-actions button opens a popup
 * whose Share and Edit items appear only when the view model has the matching URL. Dispose
 * releases the view wrappers and unhooks that button.
 */
using System;
using Android.App;
using Android.OS;
using Android.Content.PM;
using Android.Widget;
using Google.Android.Material.AppBar;
using AndroidX.AppCompat.App;
using Android.Views;
using Shared.Android;
using Shared.Android.Infrastructure.Utilities;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.DataStore;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.Screen;
using Shared.Core.ViewModels;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Shared.Android.Views.Content
{
    public abstract class BaseContentCollectionActivity<TViewModel> : BaseActivity<TViewModel> where TViewModel : BaseContentCollectionViewModel
    {
        private TextView titleTextView;
        private TextView descriptionTextView;
        private AppBarLayout appBar;
        private TextView urlTextView;
        private ImageButton moreActionsButton;

        protected override bool WindowNoTitle => true;

        /// <summary>
        /// Subclasses name the fragment type here. It needs a public parameterless constructor and
        /// must derive from BaseFragment; a null type, or any other type, means no fragment is
        /// added.
        /// </summary>
        protected abstract Type ContentCardsFragmentType { get; }

        protected override TViewModel CreateViewModel()
        {
            // The view model is resolved from the locator and handed the data store before it is
            // returned, so the base class receives it already initialized.
            var viewModel = Locator.Instance.Resolve<TViewModel>();
            viewModel.Init(Locator.Instance.Resolve<IDataStore>());
            return viewModel;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Phones are locked to portrait, while tablets keep the default orientation behaviour.
            if (!Locator.Instance.Resolve<IScreen>().IsTablet)
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }
        }

        protected override void InitializeView(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.news_activity);

            // The fragment is added only on a fresh start. When savedInstanceState is set, the
            // fragment manager restores the earlier fragment itself, and adding another would
            // stack a duplicate in the container. The container check also skips layouts that lack
            // it.
            if (FindViewById(Resource.Id.featuredCollectionFragment) != null && ContentCardsFragmentType != null && savedInstanceState == null)
            {
                // The "as" cast yields null for a type that is not a BaseFragment, and the next
                // check turns that case into a no-op.
                var fragment = Activator.CreateInstance(ContentCardsFragmentType) as BaseFragment;

                if (fragment != null)
                {
                    // We're resuing the Intent here. Typically, it'd be best to construct
                    // a pass-through Bundle for what fragment needs (instead of reusing Intent's) but 
                    // since we need access to it in this class, going the simple route here. 
                    fragment.Arguments = Intent.Extras;

                    SupportFragmentManager.BeginTransaction().Add(Resource.Id.featuredCollectionFragment, fragment).Commit();
                }
            }

            titleTextView = FindViewById<TextView>(Resource.Id.textActionBarTitle);
            descriptionTextView = FindViewById<TextView>(Resource.Id.collectionDescriptionTextView);
            appBar = FindViewById<AppBarLayout>(Resource.Id.collectionAppBar);
            urlTextView = FindViewById<TextView>(Resource.Id.collectionUrlTextView);

            // The toolbar is not kept in a field, so its managed wrapper is disposed right after
            // it becomes the support action bar with Up navigation enabled.
            using (var toolbar = FindViewById<Toolbar>(Resource.Id.toolBar))
            {
                SetSupportActionBar(toolbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            moreActionsButton = FindViewById<ImageButton>(Resource.Id.moreActionsButton);
            // Removing the handler before adding it keeps exactly one subscription if this method
            // runs again against the same button.
            moreActionsButton.Click -= MoreActionsButton_Click;
            moreActionsButton.Click += MoreActionsButton_Click;
        }

        protected override void InitializeOnce(Bundle savedInstanceState)
        {
            base.InitializeOnce(savedInstanceState);

            // These reads rely on the fields that InitializeView assigned.
            titleTextView.Text = ViewModel.Title;

            if (!string.IsNullOrWhiteSpace(ViewModel.Description))
            {
                descriptionTextView.Visibility = ViewStates.Visible;
                descriptionTextView.Text = ViewModel.Description;
            }
            else
            {
                // Gone rather than Invisible, so an empty or blank description takes no space in
                // the header.
                descriptionTextView.Visibility = ViewStates.Gone;
            }

            // The trail line is built from the referrer and the title, with " / " passed as the
            // joining text.
            urlTextView.Text = StringExtensions.Concat(" / ", ViewModel.Referrer, ViewModel.Title);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                titleTextView?.Dispose();
                descriptionTextView?.Dispose();
                appBar?.Dispose();
                urlTextView?.Dispose();

                // The click handler is detached before the button is disposed, so the button no
                // longer refers back to this activity.
                if (moreActionsButton != null)
                {
                    moreActionsButton.Click -= MoreActionsButton_Click;
                    moreActionsButton.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void MoreActionsButton_Click(object sender, EventArgs e)
        {
            // A new popup is built on every click, themed through a ContextThemeWrapper and
            // anchored to the button. Item visibility is recomputed each time from the current
            // view model.
            var popup = new PopupMenu(new ContextThemeWrapper(this, Resource.Style.Theme), moreActionsButton);
            popup.Inflate(Resource.Menu.offline_share_email_menu);
            popup.Menu.FindItem(Resource.Id.actionShare).SetVisible(!string.IsNullOrWhiteSpace(ViewModel.ShareUrl));
            // Edit needs both a first-party page and a non-blank EditUrl; if either is missing,
            // the item is hidden.
            popup.Menu.FindItem(Resource.Id.actionEdit).SetVisible(ViewModel.IsFirstPartyPage && !string.IsNullOrWhiteSpace(ViewModel.EditUrl));
            popup.MenuItemClick += PopupMenu_MenuItemClick;
            popup.Show();
        }

        private void PopupMenu_MenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            if (e.Item.ItemId == Resource.Id.actionShare)
            {
                // Two empty strings are passed ahead of the URL. This item is reachable only when
                // ShareUrl is non-blank.
                StartActivity(ShareHelper.GetShareIntent(string.Empty, string.Empty, ViewModel.ShareUrl));
            }
            else if (e.Item.ItemId == Resource.Id.actionEdit)
            {
                // EditUrl is non-blank here because the Edit item is hidden otherwise. It is
                // parsed into a Uri and opened in a browser outside the app.
                Locator.Instance.Resolve<INavigator>().NavigateToExternalBrowser(new Uri(ViewModel.EditUrl));
            }
        }
    }
}
