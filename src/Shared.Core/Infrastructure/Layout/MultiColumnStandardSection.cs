namespace Shared.Core.Infrastructure.Layout
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a standard layout section where each row has an number of cards matching Layout.NumColumns
    /// and each card can be 1x1 or taller
    /// </summary>
    public class MultiColumnStandardSection : FlowSection
    {
        private ICardStream cardStream;

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiColumnStandardSection"/> class.
        /// </summary>
        /// <param name="cardStream">The card Stream to use</param>
        /// <param name="maxNumRows">The maximum number of rows to use</param>
        /// <param name="random">The random number generator</param>
        public MultiColumnStandardSection(ICardStream cardStream, int maxNumRows, Random random)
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
                CardSizes validSizes = this.GetValidCardPlacementSizes(this.RowIndex, this.ColumnIndex);
                AbstractCard newCard;
                if ((this.RowIndex == this.StartRow + 4) && (this.ColumnIndex == 0))
                {
                    newCard = this.PlaceNextCardWithFallback(CardSizes.Size2x2, CardSizes.Size1x1, validSizes, this.cardStream);
                }
                else
                {
                    CardSizes targetSizes = this.GetValidCardSizes();
                    newCard = this.PlaceNextCardWithFallback(targetSizes, CardSizes.Size1x1, validSizes, this.cardStream);
                }

                if (newCard == null)
                {
                    break;
                }
            }

            if (useCleanLineBreak)
            {
                this.CreateCleanLineBreak(this.cardStream);
            }

            int cardIndex = startingCardIndex;
            while (cardIndex < this.Layout.NumCards)
            {
                yield return this.Layout.GetCardAt(cardIndex);
                ++cardIndex;
            }
        }

        private CardSizes GetValidCardSizes()
        {
            CardSizes validSizes = CardSizes.None;

            // Cannot place double height (tall) cards if not enough rows left
            if ((this.RowIndex + 1) < this.EndRow)
            {
                validSizes = CardSizes.Size1x2;
            }

            return validSizes;
        }
    }
}
