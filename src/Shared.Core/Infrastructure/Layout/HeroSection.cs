namespace Shared.Core.Infrastructure.Layout
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Represents the hero section where each card is placed with 2wx2h
    /// </summary>
    public class HeroSection : FlowSection
    {
        private ICardStream cardStream;

        /// <summary>
        /// Gets or sets a value indicating whether the section should remove unused extra rows.
        /// </summary>
        public bool ShrinkToFitContent { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether the section should remove incomplete rows.
        /// </summary>
        public bool DiscardPartialRows { get; set; } = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="HeroSection"/> class.
        /// </summary>
        /// <param name="cardStream">The card Stream to use</param>
        /// <param name="maxNumRows">The maximum number of rows to use</param>
        /// <param name="random">The random number generator</param>
        public HeroSection(ICardStream cardStream, int maxNumRows, Random random)
            : base(maxNumRows, random)
        {
            this.cardStream = cardStream;
        }

        /// <summary>
        /// Performs the layout function
        /// </summary>
        /// <param name="useCleanLineBreak">Indicates whether this should be followed by a clean line break</param>
        /// <returns>An enumerable of all the cards touched by this section</returns>
        public override IEnumerable<AbstractCard> DoLayout(bool useCleanLineBreak)
        {
            int startingCardIndex = this.Layout.NumCards;

            while (this.CanLayoutMoreCards() && this.cardStream.HasMoreCards())
            {
                // Width follows the free columns: 0 or 1 left gives 1x2, exactly 3 gives 3x2, and
                // 2 or 4+ gives 2x2. With 4 columns at ColumnIndex 1, 3 are free and a 3x2 card is
                // tried.
                CardSizes heroCardSize = CardSizes.Size2x2;
                int numEmptyColsAvailable = this.Layout.NumColumns - this.ColumnIndex;

                if (numEmptyColsAvailable < 2)
                {
                    heroCardSize = CardSizes.Size1x2;
                }
                else if (numEmptyColsAvailable == 3)
                {
                    heroCardSize = CardSizes.Size3x2;
                }

                // The same size is passed as both size and fallback, so no smaller card is tried.
                AbstractCard newCard = this.PlaceNextCard(heroCardSize, heroCardSize, this.cardStream);

                if (newCard == null)
                {
                    if (this.DiscardPartialRows)
                    {
                        // Removes the cards on the current row; ToList enumerates the result, and
                        // the list is discarded.
                        SectionLineBreakHelpers.RemoveCardsFromRows(this.Layout, this.cardStream, this.RowIndex, this.RowIndex + 1).ToList();
                    }

                    if (this.ShrinkToFitContent)
                    {
                        // Ends the section at the current row so unused rows below are not kept.
                        this.SetEndRow(this.RowIndex);
                    }

                    break;
                }
            }

            if (useCleanLineBreak)
            {
                // A clean line break here removes the current row's cards, which may run after the
                // partial-row removal above.
                SectionLineBreakHelpers.RemoveCardsFromRows(this.Layout, this.cardStream, this.RowIndex, this.RowIndex + 1).ToList();
            }

            int cardIndex = startingCardIndex;
            while (cardIndex < this.Layout.NumCards)
            {
                yield return this.Layout.GetCardAt(cardIndex);
                ++cardIndex;
            }
        }
    }
}
