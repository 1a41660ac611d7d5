// Stand-in for the Google.Android.Material binding: TabLayout keeps its tabs and the selected one (linked to a
// ViewPager, its tabs are the adapter's page titles and selecting one turns the page); AppBarLayout and
// MaterialCardView are plain view groups.
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.ViewPager.Widget;

namespace Google.Android.Material.Tabs
{
    /// <summary>
    /// The linked ViewPager drives the tabs. SetupWithViewPager subscribes Populate to the pager's
    /// AdapterChanged event and each adapter's Changed event, so every change rebuilds the tab list
    /// and clamps the selection to the pager's current item. TabLayout extends FrameLayout here,
    /// whereas the library's TabLayout is a HorizontalScrollView.
    /// </summary>
    [Register("com/google/android/material/tabs/TabLayout")]
    public class TabLayout : FrameLayout
    {
        private readonly List<Tab> tabs = new List<Tab>();
        private ViewPager viewPager;
        private PagerAdapter pagerAdapter;

        public TabLayout(Context context) : base(context)
        {
        }

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int TabCount => tabs.Count;

        public int SelectedTabPosition { get; private set; } = -1;

        public Tab GetTabAt(int index) => index >= 0 && index < tabs.Count ? tabs[index] : null;

        public Tab NewTab() => new Tab(this);

        public void AddTab(Tab tab)
        {
            tabs.Add(tab);
            if (SelectedTabPosition < 0)
            {
                SelectedTabPosition = 0;
            }
        }

        /// <summary>Links the tabs to the pager: one tab a page, titled by the adapter, following the current page.</summary>
        public void SetupWithViewPager(ViewPager pager)
        {
            if (viewPager != null)
            {
                viewPager.AdapterChanged -= Populate;
            }

            viewPager = pager;
            if (pager != null)
            {
                pager.AdapterChanged += Populate;
                pager.AddOnPageChangeListener(new PageListener(this));
            }

            Populate();
        }

        private void Populate()
        {
            if (pagerAdapter != null)
            {
                pagerAdapter.Changed -= Populate;
            }

            pagerAdapter = viewPager?.Adapter;
            tabs.Clear();
            SelectedTabPosition = -1;
            if (pagerAdapter == null)
            {
                return;
            }

            pagerAdapter.Changed += Populate;
            for (var position = 0; position < pagerAdapter.Count; position++)
            {
                AddTab(new Tab(this) { Text = pagerAdapter.GetPageTitleFormatted(position)?.ToString() });
            }

            if (tabs.Count > 0)
            {
                SelectedTabPosition = System.Math.Min(viewPager.CurrentItem, tabs.Count - 1);
            }
        }

        private sealed class PageListener : ViewPager.SimpleOnPageChangeListener
        {
            private readonly TabLayout tabLayout;

            public PageListener(TabLayout tabLayout)
            {
                this.tabLayout = tabLayout;
            }

            public override void OnPageSelected(int position)
            {
                if (position < tabLayout.tabs.Count)
                {
                    tabLayout.SelectedTabPosition = position;
                }
            }
        }

        public class Tab : Java.Lang.Object
        {
            private readonly TabLayout parent;

            internal Tab(TabLayout parent)
            {
                this.parent = parent;
            }

            public string Text { get; set; }

            public int Position => parent.tabs.IndexOf(this);

            public bool IsSelected => parent.SelectedTabPosition == Position;

            /// <summary>Selects the tab; a linked pager turns to its page.</summary>
            public void Select()
            {
                parent.SelectedTabPosition = Position;
                if (parent.viewPager != null && parent.viewPager.Adapter == parent.pagerAdapter)
                {
                    parent.viewPager.CurrentItem = Position;
                }
            }
        }
    }
}

namespace Google.Android.Material.AppBar
{
    [Register("com/google/android/material/appbar/AppBarLayout")]
    public class AppBarLayout : LinearLayout
    {
        public AppBarLayout(Context context) : base(context)
        {
        }

        public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}

namespace Google.Android.Material.Card
{
    [Register("com/google/android/material/card/MaterialCardView")]
    public class MaterialCardView : CardView
    {
        public MaterialCardView(Context context) : base(context)
        {
        }

        public MaterialCardView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
