/*
 * Checks Android-side rules directly, with no device or server: how the bitmap pool reuses, evicts
 * and recycles bitmaps, how CeilingKey picks a key in a sorted dictionary, and how the card grid
 * state maps cells to cards and sizes rows and columns. Each test builds its objects itself and
 * asserts on what they return.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Shared.Android.Controls.Glide;
using Shared.Android.Views.Content;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.ViewModels.Content;
using Xunit;

namespace Azure.Tests
{
    public class AndroidRuleTests
    {
        private static readonly Bitmap.Config Argb = Bitmap.Config.Argb8888;

        [Fact]
        public void BitmapPoolReusesAPutBitmapOfTheConfigForRequestsUpToEightTimesSmaller()
        {
            // At 4 bytes a pixel for ARGB_8888, the 100x100 bitmap takes 40,000 bytes, well inside
            // the million-byte limit, so Put keeps it.
            var pool = new LruBitmapPool(1_000_000);
            var pooled = pool.Get(100, 100, Argb);
            pool.Put(pooled);

            // A request with another config is not served from the pool, even at the same size.
            Assert.NotSame(pooled, pool.Get(100, 100, Bitmap.Config.Rgb565));
            // 10x10 is a hundredth of the pooled bitmap's pixels, beyond the eightfold limit, so a
            // new bitmap is made.
            Assert.NotSame(pooled, pool.Get(10, 10, Argb));
            // 50x50 is a quarter of the pixels, within the limit, so the pooled bitmap comes back,
            // resized to the request.
            var reused = pool.Get(50, 50, Argb);
            Assert.Same(pooled, reused);
            Assert.Equal((50, 50), (reused.Width, reused.Height));
            // Get took the bitmap out of the pool, so the same request now gets a new one.
            Assert.NotSame(pooled, pool.Get(50, 50, Argb));
        }

        [Fact]
        public void BitmapPoolEvictsTheLeastRecentlyUsedSizeAndRecyclesWhatItCannotKeep()
        {
            // At 4 bytes a pixel, 100x100 (40,000) and 100x50 (20,000) fit together in 60,000
            // bytes; 200x100 (80,000) is over the whole limit, so Put recycles it.
            var pool = new LruBitmapPool(60_000);
            var large = pool.Get(100, 100, Argb);
            var small = pool.Get(100, 50, Argb);
            var tooLarge = pool.Get(200, 100, Argb);
            pool.Put(large);
            pool.Put(small);
            pool.Put(tooLarge);
            Assert.True(tooLarge.IsRecycled);

            // Taking the 100x50 bitmap out and putting it back makes its size the most recently
            // used; halving the limit to 30,000 then evicts and recycles the 100x100 bitmap, and
            // the 100x50 one stays.
            pool.Put(pool.Get(100, 50, Argb));
            pool.SetSizeMultiplier(0.5f);

            Assert.True(large.IsRecycled);
            Assert.False(small.IsRecycled);
            Assert.Same(small, pool.Get(100, 50, Argb));
        }

        [Fact]
        public void CeilingKeyIsTheLeastKeyNotBelowTheGivenOne()
        {
            // The keys are added out of order but the dictionary keeps them sorted; an exact key
            // is its own ceiling, and a value above the largest key, or an empty dictionary, gives
            // null.
            var sizes = new SortedDictionary<int, int> { { 30, 1 }, { 10, 1 }, { 20, 1 } };

            Assert.Equal(10, sizes.CeilingKey(5));
            Assert.Equal(20, sizes.CeilingKey(20));
            Assert.Equal(30, sizes.CeilingKey(21));
            Assert.Null(sizes.CeilingKey(31));
            Assert.Null(new SortedDictionary<int, int>().CeilingKey(0));
        }

        [Fact]
        public void GridStateMapsCellsToCoveringCardsAndSizesRowsByCardAspect()
        {
            // 2 columns: a wide card (2:1) over a tall card (1:2) beside a 5:8 card; the cell below the 5:8 card is empty
            var layout = new AbstractLayout(2);
            layout.PlaceCard(new PlaceHolderCardViewModel { UnitWidth = 420, UnitHeight = 210 }, 0, 0, 2, 1);
            layout.PlaceCard(new PlaceHolderCardViewModel { UnitWidth = 210, UnitHeight = 420 }, 1, 0, 1, 2);
            layout.PlaceCard(new PlaceHolderCardViewModel { UnitWidth = 100, UnitHeight = 160 }, 1, 1, 1, 1);
            var lookup = new AbstractCardLookup { Layout = layout };
            var state = new CardGridLayoutState();

            // The two columns split 1000 into 500 each; row 0 is the 2:1 card at 1000 wide (500),
            // and row 1 is the 5:8 card at 500 wide (800).
            state.InitializeLayoutState(lookup, 1000, 2000, 1000, 2000, 100);

            // Cells are read as (row, column): the wide card covers both cells of row 0, the tall
            // card covers column 0 of rows 1 and 2, and -1 marks an empty cell or a row past the
            // layout.
            Assert.Equal(new[] { 0, 0, 1, 2, 1, -1, -1 }, new[] { (0, 0), (0, 1), (1, 0), (1, 1), (2, 0), (2, 1), (3, 0) }.Select(cell => state.GetCellPosition(cell.Item1, cell.Item2)));
            Assert.Equal(new[] { 0, 500, 1000 }, state.ColumnPositionOffsets);
            Assert.Equal(new[] { 500, 800, 500 }, state.RowHeights);
            // The span of rows 1 and 2 is the sum of their heights, 800 + 500.
            Assert.Equal(1300, state.GetRowSpanHeight(1, 2));

            // The new card fills the empty cell (2, 1); ExtendLayoutState picks it up as card 3
            // without a new initialization.
            layout.PlaceCard(new PlaceHolderCardViewModel(), 2, 1, 1, 1);
            state.ExtendLayoutState(lookup);
            Assert.Equal(3, state.GetCellPosition(2, 1));

            // columns narrower than the minimum width keep the minimum
            state.InitializeLayoutState(lookup, 150, 300, 150, 300, 100);
            // Splitting 150 into two columns would make each 75, under the minimum of 100, so each
            // column is 100 and the last offset is 200.
            Assert.Equal(new[] { 0, 100, 200 }, state.ColumnPositionOffsets);
        }
    }
}
