namespace Shared.Core.Infrastructure.Layout
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// Base class for standard layout sections
    /// </summary>
    public abstract class FlowSection : ISection
    {
        /// <summary>
        /// Max num rows value for infinitely sized sections
        /// </summary>
        public const int InfiniteRows = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="FlowSection"/> class.
        /// </summary>
        /// <param name="maxNumRows">The maximum number of rows to use</param>
        /// <param name="random">The random number generator</param>
        public FlowSection(int maxNumRows, Random random)
        {
            if (maxNumRows < 0 && maxNumRows != InfiniteRows)
            {
                throw new ArgumentException("Invalid value for maxmimum number of rows", nameof(maxNumRows));
            }

            this.MaxNumRows = maxNumRows;
            this.Random = random ?? throw new ArgumentNullException(nameof(random));
        }

        /// <inheritdoc />
        public bool IsInitialized
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the layout that holds the cards for this section
        /// </summary>
        protected AbstractLayout Layout
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the random number generator
        /// </summary>
        protected Random Random
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the starting row index
        /// </summary>
        protected int StartRow
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the starting column index
        /// </summary>
        protected int StartColumn
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the end row index
        /// </summary>
        protected int EndRow
        {
            get
            {
                return this.StartRow + this.MaxNumRows;
            }
        }

        /// <summary>
        /// Gets the current row index
        /// </summary>
        protected int RowIndex
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the current column index in the current row
        /// </summary>
        protected int ColumnIndex
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the maximum number of rows
        /// </summary>
        protected int MaxNumRows
        {
            get;
            private set;
        }

        /// <inheritdoc />
        public virtual void Initialize(AbstractLayout layout, int startRow, int startColumn)
        {
            this.IsInitialized = true;
            this.Layout = layout;
            this.StartRow = startRow;
            this.StartColumn = startColumn;
            this.RowIndex = startRow;
            this.ColumnIndex = startColumn;
            this.Layout.Reserve(this.EndRow);
        }

        /// <inheritdoc />
        public bool CanLayoutMoreCards()
        {
            return this.MaxNumRows == InfiniteRows || this.RowIndex < this.EndRow;
        }
        
        /// <inheritdoc />
        public abstract IEnumerable<AbstractCard> DoLayout(bool useCleanLineBreak);

        /// <summary>
        /// Advances the current position to the next free card card
        /// </summary>
        protected void AdvanceToNextFreeCardPosition()
        {
            this.Layout.FindNextFreeCardPosition(this.RowIndex, this.ColumnIndex, out int rowIndex, out int columnIndex);
            this.RowIndex = rowIndex;
            this.ColumnIndex = columnIndex;
        }

        /// <summary>
        /// Sets the current row and column
        /// </summary>
        /// <param name="rowIndex">The row index to set</param>
        /// <param name="columnIndex">The column index to set</param>
        protected void SetCurrentRowColumn(int rowIndex, int columnIndex)
        {
            this.RowIndex = rowIndex;
            this.ColumnIndex = columnIndex;
        }

        /// <summary>
        /// Sets the ending row of this section (should only be used after layout is complete to optimize size)
        /// </summary>
        /// <param name="rowIndex">The row index to set</param>
        protected void SetEndRow(int rowIndex)
        {
            this.MaxNumRows = Math.Max(0, rowIndex - this.StartRow);
        }

        /// <summary>
        /// Places a card in the current layout position
        /// </summary>
        /// <param name="targetCardSizes">The target card sizes</param>
        /// <param name="immediateCardSizes">The immediate card sizes to allow</param>
        /// <param name="stream">The card stream to use</param>
        /// <returns>The placed card, or null if no card could be placed</returns>
        protected AbstractCard PlaceNextCard(CardSizes targetCardSizes, CardSizes immediateCardSizes, ICardStream stream)
        {
            foreach (CardInfo item in stream.GetCards(this.Layout, this.RowIndex, this.ColumnIndex))
            {
                CardSizes supportedSizes;
                switch (item.PlacementInfo.PlacementType)
                {
                    case CardPlacementType.Regular:
                        supportedSizes = targetCardSizes & item.PlacementInfo.CardSizes;
                        break;

                    case CardPlacementType.Immediate:
                        supportedSizes = immediateCardSizes & item.PlacementInfo.CardSizes;
                        break;

                    default:
                        throw new LayoutException("Unhandled CardPlacementType - " + item.PlacementInfo.PlacementType.ToString());
                }

                if (supportedSizes != CardSizes.None)
                {
                    int width;
                    int height;
                    CardSizes sizeToPlace = CardSizeHelpers.PickRandomCardSize(this.Random, supportedSizes);

                    CardSizeHelpers.GetSize(sizeToPlace, out width, out height);
                    AbstractCard placedCard = this.Layout.PlaceCard(item.Card, this.RowIndex, this.ColumnIndex, width, height);

                    if (!stream.TryConsumeCard(placedCard, this.Layout))
                    {
                        throw new LayoutException(string.Format(
                                CultureInfo.InvariantCulture,
                                "Stream error, failed to consume card at position=({0},{1}), width={2}, height={3}",
                                this.RowIndex, this.ColumnIndex, width, height));
                    }

                    this.AdvanceToNextFreeCardPosition();
                    return placedCard;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes a card
        /// </summary>
        /// <param name="card">The card to remove</param>
        protected void RemovePlacedCard(AbstractCard card)
        {
            this.Layout.RemoveCard(card);
            this.RowIndex = card.RowIndex;
            this.ColumnIndex = card.ColumnIndex;
        }

        /// <summary>
        /// Places a card in the current layout position with a fallback sizing if targetted card sizes are not available
        /// </summary>
        /// <param name="targetCardSizes">The target card sizes</param>
        /// <param name="fallbackSizes">The fallback card sizes</param>
        /// <param name="immediateCardSizes">The immediate card sizes to allow</param>
        /// <param name="stream">The card stream to use</param>
        /// <returns>The placed card, or null if no card could be placed</returns>
        protected AbstractCard PlaceNextCardWithFallback(CardSizes targetCardSizes, CardSizes fallbackSizes, CardSizes immediateCardSizes, ICardStream stream)
        {
            AbstractCard newCard = this.PlaceNextCard(targetCardSizes, immediateCardSizes, stream);
            if (newCard == null)
            {
                newCard = this.PlaceNextCard(fallbackSizes, immediateCardSizes, stream);
            }

            return newCard;
        }

        /// <summary>
        /// Gets the valid layout card sizes
        /// </summary>
        /// <param name="rowIndex">The row index to check</param>
        /// <param name="columnIndex">The column index to check</param>
        /// <returns>The card sizes that fit in the free space at the given position</returns>
        protected CardSizes GetValidCardPlacementSizes(int rowIndex, int columnIndex)
        {
            if (this.Layout.GetCardAt(rowIndex, columnIndex) != null)
            {
                return CardSizes.None;
            }

            CardSizes resultTypes = CardSizes.Size1x1;

            int cardColumnIndex1 = columnIndex + 1;
            int cardColumnIndex2 = columnIndex + 2;
            bool colPlus1Bounds = cardColumnIndex1 < this.Layout.NumColumns;
            bool colPlus2Bounds = cardColumnIndex2 < this.Layout.NumColumns;
            bool rowPlus1Available = colPlus1Bounds && this.Layout.GetCardAt(rowIndex, cardColumnIndex1) == null;
            bool rowPlus2Available = colPlus2Bounds && this.Layout.GetCardAt(rowIndex, cardColumnIndex2) == null;

            int cardRowIndex1 = rowIndex + 1;
            int cardRowIndex2 = rowIndex + 2;
            bool rowPlus1Bounds = this.MaxNumRows == InfiniteRows || cardRowIndex1 < this.EndRow;
            bool rowPlus2Bounds = this.MaxNumRows == InfiniteRows || cardRowIndex2 < this.EndRow;
            bool colPlus1Available = rowPlus1Bounds && this.Layout.GetCardAt(cardRowIndex1, columnIndex) == null;
            bool colPlus2Available = rowPlus2Bounds && this.Layout.GetCardAt(cardRowIndex2, columnIndex) == null;

            bool rowPlus1ColPlus1Available = rowPlus1Bounds && colPlus1Bounds && this.Layout.GetCardAt(cardRowIndex1, cardColumnIndex1) == null;
            bool rowPlus1ColPlus2Available = rowPlus1Bounds && colPlus2Bounds && this.Layout.GetCardAt(cardRowIndex1, cardColumnIndex2) == null;

            if (colPlus1Available)
            {
                resultTypes |= CardSizes.Size1x2;
                if (colPlus2Available)
                {
                    resultTypes |= CardSizes.Size1x3;
                }
            }

            if (rowPlus1Available && colPlus1Available && rowPlus1ColPlus1Available)
            {
                resultTypes |= CardSizes.Size2x2;
                if (rowPlus2Available && rowPlus1ColPlus2Available)
                {
                    resultTypes |= CardSizes.Size3x2;
                }
            }

            return resultTypes;
        }

        /// <summary>
        /// Creates a clean line break that sets the end of this section, and clears any partial columns in remaining rows
        /// </summary>
        /// <param name="cardStream">The card stream of this section</param>
        protected void CreateCleanLineBreak(ICardStream cardStream)
        {
            // First see if we can find a row that is completely full
            int lastFullRowIndex = this.FindLastFullRowWithoutAHeroCard(cardStream);
            if (lastFullRowIndex >= 0)
            {
                int endRowIndex = Math.Min(this.RowIndex, this.Layout.NumRows - 1);
                for (int rowIndex = lastFullRowIndex + 1; rowIndex <= endRowIndex; ++rowIndex)
                {
                    for (int colIndex = 0; colIndex < this.Layout.NumColumns; ++colIndex)
                    {
                        AbstractCard card = this.Layout.GetCardAt(rowIndex, colIndex);
                        if (card != null)
                        {
                            this.Layout.RemoveCard(card);
                            cardStream.PushCard(card.Card);

                            if (card.RowIndex <= lastFullRowIndex)
                            {
                                // Re-insert the card with some space cropped
                                int replacementWidth = 1;
                                int replacementHeight = lastFullRowIndex - card.RowIndex + 1;
                                AbstractCard replacementCard = this.Layout.PlaceCard(card.Card, card.RowIndex, card.ColumnIndex, replacementWidth, replacementHeight);
                                if (!cardStream.TryConsumeCard(replacementCard, this.Layout))
                                {
                                    throw new LayoutException(string.Format(
                                        CultureInfo.InvariantCulture,
                                        "Stream error, failed to consume card at position=({0},{1}), width={2}, height={3}",
                                        this.RowIndex, this.ColumnIndex, replacementWidth, replacementHeight));
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // No rows currently have full cards, remove first row's cards and replace with resizable cards
                List<ICard> cardsToRepack = new List<ICard>();
                for (int rowIndex = this.StartRow; rowIndex < this.Layout.NumRows; ++rowIndex)
                {
                    for (int colIndex = 0; colIndex < this.Layout.NumColumns; ++colIndex)
                    {
                        AbstractCard card = this.Layout.GetCardAt(rowIndex, colIndex);
                        if (card != null)
                        {
                            this.Layout.RemoveCard(card);
                            if (cardStream.IsCardResizable(card.Card))
                            {
                                cardStream.PushCard(card.Card);
                                cardsToRepack.Add(card.Card);
                            }
                        }
                    }
                }

                int numRows = cardsToRepack.Count / this.Layout.NumColumns;
                if (numRows == 0 && this.Layout.NumCards == 0)
                {
                    numRows = 1;
                }

                this.SetCurrentRowColumn(this.StartRow, 0);

                int cardsIndex = 0;
                for (int rowIndex = 0; rowIndex < numRows && cardsIndex < cardsToRepack.Count; ++rowIndex)
                {
                    for (int colIndex = 0; colIndex < this.Layout.NumColumns && cardsIndex < cardsToRepack.Count;)
                    {
                        this.PlaceNextCard(CardSizes.Size1x1, CardSizes.Size1x1, cardStream);

                        ++cardsIndex;
                        ++colIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the last full row without a hero card
        /// </summary>
        /// <param name="cardStream">The card stream to use</param>
        /// <returns>The last full row without a hero card index or negative if no full rows were found</returns>
        protected int FindLastFullRowWithoutAHeroCard(ICardStream cardStream)
        {
            int searchRowIndex = Math.Min(this.RowIndex, this.Layout.NumRows - 1);
            while (searchRowIndex >= this.StartRow)
            {
                bool allCardsResizable = true;
                for (int colIndex = 0; colIndex < this.Layout.NumColumns; ++colIndex)
                {
                    AbstractCard card = this.Layout.GetCardAt(searchRowIndex, colIndex);
                    if (card == null || (card.Width == 2 && card.Height == 2) || !cardStream.IsCardResizable(card.Card))
                    {
                        allCardsResizable = false;
                    }
                }

                if (allCardsResizable)
                {
                    return searchRowIndex;
                }

                --searchRowIndex;
            }

            return -1;
        }
    }
}
