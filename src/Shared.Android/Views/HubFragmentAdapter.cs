/*
 * ViewPager adapter that shows one fragment for each page view model of a hub view model, and
 * keeps its page list and current page in step with that view model in both directions. The pages
 * are copied into a local list at construction and replaced on the UI thread whenever the view
 * model raises PagesUpdated. Page selections in the ViewPager are written back to the view model's
 * CurrentPage through a nested listener. GetItemPosition lets ViewPager drop fragments whose view
 * model has left the list. Dispose unhooks both subscriptions.
 */
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Shared.Android.Infrastructure.Extensions;
using Shared.Core.ViewModels;
using Java.Lang;
using System;
using System.Collections.Generic;
using Activity = Android.App.Activity;
using Object = Java.Lang.Object;

namespace Shared.Android.Views
{
    public class HubFragmentAdapter : FragmentPagerAdapter
    {
        private readonly Func<int, BaseFragment> fragmentFactory;
        private readonly IHubViewModel viewModel;
        private readonly Activity activity;
        /// <summary>
        /// A local copy of the view model's pages. After construction it is replaced only inside
        /// the UI-thread callback in ViewModelPagesUpdated.
        /// </summary>
        private readonly List<IViewModel> pages;
        private ViewPager viewPager;
        private ViewPager.IOnPageChangeListener pageChangeListener;

        public HubFragmentAdapter(Activity activity, FragmentManager fragmentManager, ViewPager viewPager, IHubViewModel viewModel, Func<int, BaseFragment> fragmentFactory)
            : base(fragmentManager)
        {
            this.activity = activity;
            this.fragmentFactory = fragmentFactory;
            this.viewModel = viewModel;
            this.viewPager = viewPager;
            pages = new List<IViewModel>(this.viewModel.Pages);
            CurrentPage = this.viewModel.CurrentPage;
            pageChangeListener = new PageChangeListener(this);
            this.viewPager.AddOnPageChangeListener(pageChangeListener);
            this.viewModel.PagesUpdated += ViewModelPagesUpdated;
        }

        private void ViewModelPagesUpdated(object sender, EventArgs e)
        {
            // Snapshots the pages and current page on the thread that raised the event, so the
            // UI-thread lambda works from a fixed copy.
            var temp = new List<IViewModel>(viewModel.Pages);
            var tempCurrentPage = viewModel.CurrentPage;
            activity.RunOnUiThreadIfNotDestroyed(() =>
            {
                pages.Clear();
                pages.AddRange(temp);
                CurrentPage = tempCurrentPage;
                // Makes ViewPager call GetItemPosition for each existing fragment, so it can move
                // fragments or remove them.
                NotifyDataSetChanged();
            });
        }

        public override int Count => pages.Count;

        public IReadOnlyList<IViewModel> Pages => pages;

        public IViewModel CurrentPage { get; private set; }

        public override Fragment GetItem(int position)
        {
            // The factory receives only the position, so the view model for that position is
            // assigned right after creation.
            var fragment = fragmentFactory(position);
            fragment.ViewModel = pages[position];
            return fragment;
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            var titleProvider = pages[position] as ITitleProvider;
            return titleProvider != null ? new Java.Lang.String(titleProvider.Title) : null;
        }

        public override int GetItemPosition(Object item)
        {
            // Assumes every item is a BaseFragment, as returned by GetItem.
            var viewModel = ((BaseFragment)item).ViewModel;
            var index = pages.IndexOf(viewModel);
            if (index < 0)
            {
                // PositionNone tells ViewPager to destroy this fragment. A view model that is
                // still listed returns its current index, so its fragment is kept and moved.
                return PositionNone;
            }

            return index;
        }

        public int GetPagePosition(IViewModel page)
        {
            // Returns -1 when the page is not in the current list.
            return pages.IndexOf(page);
        }

        public override long GetItemId(int position)
        {
            // The item id comes from the page's UniqueId rather than its position, so a page that
            // moves keeps the same id.
            return pages[position].UniqueId;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                viewModel.PagesUpdated -= ViewModelPagesUpdated;

                // The listener is removed and disposed only once; the fields are then nulled so a
                // repeated Dispose skips this block.
                if (viewPager != null && pageChangeListener != null)
                {
                    viewPager.RemoveOnPageChangeListener(pageChangeListener);
                    pageChangeListener.Dispose();
                    pageChangeListener = null;
                    viewPager = null;
                }
            }

            base.Dispose(disposing);
        }

        private class PageChangeListener : ViewPager.SimpleOnPageChangeListener
        {
            private HubFragmentAdapter adapter;

            public PageChangeListener(HubFragmentAdapter adapter)
            {
                this.adapter = adapter;
            }

            public override void OnPageSelected(int position)
            {
                base.OnPageSelected(position);
                // Updates the adapter's CurrentPage first and then pushes it to the view model, so
                // both report the page the user selected.
                adapter.CurrentPage = adapter.Pages[position];
                adapter.viewModel.CurrentPage = adapter.CurrentPage;
            }

            protected override void Dispose(bool disposing)
            {
                // Drops the back reference to the adapter when the listener is disposed.
                adapter = null;
                base.Dispose(disposing);
            }
        }
    }
}
