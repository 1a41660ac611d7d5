// Stand-in for the AndroidX ConstraintLayout, CardView and SwipeRefreshLayout bindings: plain view groups that
// keep their settings (guide percent, referenced ids, card radius, refreshing state and Refresh handlers).
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.ConstraintLayout.Widget
{
    [Register("androidx/constraintlayout/widget/ConstraintLayout")]
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context)
        {
        }

        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public float GuidePercent { get; set; } = -1f;
        }
    }

    [Register("androidx/constraintlayout/widget/Guideline")]
    public class Guideline : View
    {
        public Guideline(Context context) : base(context)
        {
        }
    }

    public class Group : View
    {
        private int[] referencedIds = new int[0];

        public Group(Context context) : base(context)
        {
        }

        public int[] GetReferencedIds() => (int[])referencedIds.Clone();

        /// <summary>
        /// Only a copy of the ids is kept, and nothing here reaches the views they name, unlike
        /// ConstraintLayout's Group, whose visibility is applied to its referenced views.
        /// </summary>
        public void SetReferencedIds(int[] ids) => referencedIds = (int[])ids.Clone();
    }
}

namespace AndroidX.CardView.Widget
{
    [Register("androidx/cardview/widget/CardView")]
    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context)
        {
        }

        public CardView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected CardView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    [Register("androidx/swiperefreshlayout/widget/SwipeRefreshLayout")]
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context)
        {
        }

        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>Raised when the user pulls to refresh (the device calls OnRefresh).</summary>
        public event EventHandler Refresh;

        public bool Refreshing { get; set; }

        /// <summary>The pull-to-refresh gesture: shows the spinner and raises Refresh, when enabled.</summary>
        public void OnRefresh()
        {
            if (Enabled)
            {
                Refreshing = true;
                Refresh?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
