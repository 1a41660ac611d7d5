/*
 * Caps how many recycled card views of each layout the shared RecyclerView pool keeps, and handles
 * the standard card style only. SetPoolMaxSizes picks one set of caps for the mobile two-column
 * layout and another for the tablet four- and six-column layouts. It remembers the last info it
 * applied, so repeated calls with an equal info leave the pool untouched, while each change of
 * info clears the pool before the new caps are set.
 */
using System;
using AndroidX.RecyclerView.Widget;
using Shared.Core.Infrastructure.Layout;

namespace Shared.Android.Views.Content
{
    public class StandardContentCardLayoutRecycledViewPool : IContentCardLayoutRecycledViewPool
    {
        /// <summary>
        /// These are the caps for the mobile two-column arrangement. Each is the largest number of
        /// views of that layout the pool keeps once they scroll off screen.
        /// </summary>
        private const int TwoColumnMax2x1StandardContentCards = 16;
        private const int TwoColumnMax2x2StandardContentCards = 6;
        private const int TwoColumnMax2x2FeaturedContentCards = 2;
        private const int TwoColumnMax2x2CollectionCards = 6;
        private const int TwoColumnMax2x1MessgeCards = 2;
        private const int TwoColumnMaxTopicCards = 4;

        /// <summary>
        /// The tablet caps match the mobile ones except for regular 2x2 and collection cards, which
        /// rise from 6 to 8.
        /// </summary>
        private const int MultiColumnMax2x1StandardContentCards = 16;
        private const int MultiColumnMax2x2StandardContentCards = 8;
        private const int MultiColumnMax2x2FeaturedContentCards = 2;
        private const int MultiColumnMax2x2CollectionCards = 8;
        private const int MultiColumnMax2x1MessgeCards = 2;
        private const int MultiColumnMaxTopicCards = 4;

        private RecyclerView.RecycledViewPool pool;
        /// <summary>
        /// Holds the last info applied. It is meaningful only once isInitialized is true, which is
        /// why the first call does not depend on it.
        /// </summary>
        private CardLayoutStyleInfo currentInfo;
        private bool isInitialized;

        public StandardContentCardLayoutRecycledViewPool(RecyclerView.RecycledViewPool pool)
        {
            this.pool = pool;
        }

        public void SetPoolMaxSizes(CardLayoutStyleInfo info)
        {
            // Any other style name throws, so callers must send each style to its own pool
            // wrapper.
            if (info.StyleName != "StandardCardLayoutStyle")
            {
                throw new Exception("StandardContentCardLayoutRecycledViewPool cannot handle non-StandardCardLayoutStyle style named " + info.StyleName);
            }

            // For example, two calls with equal info run this block once. Switching from
            // MobileTwoColumns to TabletFourColumns runs it again and swaps the caps.
            if (!isInitialized || !info.Equals(currentInfo))
            {
                // Clearing drops views recycled under the old caps, so the pool starts empty under
                // the new limits.
                pool.Clear();

                switch (info.LayoutType.Create())
                {
                    case StandardCardLayoutType.MobileTwoColumns:
                        SetMobileTwoColumnPoolMaxSizes();
                        break;
                    case StandardCardLayoutType.TabletSixColumns:
                    case StandardCardLayoutType.TabletFourColumns:
                        SetTabletMultiColumnPoolMaxSizes();
                        break;
                    default:
                        // An unknown layout type throws after the pool has already been cleared,
                        // and currentInfo and isInitialized stay as they were.
                        throw new Exception("Unhandled layout type: " + info.LayoutType);
                }

                currentInfo = info;
                isInitialized = true;
            }
        }

        private void SetMobileTwoColumnPoolMaxSizes()
        {
            // Layout resource ids are used as view types, so these caps take effect only where the
            // adapter uses the same ids as its view types.
            pool.SetMaxRecycledViews(Resource.Layout.card_regular_1x2, TwoColumnMax2x1StandardContentCards);
            pool.SetMaxRecycledViews(Resource.Layout.card_regular_2x2, TwoColumnMax2x2StandardContentCards);
            pool.SetMaxRecycledViews(Resource.Layout.card_featured_2x2, TwoColumnMax2x2FeaturedContentCards);
            pool.SetMaxRecycledViews(Resource.Layout.card_collection_2x2, TwoColumnMax2x2CollectionCards);
            pool.SetMaxRecycledViews(Resource.Layout.card_message_2x2, TwoColumnMax2x1MessgeCards);
            pool.SetMaxRecycledViews(Resource.Layout.card_topic_2x2, TwoColumnMaxTopicCards);
        }

        private void SetTabletMultiColumnPoolMaxSizes()
        {
            pool.SetMaxRecycledViews(Resource.Layout.card_regular_1x2, MultiColumnMax2x1StandardContentCards);
            pool.SetMaxRecycledViews(Resource.Layout.card_regular_2x2, MultiColumnMax2x2StandardContentCards);
            pool.SetMaxRecycledViews(Resource.Layout.card_featured_2x2, MultiColumnMax2x2FeaturedContentCards);
            pool.SetMaxRecycledViews(Resource.Layout.card_collection_2x2, MultiColumnMax2x2CollectionCards);
            pool.SetMaxRecycledViews(Resource.Layout.card_message_2x2, MultiColumnMax2x1MessgeCards);
            pool.SetMaxRecycledViews(Resource.Layout.card_topic_2x2, MultiColumnMaxTopicCards);
        }
    }
}
