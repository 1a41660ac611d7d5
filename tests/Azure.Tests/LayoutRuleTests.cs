/*
 * Checks the occupancy rules of AbstractLayout, a grid with a fixed column count whose cards each
 * cover a rectangle given by a start cell and a size. Each test places cards and then probes the
 * cells through GetCardAt, CanPlaceCard, the free-position search, canonical ordering, removal and
 * copying.
 */
using Shared.Core.Infrastructure.Layout;
using Shared.Core.ViewModels.Content;
using Xunit;

namespace Azure.Tests
{
    public class LayoutRuleTests
    {
        /// <summary>
        /// One card object is placed many times; each PlaceCard returns its own placement, and the
        /// assertions compare those placements.
        /// </summary>
        private readonly ICard card = new PlaceHolderCardViewModel();

        [Fact]
        public void CoveredCellsAndCellsPastTheLastColumnAreRefused()
        {
            var layout = new AbstractLayout(4);
            var hero = layout.PlaceCard(card, 0, 0, 2, 2);

            Assert.Same(hero, layout.GetCardAt(1, 1));
            Assert.False(layout.CanPlaceCard(1, 1, 1, 1));
            // In four columns, a span of 2 that starts at column 3 would need a fifth column.
            Assert.False(layout.CanPlaceCard(0, 3, 2, 1));
            Assert.Throws<LayoutException>(() => layout.PlaceCard(card, 1, 0, 2, 1));
            Assert.True(layout.CanPlaceCard(0, 2, 2, 2));
            Assert.Equal(1, layout.NumCards);
        }

        [Fact]
        public void FreePositionsAndCanonicalOrderGoRowByRow()
        {
            var layout = new AbstractLayout(2);
            var below = layout.PlaceCard(card, 2, 1, 1, 1);
            var hero = layout.PlaceCard(card, 0, 0, 2, 2);

            // Rows 0 and 1 are full, so the search lands on row 2, column 0; with a first argument
            // of 2 it skips row 2, where below holds column 1, and lands on row 3.
            layout.FindNextFreeCardPosition(0, 1, out var row, out var column);
            Assert.Equal((2, 0), (row, column));
            layout.FindNextFreeCardPosition(2, 1, out row, out column);
            Assert.Equal((3, 0), (row, column));

            // Hero was placed second but starts on row 0, so it comes before below, which starts
            // on row 2.
            layout.OrderCardsCanonically();
            Assert.Equal(new[] { hero, below }, layout.Cards);
        }

        [Fact]
        public void RemovingACardFreesItsCellsButNotInACopy()
        {
            var layout = new AbstractLayout(2);
            var top = layout.PlaceCard(card, 0, 0, 2, 1);
            var wide = layout.PlaceCard(card, 1, 0, 2, 2);
            var copy = layout.Copy();

            layout.RemoveCard(wide);

            Assert.Null(layout.GetCardAt(2, 1));
            Assert.Equal(0, layout.GetMaxOccupiedRowIndex());
            Assert.Equal(new[] { top }, layout.Cards);
            // This placement covers rows 1 and 2 of column 1, which succeeds only because removing
            // wide freed them.
            layout.PlaceCard(card, 1, 1, 1, 2);
            Assert.Same(wide, copy.GetCardAt(2, 1));
            Assert.Equal(2, copy.GetMaxOccupiedRowIndex());
        }
    }
}
