namespace Shared.Core.Infrastructure.Layout
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    ///  Represents one of the most common card layouts where cards are placed in 1x1, 1x2, or 2x2 and there are always 2 cards per row.
    /// </summary>
    public class MosaicSection : FlowSection
    {
        private ICardStream cardStream;

        /// <summary>
        /// Gets or sets the uniform card size to use for every card instead of mixing 1x1, 1x2, 2x2
        /// </summary>
        public CardSizes UniformCardSize { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MosaicSection"/> class.
        /// </summary>
        /// <param name="cardStream">The card stream to pull cards from</param>
        /// <param name="maxNumRows">The maximum number of rows to lay out this section</param>
        /// <param name="random">The random number generator</param>
        public MosaicSection(ICardStream cardStream, int maxNumRows, Random random)
            : base(maxNumRows, random)
        {
            this.cardStream = cardStream;
        }

        /// <inheritdoc />
        public override void Initialize(AbstractLayout layout, int startRow, int startColumn)
        {
            base.Initialize(layout, startRow, startColumn);
        }

        /// <summary>
        /// Does the layout for this section
        /// </summary>
        /// <param name="useCleanLineBreak">Indicates if this section should end with a clean line break</param>
        /// <returns>An enumerable of all the cards laid out by this section</returns>
        public override IEnumerable<AbstractCard> DoLayout(bool useCleanLineBreak)
        {
            // Used whenever the randomly picked size cannot be placed.
            CardSizes fallbackSizes = CardSizes.Size2x1;
            int startingCardIndex = this.Layout.NumCards;

            while (this.CanLayoutMoreCards() && this.cardStream.HasMoreCards())
            {
                CardSizes validSizes = this.GetValidCardSizes();
                // Picks one size from the values in validSizes; with UniformCardSize set, that is
                // the only choice.
                CardSizes sizeToPlace = CardSizeHelpers.PickRandomCardSize(this.Random, validSizes);
                // Limits immediate sizes to widths that fit the free columns. With 4 columns at
                // ColumnIndex 3, only width-1 sizes remain.
                CardSizes immediateSizes = CardSizeHelpers.RestrictCardSizeWidth(CardSizes.All, this.Layout.NumColumns - this.ColumnIndex);
                AbstractCard newCard = this.PlaceNextCardWithFallback(sizeToPlace, fallbackSizes, immediateSizes, this.cardStream);

                // Runs even when no card was placed, before the loop exits.
                this.AdvanceToNextFreeCardPosition();

                if (newCard == null)
                {
                    break;
                }
            }

            if (useCleanLineBreak)
            {
                SectionLineBreakHelpers.CreateCleanLineBreak(this.Layout, this.cardStream, this.StartRow);
            }

            // Yields cards from this section's start to the final count, after any clean line
            // break has changed the layout.
            int i = startingCardIndex;
            while (i < this.Layout.NumCards)
            {
                yield return this.Layout.GetCardAt(i);
                ++i;
            }
        }

        /// <summary>
        /// UniformCardSize wins when set. Otherwise more than 2 free columns allow 2x2 and fewer
        /// fall back to 2x1. With 4 columns, ColumnIndex 1 gives 3 free and 2x2; ColumnIndex 2
        /// gives 2 free and 2x1.
        /// </summary>
        private CardSizes GetValidCardSizes()
        {
            if (this.UniformCardSize != CardSizes.None)
            {
                return this.UniformCardSize;
            }

            if (this.Layout.NumColumns - this.ColumnIndex > 2)
            {
                return CardSizes.Size2x2;
            }

            return CardSizes.Size2x1;
        }
    }
}
