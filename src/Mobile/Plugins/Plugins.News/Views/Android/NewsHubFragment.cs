/*
 * Android host for the news hub: it reads the tab layout from the base view, asks the view model
 * to show myNews first, and maps each page view model to its fragment type. HandleNavigation
 * selects the tab of a page that matches a topic, or the first tab for empty parameters. The
 * overflow menu offers either choosing news topics or opening a report-an-issue page.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Tabs;
using Plugins.News.ViewModels;
using Shared.Android.Views;
using Shared.Android.Views.Content;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.URLs;
using Shared.Core.ViewModels.Topics;
using System.Collections.Generic;

namespace Plugins.News.Views.Android
{
	[Register("plugins.news.views.android.NewsHubFragment")]
	public class NewsHubFragment : HubFragment<NewsHubViewModel>, INavigationHandler
	{
        private TabLayout tabLayout;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            tabLayout = view.FindViewById<TabLayout>(Resource.Id.hub_tablayout);

            return view;
        }

        protected override void InitializeViewWithViewModel(Bundle savedInstanceState)
        {
            base.InitializeViewWithViewModel(savedInstanceState);

            // Makes StartAsync show myNews on its own whenever it finds no pages yet, so the hub
            // is not empty while the topic pages load.
            ViewModel.ShowMyNewsFirst = true;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // Disposed after the base teardown; OnCreateView finds it again from the new view.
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

        public bool HandleNavigation(Type viewModelType, object parameters = null, bool animated = true)
        {
            if (parameters is TopicStreamNavigationParameters topicStreamNavigationParameters)
            {
                var viewModel = ViewModel.GetPageForNavigation(topicStreamNavigationParameters);
                if (viewModel != null)
                {
                    var position = viewPagerAdapter.GetPagePosition(viewModel);
                    // The position is checked against the tab count, since the adapter may return
                    // -1 or a page without a tab yet.
                    if (position >= 0 && position < tabLayout.TabCount)
                    {
                        tabLayout.GetTabAt(position).Select();
                        return true;
                    }
                }
                else if (topicStreamNavigationParameters.IsEmpty)
                {
                    if (tabLayout.TabCount > 0)
                    {
                        tabLayout.GetTabAt(0).Select();
                        return true;
                    }
                }
            }
            return false;
        }

        protected override BaseFragment GetFragment(int position)
        {
            var page = viewPagerAdapter.Pages[position];
            if (page is NewsCardsViewModel)
            {
                return new NewsCardsFragment();
            }
            else if (page is SearchNewsCardsViewModel)
            {
                return new SearchNewsCardsFragment();
            }
            else if (page is FakeNewsCardsViewModel)
            {
                return new FakeNewsCardsFragment();
            }
            // Any page type other than the three mapped above throws, so a new page type needs its
            // own branch here.
            throw new ArgumentException($"{nameof(NewsHubFragment)} does not know how to handle view model of type {page.GetType()}");
        }

        protected override void OnMoreActionsButtonClick(object sender, EventArgs e)
        {
            PopupMenu menu = new PopupMenu(new ContextThemeWrapper(Context, Resource.Style.Widget_Everyday_MoreActionsPopupMenu), moreActionsButton);
            menu.Inflate(Resource.Menu.topic_toolbar_overflow_menu);
            menu.MenuItemClick += OnPopupMenuItemClick;
            menu.Show();
        }

        private void OnPopupMenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            if (e.Item.ItemId == Resource.Id.topic_toolbar_choose_news_topics)
            {
                var navigator = Locator.Instance.Resolve<INavigator>();
                navigator.NavigateTo(typeof(TopicCardsViewModel));
            }
            else if (e.Item.ItemId == Resource.Id.topic_toolbar_report_an_issue)
            {
                var strings = Locator.Instance.Resolve<IStrings>();
                var urls = Locator.Instance.Resolve<IUrls>();

                string title = strings.GetString("news_service_report_an_issue");
                // Builds the contributing URL from "_posts" and the localized title. The clicked
                // item's title is passed to the navigator under the "Title" key.
                var url = urls.GetContributingUrl("_posts", title);
                var dictionary = new Dictionary<string, string> { { "Title", e.Item.TitleFormatted.ToString() } };
                var navigator = Locator.Instance.Resolve<INavigator>();
                navigator.NavigateTo(new Uri(url), dictionary);
            }
        }
    }
}
