/*
 * Hosts the people hub on Android on top of HubFragment, which supplies viewPagerAdapter and
 * moreActionsButton. This subclass keeps a reference to the tab strip and asks the hub to put My
 * People first. It maps each page view model to a fragment type and handles topic navigation by
 * selecting a tab. A more-actions popup navigates to the topic cards page or to contributing URLs
 * for people and collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Google.Android.Material.Tabs;

using Shared.Android.Views;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.URLs;
using Shared.Core.ViewModels;

using Plugins.People.ViewModels;

namespace Plugins.People.Views.Android
{
    [Register("plugins.people.views.android.PeopleHubFragment")]
    public class PeopleHubFragment : HubFragment<PeopleHubViewModel>, INavigationHandler
    {
        private TabLayout tabLayout;

        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container,
                                                          Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            
            // HandleNavigation and OnDestroyView use tabLayout without null checks, so the hub
            // layout must contain hub_tablayout.
            tabLayout = view.FindViewById<TabLayout>(Resource.Id.hub_tablayout);

            return view;
        }
        
        protected override void InitializeViewWithViewModel(Bundle savedInstanceState)
        {
            base.InitializeViewWithViewModel(savedInstanceState);

            // Makes the hub's ToMyPeopleLoaded add My People to an empty page list on first start.
            ViewModel.ShowMyPeopleFirst = true;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // Released after the base tears down the view; OnCreateView looks the tab strip up
            // again for the next view.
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
        /// Handles only TopicStreamNavigationParameters. A matching page selects its tab, and empty
        /// parameters with no matching page select the first tab. In every other case it returns
        /// false, so the request counts as not handled.
        /// </summary>
        public bool HandleNavigation(Type viewModelType, object parameters = null,
                                     bool animated = true)
        {
            var topicStreamParameters = parameters as TopicStreamNavigationParameters;

            if (topicStreamParameters != null)
            {
                var page = ViewModel.GetPageForNavigation(topicStreamParameters);

                if (page != null)
                {
                    // Positions outside 0 to TabCount - 1 are rejected, so a page that has no tab
                    // yet makes the call return false.
                    int position = viewPagerAdapter.GetPagePosition(page);

                    if (position >= 0 && position < tabLayout.TabCount)
                    {
                        tabLayout.GetTabAt(position).Select();
                        return true;
                    }
                }
                else if (topicStreamParameters.IsEmpty && tabLayout.TabCount > 0)
                {
                    tabLayout.GetTabAt(0).Select();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// PeopleCardsViewModel covers My People, the collections page and topic pages;
        /// SearchPeopleCardsViewModel gets the search fragment. Any other type throws, so any new
        /// hub page type needs a branch here.
        /// </summary>
        protected override BaseFragment GetFragment(int position)
        {
            var pageViewModel = viewPagerAdapter.Pages[position];
            
            if (pageViewModel is PeopleCardsViewModel)
            {
                return new PeopleCardsFragment();
            }
            else if (pageViewModel is SearchPeopleCardsViewModel)
            {
                return new SearchPeopleCardsFragment();
            }
            else
            {
                throw new ArgumentException("PeopleHubFragment does not know how to handle view model of " +
                    $"type {pageViewModel.GetType()}");
            }
        }
        
        /// <summary>
        /// Wraps Context in the EverydayTheme style and anchors a new popup to the base class's
        /// moreActionsButton, attaching the click handler to each popup it creates.
        /// </summary>
        protected override void OnMoreActionsButtonClick(object sender, EventArgs e)
        {
            var context = new ContextThemeWrapper(Context, Resource.Style.EverydayTheme);
            var popup = new PopupMenu(context, moreActionsButton);

            popup.Inflate(Resource.Menu.people_actions);

            popup.MenuItemClick += OnPopupMenuItemClick;

            popup.Show();
        }

        /// <summary>
        /// The companies and collections items each build a contributing URL from a path and a
        /// localized title, then navigate with the menu item's own title passed as Title.
        /// </summary>
        private void OnPopupMenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            if (e.Item.ItemId == Resource.Id.peopleActionPeople)
            {
                // Opens the topic cards page with no parameters.
                Locator.Instance.Resolve<INavigator>().NavigateTo(typeof(Shared.Core.ViewModels.Topics.TopicCardsViewModel),
                                                                     null);
            }
            else if (e.Item.ItemId == Resource.Id.peopleActionCompanies)
            {
                var title = Locator.Instance.Resolve<IStrings>().GetString("people_service_content_title");
                var url = Locator.Instance.Resolve<IUrls>().GetContributingUrl("_people", title);

                var parameters = new Dictionary<string, string> {
                                     { "Title", e.Item.TitleFormatted.ToString() }
                                 };

                Locator.Instance.Resolve<INavigator>().NavigateTo(new Uri(url), parameters);
            }
            else if (e.Item.ItemId == Resource.Id.peopleActionCollections)
            {
                var title = Locator.Instance.Resolve<IStrings>().GetString("people_service_collection_title");
                var url = Locator.Instance.Resolve<IUrls>().GetContributingUrl("_people/collections", title);

                var parameters = new Dictionary<string, string> {
                                     { "Title", e.Item.TitleFormatted.ToString() }
                                 };

                Locator.Instance.Resolve<INavigator>().NavigateTo(new Uri(url), parameters);
            }
        }
    }
}
