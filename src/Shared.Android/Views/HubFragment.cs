using System;

using Android.OS;
using Android.Views;

using AndroidX.ViewPager.Widget;

using Google.Android.Material.Tabs;

using Shared.Core.ViewModels;

namespace Shared.Android.Views
{
    /// <summary>
    /// A hub: the pages of its view model as tabs over a view pager, each page a fragment made by
    /// <see cref="GetFragment"/>, and a more-actions button for the hub's menu.
    /// </summary>
    public abstract class HubFragment<TViewModel> : BaseFragment<TViewModel> where TViewModel : BaseViewModel, IHubViewModel
    {
        protected HubFragmentAdapter viewPagerAdapter;
        protected View moreActionsButton;
        private ViewPager viewPager;
        private TabLayout tabLayout;

        protected override int FragmentId => Resource.Layout.fragment_hub;

        protected override void InitializeView(View rootView, Bundle savedInstanceState)
        {
            base.InitializeView(rootView, savedInstanceState);

            if (ViewModel == null)
            {
                // the app is being relaunched (BaseFragment.OnCreate)
                return;
            }

            viewPager = rootView.FindViewById<ViewPager>(Resource.Id.hub_viewpager);
            tabLayout = rootView.FindViewById<TabLayout>(Resource.Id.hub_tablayout);

            viewPagerAdapter = new HubFragmentAdapter(Activity, ChildFragmentManager, viewPager, ViewModel, GetFragment);
            viewPager.Adapter = viewPagerAdapter;
            viewPager.CurrentItem = Math.Max(0, viewPagerAdapter.GetPagePosition(viewPagerAdapter.CurrentPage));
            tabLayout.SetupWithViewPager(viewPager);

            moreActionsButton = rootView.FindViewById(Resource.Id.moreActionsButton);
            moreActionsButton.Click += OnMoreActionsButtonClick;

            // hubs that do not override OnMoreActionsButtonClick have no more actions
            var hasMoreActions = new EventHandler(OnMoreActionsButtonClick).Method.DeclaringType != typeof(HubFragment<TViewModel>);
            moreActionsButton.Visibility = hasMoreActions ? ViewStates.Visible : ViewStates.Gone;
        }

        public override void OnDestroyView()
        {
            if (viewPagerAdapter != null)
            {
                moreActionsButton.Click -= OnMoreActionsButtonClick;
                viewPager.Adapter = null;
                viewPagerAdapter.Dispose();
                viewPagerAdapter = null;
            }

            base.OnDestroyView();
        }

        protected abstract BaseFragment GetFragment(int position);

        protected virtual void OnMoreActionsButtonClick(object sender, EventArgs e)
        {
            // a hub without more actions
            moreActionsButton.Visibility = ViewStates.Gone;
        }
    }
}
