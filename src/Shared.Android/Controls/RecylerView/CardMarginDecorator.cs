/*
 * Adds fixed margins around each RecyclerView item. Under a grid layout, first-column items get a
 * doubled left margin and last-column items a doubled right margin. When left equals right, the
 * outer edges then match the gap between neighbouring cards.
 */
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Shared.Android.Controls.RecylerView
{
    public class CardMarginDecorator : RecyclerView.ItemDecoration
    {
        private int left;
        private int top;
        private int right;
        private int bottom;

        public CardMarginDecorator(int margin) : this(margin, margin, margin, margin)
        {
        }

        public CardMarginDecorator(int left, int top, int right, int bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            if (parent.GetLayoutManager() is GridLayoutManager glm)
            {
                var position = parent.GetChildAdapterPosition(view);
                var l = left;
                var r = right;

                // The column is derived from the adapter position, treating every item as one span
                // wide; with 3 spans, positions 0, 3 and 6 are first and 2, 5 and 8 are last.
                if (position % glm.SpanCount == 0)
                {
                    // left
                    l *= 2;
                }

                if ((position + 1) % glm.SpanCount == 0)
                {
                    // right
                    r *= 2;
                }

                // With margin 8 on all sides, first-column cards get 16 on the left and
                // last-column cards 16 on the right; neighbours contribute 8 each, so every
                // horizontal gap is 16.
                outRect.Set(l, top, r, bottom);
            }
            else
            {
                outRect.Set(left, top, right, bottom);
            }
        }
    }
}
