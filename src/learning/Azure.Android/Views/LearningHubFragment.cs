/*
 * Hosts the learning hub's tabbed pages on Android. The base hub fragment builds the view and the
 * pager adapter. This class finds the tab layout, creates a card fragment for each page view
 * model, and selects tabs when navigation requests arrive. The tab layout field is set in
 * OnCreateView and disposed in OnDestroyView, so HandleNavigation depends on the view existing.
 * The more-actions button opens a popup menu whose items navigate to saved topics or to
 * contributing pages for learning content and collections.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Tabs;
using Plugins.Learning.ViewModels;
using Shared.Android.Views;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.URLs;
using Shared.Core.ViewModels;
using Shared.Core.ViewModels.Topics;
using System;
using System.Collections.Generic;


namespace Plugins.Learning.Views.Android
{
    /// <summary>
    /// A learning hub page, which includes cards for learning content.
    /// Expects a <see cref="LearningHubViewModel"/>
    /// </summary>
    [Register("plugins.learning.views.android.LearningHubFragment")]
    public class LearningHubFragment : HubFragment<LearningHubViewModel>, INavigationHandler
    {
        /// <summary>
        /// Null until OnCreateView runs; after OnDestroyView it still holds the disposed wrapper.
        /// </summary>
        private TabLayout tabLayout;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            // The base call inflates the hub layout, so the tab lookup has to come after it.
            tabLayout = view.FindViewById<TabLayout>(Resource.Id.hub_tablayout);

            return view;
        }

        protected override void InitializeViewWithViewModel(Bundle savedInstanceState)
        {
            base.InitializeViewWithViewModel(savedInstanceState);
            // This is set after base initialization, once ViewModel is available. The
            // empty-parameters branch of HandleNavigation selects tab 0, which it treats as My
            // Learning.
            ViewModel.ShowMyLearningFirst = true;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Disposing releases the managed wrapper for the Java tab layout. The field is not
            // cleared, so OnCreateView must assign it again before it is used.
            tabLayout.Dispose();
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Only TopicStreamNavigationParameters are handled, and viewModelType and animated are
        /// ignored. The method returns true only when it selects a tab; every other case returns
        /// false.
        /// </summary>
        public bool HandleNavigation(System.Type viewModelType, object parameters = null, bool animated = true)
        {
            if (parameters is TopicStreamNavigationParameters topicStreamParameters)
            {
                var page = ViewModel.GetPageForNavigation(topicStreamParameters);

                if (page != null)
                {
                    // A position is accepted only if it falls within the current tab count. For
                    // example, position 2 with two tabs fails the check, and the method returns
                    // false.
                    var pagePosition = viewPagerAdapter.GetPagePosition(page);

                    if (pagePosition >= 0 && pagePosition < tabLayout.TabCount)
                    {
                        var tabAt = tabLayout.GetTabAt(pagePosition);
                        tabAt.Select();
                        return true;
                    }
                }
                else if (topicStreamParameters.IsEmpty && tabLayout.TabCount > 0)
                {
                    var tabAt = tabLayout.GetTabAt(0); // go to My Learning
                    tabAt.Select();
                    return true;
                }
            }

            return false;
        }

        protected override BaseFragment GetFragment(int position)
        {
            // Pages are indexed by pager position, and the page view model's runtime type chooses
            // the fragment class. Any other type throws ArgumentException.
            var pageViewModel = viewPagerAdapter.Pages[position];

            if (pageViewModel is LearningCardsViewModel)
            {
                return new LearningCardsFragment();
            }
            else if (pageViewModel is SearchLearningCardsViewModel)
            {
                return new SearchLearningCardsFragment();
            }
            else
            {
                throw new ArgumentException("LearningHubFragment does not know how to handle view model of type " + pageViewModel.GetType());
            }
        }

        protected override void OnMoreActionsButtonClick(object sender, EventArgs e)
        {
            // The popup is themed with the PopupMenu style and anchored to the inherited
            // moreActionsButton. A new menu and handler are created on every click.
            var popupMenu = new PopupMenu(new global::Android.Views.ContextThemeWrapper(Context, Resource.Style.PopupMenu), moreActionsButton);
            popupMenu.Inflate(Resource.Menu.learning_more_actions_menu);
            popupMenu.MenuItemClick += OnPopupMenuItemClick;
            popupMenu.Show();
        }

        private void OnPopupMenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            // Menu item IDs that match none of the three branches do nothing.
            if (e.Item.ItemId == Resource.Id.saved_link)
            {
                Locator.Instance.Resolve<Shared.Core.Infrastructure.Navigation.INavigator>().NavigateTo(typeof(TopicCardsViewModel));
            }
            else if (e.Item.ItemId == Resource.Id.open_content)
            {
                var title = Locator.Instance.Resolve<Shared.Core.Infrastructure.Localization.IStrings>().GetString("learning_service_content_title");
                // The localized title and the "_learning" path produce the contributing URL. The
                // menu item's visible text is passed separately as the Title parameter.
                var contentUrl = Locator.Instance.Resolve<IUrls>().GetContributingUrl("_learning", title);

                var urlParams = new Dictionary<string, string>
                {
                    ["Title"] = e.Item.TitleFormatted.ToString()
                };
                Locator.Instance.Resolve<Shared.Core.Infrastructure.Navigation.INavigator>().NavigateTo(new System.Uri(contentUrl), urlParams);
            }
            else if (e.Item.ItemId == Resource.Id.open_collection)
            {
                var title = Locator.Instance.Resolve<Shared.Core.Infrastructure.Localization.IStrings>().GetString("learning_service_collection_title");
                // Same as the content branch, but for the "_learning/collections" path and the
                // collection title string.
                var collectionUrl = Locator.Instance.Resolve<IUrls>().GetContributingUrl("_learning/collections", title);

                var urlParams = new Dictionary<string, string>
                {
                    ["Title"] = e.Item.TitleFormatted.ToString()
                };
                Locator.Instance.Resolve<Shared.Core.Infrastructure.Navigation.INavigator>().NavigateTo(new System.Uri(collectionUrl), urlParams);
            }
        }
    }
}
