// Stand-in for the Google.Android.Material binding: TabLayout keeps its tabs and the selected one (set up with a
// ViewPager, a tab for each of its adapter's pages); AppBarLayout and MaterialCardView are plain view groups.
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Widget;
using AndroidX.CardView.Widget;

namespace Google.Android.Material.Tabs
{
    public class TabLayout : FrameLayout
    {
        private readonly List<Tab> tabs = new List<Tab>();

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

        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager)
        {
            tabs.Clear();
            SelectedTabPosition = -1;
            for (var position = 0; position < (viewPager?.Adapter?.Count ?? 0); position++)
            {
                AddTab(new Tab(this) { Text = viewPager.Adapter.GetPageTitleFormatted(position)?.ToString() });
            }

            if (tabs.Count > 0)
            {
                SelectedTabPosition = System.Math.Min(viewPager.CurrentItem, tabs.Count - 1);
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

            public void Select() => parent.SelectedTabPosition = Position;
        }
    }
}

namespace Google.Android.Material.AppBar
{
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
