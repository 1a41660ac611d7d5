namespace Shared.Core.Infrastructure.Layout
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a standard layout section where each row has a 1x1 card
    /// </summary>
    public class OneColumnStandardSection : FlowSection
    {
        private ICardStream cardStream;

        /// <summary>
        /// Initializes a new instance of the <see cref="OneColumnStandardSection"/> class.
        /// </summary>
        /// <param name="cardStream">The card Stream to use</param>
        /// <param name="maxNumRows">The maximum number of rows to use</param>
        /// <param name="random">The random number generator</param>
        public OneColumnStandardSection(ICardStream cardStream, int maxNumRows, Random random)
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
            // Each card is yielded as soon as it is placed, so a consumer that stops enumerating
            // also stops placement.
            while (this.CanLayoutMoreCards() && this.cardStream.HasMoreCards())
            {
                // Only 1x1 cards are placed, with 1x1 as the fallback.
                AbstractCard newCard = this.PlaceNextCard(CardSizes.Size1x1, CardSizes.Size1x1, this.cardStream);

                if (newCard == null)
                {
                    // A null card means nothing more fits, so the loop stops.
                    break;
                }

                yield return newCard;
            }
        }
    }
}
