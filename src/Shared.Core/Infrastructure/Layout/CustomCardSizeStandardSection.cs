namespace Shared.Core.Infrastructure.Layout
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents the section where cards can be flowing in one by one, being up scaled, and adding mode rows if necessary
    /// </summary>
    public class CustomCardSizeStandardSection : FlowSection
    {
        private ICardStream cardStream;

        /// <summary>
        /// Gets or sets the card size for the standard cards, defaults to CardSizes.Size1x1
        /// </summary>
        public CardSizes CardSize
        {
            get;
            set;
        } = CardSizes.Size1x1;

        /// <summary>
        /// Gets or sets the card size for the immediate cards, defaults to CardSizes.Size1x1
        /// </summary>
        public CardSizes ImmediateSizes
        {
            get;
            set;
        } = CardSizes.Size1x1;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomCardSizeStandardSection"/> class.
        /// </summary>
        /// <param name="cardStream">The card stream to place cards from</param>
        /// <param name="maxNumRows">The maximum number of rows to use</param>
        /// <param name="random">The random number generator</param>
        public CustomCardSizeStandardSection(ICardStream cardStream, int maxNumRows, Random random)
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
            // The count is taken before placement so the final loop yields only cards added by
            // this section, not cards placed earlier in the layout.
            int startingCardIndex = this.Layout.NumCards;

            // DoLayout is an iterator, so nothing here runs until the result is enumerated; an
            // enumeration that is never started places no cards.
            while (this.CanLayoutMoreCards() && this.cardStream.HasMoreCards())
            {
                // The fallback is always 1x1, whatever CardSize is set to.
                AbstractCard newCard = this.PlaceNextCardWithFallback(this.CardSize, CardSizes.Size1x1, this.ImmediateSizes, this.cardStream);

                // A null card means nothing could be placed; stopping here avoids looping while
                // the stream still reports cards.
                if (newCard == null)
                {
                    break;
                }
            }

            if (useCleanLineBreak)
            {
                SectionLineBreakHelpers.CreateCleanLineBreak(this.Layout, this.cardStream, this.StartRow);
            }

            // This loop runs after the line break, so it yields the cards present once the break
            // is done.
            int cardIndex = startingCardIndex;
            while (cardIndex < this.Layout.NumCards)
            {
                yield return this.Layout.GetCardAt(cardIndex);
                ++cardIndex;
            }
        }
    }
}
