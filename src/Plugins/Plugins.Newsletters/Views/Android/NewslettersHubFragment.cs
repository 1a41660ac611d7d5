/*
 * Android hub screen for newsletters, built on HubFragment for NewslettersHubViewModel. After the
 * base view is created, it keeps the tab layout and hides the markets and layout-style buttons. It
 * maps each hub page to a fragment, and only NewslettersViewModel is supported. It declines every
 * navigation request.
 */
using System;

using Android.Views;
using Android.OS;

using Android.Widget;

using Plugins.Newsletters.ViewModels;

using Shared.Android.Views;
using Google.Android.Material.Tabs;
using Shared.Core.Infrastructure.Navigation;

namespace Plugins.Newsletters.Views.Android
{
    public class NewslettersHubFragment : HubFragment<NewslettersHubViewModel>, INavigationHandler
    {
        private TabLayout tabLayout;

        #region BaseFragment overrides

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            // Kept so OnDestroyView can dispose it.
            tabLayout = view.FindViewById<TabLayout>(Resource.Id.hub_tablayout);

            // Disable Navigation UP button
            var marketsButton = view.FindViewById<ImageButton>(Resource.Id.hub_fragment_ibMarkets);
            // FindViewById returns null when the inflated layout lacks the id, so these checks
            // skip missing buttons.
            if (marketsButton != null)
            {
                marketsButton.Visibility = ViewStates.Gone;
            }

            // Disable layout style change button
            var layoutButton = view.FindViewById<ImageButton>(Resource.Id.hub_fragment_ibLayout);
            if (layoutButton != null)
            {
                layoutButton.Visibility = ViewStates.Gone;
            }

            return view;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // Disposed after base cleanup; tabLayout is assigned in OnCreateView, which has to
            // have run first.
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

        #endregion // BaseFragment overrides

        #region INavigationHandler implementation

        public bool HandleNavigation(Type viewModelType, object parameters = null, bool animated = true)
        {
            // Returning false means this fragment handles no navigation of any type.
            return false;
        }

        #endregion // INavigationHandler implementation

        #region HubFragment overrides

        protected override BaseFragment GetFragment(int position)
        {
            var viewModel = viewPagerAdapter.Pages[position];

            // Any other page type throws, so each new hub page type needs a case here.
            if (viewModel is NewslettersViewModel)
            {
                return new NewslettersFragment();
            }

            throw new ArgumentException($"NewslettersHubFragment does not know how to handle view model of type {viewModel.GetType()}");
        }

        #endregion // HubFragment overrides
    }
}
