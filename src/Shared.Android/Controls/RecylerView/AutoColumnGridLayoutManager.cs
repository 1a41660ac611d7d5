/*
 * Grid layout manager that works out its column count from its current width on every layout pass
 * instead of using a fixed span. The count is the width divided by maxColumnWidth, at least
 * minColumns. One more column is added when minColumnWidth is set and the columns would still be
 * wider than it. The public constructors check their arguments; the IntPtr constructor is the
 * binding constructor used when a managed wrapper is created for an existing Java object, and it
 * skips those checks.
 */
using Android.Content;
using AndroidX.RecyclerView.Widget;
using System;

namespace Shared.Android.Controls.RecylerView
{
    public class AutoColumnGridLayoutManager : GridLayoutManager
    {
        private int maxColumnWidth;
        private int minColumnWidth;
        private int minColumns;

        /// <summary>
        /// Starts with one span; the real count is set on the first layout pass.
        /// </summary>
        public AutoColumnGridLayoutManager(Context context, int maxColumnWidth, int minColumnWidth = 0, int minColumns = 1) : base(context, 1)
        {
            if (maxColumnWidth <= 0)
            {
                throw new ArgumentException($"{nameof(maxColumnWidth)} must be greater than 0.");
            }

            if (minColumns < 1)
            {
                throw new ArgumentException($"{nameof(minColumns)} must be greater than 0.");
            }

            this.maxColumnWidth = maxColumnWidth;
            this.minColumnWidth = minColumnWidth;
            this.minColumns = minColumns;
        }

        public AutoColumnGridLayoutManager(Context context, int orientation, bool reverseLayout, int maxColumnWidth, int minColumnWidth) : base(context, 1, orientation, reverseLayout)
        {
            if (maxColumnWidth <= 0)
            {
                throw new ArgumentException($"{nameof(maxColumnWidth)} must be greater than 0.");
            }

            this.maxColumnWidth = maxColumnWidth;
            this.minColumns = 1;
            // Negative minimums are clamped to 0, which turns off the extra-column step.
            if (minColumnWidth < 0)
            {
                this.minColumnWidth = 0;
            }
            else
            {
                this.minColumnWidth = minColumnWidth;
            }
        }

        public AutoColumnGridLayoutManager(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnLayoutChildren(RecyclerView.Recycler recycler, RecyclerView.State state)
        {
            // Before measurement the width is 0, giving minColumns columns until a real width
            // arrives.
            if (this.Width >= 0)
            {
                UpdateColumns(this.Width);
            }
            base.OnLayoutChildren(recycler, state);
        }

        private void UpdateColumns(int width)
        {
            // A width of 1000 with maxColumnWidth 300 gives 3 columns.
            int columns = Math.Max(minColumns, width / maxColumnWidth);
            if (minColumnWidth > 0)
            {
                // The quotient is computed on integers before becoming a double. Continuing the
                // example with minColumnWidth 200: 1000 / 4 = 250 exceeds 200, so 4 columns are
                // used.
                double average = width / (columns + 1);
                if (average > minColumnWidth)
                {
                    columns++;
                }
            }
            // Setting SpanCount before the base layout makes the new count apply to this pass.
            SpanCount = columns;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
