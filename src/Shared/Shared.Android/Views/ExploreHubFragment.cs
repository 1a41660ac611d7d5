/*
 * Hosts the pages of the explore hub. After the base view is created, it keeps the tab layout and
 * hides both toolbar action buttons if they are present. GetFragment maps the page view model at
 * each pager position to a fragment, and ServiceCardsViewModel is the only supported type.
 * Navigation requests are not handled here.
 */
using System;

using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Google.Android.Material.Tabs;

using Shared.Core.Infrastructure.Navigation;
using Shared.Core.ViewModels;
using Shared.Core.ViewModels.Services;

namespace Shared.Android.Views
{
    [Register("android.views.ExploreHubFragment")]
    public class ExploreHubFragment : HubFragment<ExploreHubViewModel>, INavigationHandler
    {
        private TabLayout tabLayout;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            // Kept so it can be disposed in OnDestroyView, after base teardown.
            tabLayout = view.FindViewById<TabLayout>(Resource.Id.hub_tablayout);

            ImageButton action1Button = view.FindViewById<ImageButton>(Resource.Id.toolbar_action1);
            // The layout may not contain the action buttons, hence the null checks.
            if (action1Button != null)
            {
                action1Button.Visibility = ViewStates.Gone;
            }

            ImageButton action2Button = view.FindViewById<ImageButton>(Resource.Id.toolbar_action2);
            if (action2Button != null)
            {
                action2Button.Visibility = ViewStates.Gone;
            }

            return view;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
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
            // Returning false tells the caller this fragment did not handle the request.
            return false;
        }

        protected override BaseFragment GetFragment(int position)
        {
            // The position indexes viewPagerAdapter.Pages, and the runtime type of that page
            // decides which fragment is returned.
            IViewModel viewModel = viewPagerAdapter.Pages[position];

            if (viewModel is ServiceCardsViewModel)
            {
                return new Services.ServiceCardsFragment();
            }
            else
            {
                // Any other page type throws an exception that names the type.
                throw new ArgumentException("ExploreHubFragment does not know how to handle view model of type " + viewModel.GetType());
            }
        }
    }
}
