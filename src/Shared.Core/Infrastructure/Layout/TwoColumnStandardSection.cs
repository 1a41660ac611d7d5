namespace Shared.Core.Infrastructure.Layout
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A standard card layout section where each row has the same placement sizes with 1x1 then 1x2
    /// </summary>
    public class TwoColumnStandardSection : FlowSection
    {
        private const int MaxNumConsecutiveHeroCards = 4;
        private const int MaxNumConsecutiveTallCards = 2;
        /// <summary>
        /// Column 0 may hold at most this many 2x1 cards in consecutive rows.
        /// </summary>
        private const int MaxNumConsecutiveWideCards = 3;
        private ICardStream cardStream;

        /// <summary>
        /// Gets or sets the uniform card size to use for every card (i.e. 2x1 only for hero feature where the card should be full width instead of mixing 1x2 and 2x1
        /// </summary>
        public CardSizes UniformCardSize
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TwoColumnStandardSection"/> class.
        /// </summary>
        /// <param name="cardStream">The card Stream to use</param>
        /// <param name="maxNumRows">The maximum number of rows to use</param>
        /// <param name="random">The random number generator</param>
        public TwoColumnStandardSection(ICardStream cardStream, int maxNumRows, Random random)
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
            // Default means 1 card on this row
            CardSizes fallbackSizes = this.UniformCardSize == CardSizes.None ? CardSizes.Size2x1 : this.UniformCardSize;
            // Both sizes are Size2x1 unless UniformCardSize is set, in which case everything uses
            // the uniform size.
            CardSizes immediateSizes = this.UniformCardSize == CardSizes.None ? CardSizes.Size2x1 : this.UniformCardSize;
            // Iterator: no card is placed until the caller enumerates. The loop ends when the
            // section is full, the stream runs dry, or a placement fails.
            while (this.CanLayoutMoreCards() && this.cardStream.HasMoreCards())
            {
                CardSizes validSizes = this.GetValidCardSizes();

                AbstractCard newCard = this.PlaceNextCardWithFallback(validSizes, fallbackSizes, immediateSizes, this.cardStream);
                if (newCard == null)
                {
                    break;
                }

                // Handle tall cards
                if (newCard.Width == 1 && newCard.Height == 2)
                {
                    // A 1x2 card needs a second 1x2 beside it to fill both columns of its two
                    // rows.
                    AbstractCard twinCard = this.PlaceNextCard(CardSizes.Size1x2, CardSizes.Size1x2, this.cardStream);
                    if (twinCard == null)
                    {
                        // Remove the card we added replace with a full length card
                        this.RemovePlacedCard(newCard);
                        this.cardStream.PushCard(newCard.Card);
                        break;
                    }

                    // Tall cards are yielded only as a pair, so a rolled-back card is never handed
                    // to the caller.
                    yield return newCard;
                    yield return twinCard;
                }
                else
                {
                    yield return newCard;
                }
            }
        }

        private CardSizes GetValidCardSizes()
        {
            // A uniform size overrides every placement rule below.
            if (this.UniformCardSize != CardSizes.None)
            {
                return this.UniformCardSize;
            }

            CardSizes validSizes = CardSizes.None;
            if (this.CanPlaceTallCard())
            {
                validSizes |= CardSizes.Size1x2;
            }

            if (this.CanPlaceHeroCard())
            {
                validSizes |= CardSizes.Size2x2;
            }

            if (this.CanPlaceWideCard())
            {
                validSizes |= CardSizes.Size2x1;
            }

            return validSizes;
        }

        private bool CanPlaceHeroCard()
        {
            return true;
        }

        private bool CanPlaceTallCard()
        {
            return false;
        }

        private bool CanPlaceWideCard()
        {
            // Wide cards only go in the first column and not in the first two rows
            if (this.ColumnIndex != 0 || this.RowIndex <= 1)
            {
                return false;
            }

            // Only row 2 reaches this point. Rows 0 and 1 can never be wide, so the consecutive
            // limit cannot be reached yet.
            if (this.RowIndex < MaxNumConsecutiveWideCards)
            {
                return true;
            }

            // Checks the previous three rows in column 0. For example, at row 6 it checks rows 5,
            // 4 and 3, and refuses only if all three hold 2x1 cards.
            int maxPrevRowIndex = Math.Max(0, this.RowIndex - MaxNumConsecutiveWideCards);
            for (int testRowIndex = this.RowIndex - 1; testRowIndex >= maxPrevRowIndex; --testRowIndex)
            {
                AbstractCard testCard = this.Layout.GetCardAt(testRowIndex, 0);
                // Assumes column 0 of every earlier row is occupied; an empty cell would throw
                // here.
                if (testCard.Width != 2 || testCard.Height != 1)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
