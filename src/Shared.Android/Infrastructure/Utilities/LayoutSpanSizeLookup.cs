/*
 * Tells a grid layout how many columns each item spans, taking each card's width from the card
 * layout.
 */
using System;
using AndroidX.RecyclerView.Widget;
using Shared.Core.Infrastructure.Layout;

namespace Shared.Android.Infrastructure.Utilities
{
    public class LayoutSpanSizeLookup : GridLayoutManager.SpanSizeLookup
    {
        private CardLayout layout;

        public LayoutSpanSizeLookup(CardLayout layout)
        {
            this.layout = layout ?? throw new ArgumentNullException(nameof(layout));
        }

        public override int GetSpanSize(int position)
        {
           // Positions at or past NumCards fall back to a span of one column.
           if (layout != null && position < layout.Layout.NumCards)
            {
                return layout.Layout.GetCardAt(position).Width;
            }
            return 1;
        }
    }
}
