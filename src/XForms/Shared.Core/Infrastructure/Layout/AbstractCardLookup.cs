namespace Shared.Core.Infrastructure.Layout
{
    /// <summary>
    /// Util class to help with information about Grid items based off an AbstractLayout:
    /// Useful for things like calculating card margins, column spans, etc...
    /// </summary>
    /// 
    public class AbstractCardLookup : ICardLookup
    {
        #region Properties and member vars to set

        /// <summary>
        /// Layout instance to use for the GridCard calculations.
        /// </summary>
        public AbstractLayout Layout { get; set; }

        /// <summary>
        /// Base margin size in pixels for cards (added to any additional margins specified).
        /// </summary>
        public int BaseMarginPx { get; set; }

        /// <summary>
        /// Left margin for cards (added to base margin).
        /// </summary>
        public int LeftMarginPx { get; set; }

        /// <summary>
        /// Top margin for cards (added to base margin).
        /// </summary>
        public int TopMarginPx { get; set; }

        /// <summary>
        /// Right margin for cards (added to base margin).
        /// </summary>
        public int RightMarginPx { get; set; }

        /// <summary>
        /// Bottom margin for cards (added to base margin).
        /// </summary>
        public int BottomMarginPx { get; set; }

        /// <summary>
        /// A Full bleed margin is a -XXpx margin (where XX is left, top, right, or bottom margin) which extends
        /// the content to the very edge of the screen/window without spacing between cards. All cards on the left side
        /// will get a left full bleed margin, all cards on the top side will get a top full bleed margin, all cards
        /// on the right side will get a right full bleed margin, and all cards on the bottom will get a bottom full
        /// bleed margin.
        /// 
        /// If this option is true, cards in the first row of the layout will get the negative full bleed margin
        /// (if the sile is right then the right negative margin will be used etc...). If this value is false negative
        /// margins will not be used.
        /// </summary>
        public bool UseFirstRowFullBleedMargins { get; private set; }

        /// <summary>
        /// Gets or sets information about the current card layout style.
        /// </summary>
        public CardLayoutStyleInfo LayoutStyleInfo { get; set; }

        #endregion

        #region ICardLookup Implementation

        public GridCardInfo GetCardInfo(int position)
        {
            // Returns null when there is no layout or the position is outside 0..NumCards-1, so
            // callers must check. The cast throws if the card's Card is not an
            // IContentCardViewModel.
            if ((Layout != null) && (position >= 0) && (position < Layout.NumCards))
            {
                var card = Layout.GetCardAt(position);
                var contentCard = (Core.ViewModels.Content.IContentCardViewModel)card.Card;
                // The layout card's Height and Width become RowSpan and ColumnSpan. The content
                // card's unit width and height fill Width and Height.
                return new GridCardInfo(position, card.RowIndex, card.ColumnIndex, card.Height, card.Width,
                    contentCard.UnitWidth, contentCard.UnitHeight);
            }

            return null;
        }

        public int GetNumColumns()
        {
            return Layout?.NumColumns ?? 0;
        }

        public int GetNumRows()
        {
            if (Layout != null)
            {
                // The row count is the highest occupied index plus one, e.g. a max index of 3
                // gives 4 rows.
                return Layout.GetMaxOccupiedRowIndex() + 1;
            }

            return 0;
        }

        public int GetNumCards()
        {
            return Layout?.NumCards ?? 0;
        }

        /// <summary>
        /// The layout dimensions are not used. Each side is base plus its own margin, e.g. base 10
        /// and left 6 give 16.
        /// </summary>
        public (int, int, int, int) GetLayoutPaddingPx(int layoutWidthPx, int layoutHeightPx,
            int layoutWidthDp, int layoutHeightDp)
        {
            if (Layout == null)
            {
                return (0, 0, 0, 0);
            }
            else
            {
                return (
                    BaseMarginPx + LeftMarginPx,
                    BaseMarginPx + TopMarginPx,
                    BaseMarginPx + RightMarginPx,
                    BaseMarginPx + BottomMarginPx
                    );
            }
        }

        /// <summary>
        /// The position must be within 0..NumCards-1. Only first-row cards under full bleed differ
        /// from a uniform BaseMarginPx on all sides.
        /// </summary>
        public (int, int, int, int) GetCardMarginPx(int position, int layoutWidthPx, int layoutHeightPx,
            int layoutWidthDp, int layoutHeightDp)
        {
            if (Layout == null)
            {
                return (0, 0, 0, 0);
            }
            else
            {
                var left = BaseMarginPx;
                var top = BaseMarginPx;
                var right = BaseMarginPx;
                var bottom = BaseMarginPx;

                var card = Layout.GetCardAt(position);
                // Full bleed pulls the top and outer edges out by BaseMarginPx and narrows inner
                // edges to a fifth of it, leaving bottom alone. With base 20, a middle first-row
                // card gets (4, -20, 4, 20). Integer division makes base 12 give 2.
                if (UseFullBleedMargin(card))
                {
                    top = -BaseMarginPx;
                    if (card.ColumnIndex == 0)
                    {
                        left = -BaseMarginPx;
                    }
                    else
                    {
                        left = BaseMarginPx / 5; // gutter between cards
                    }

                    // A card reaches the right edge when its start column plus span equals
                    // NumColumns. A card spanning every column gets negative margins on both
                    // sides.
                    if (card.ColumnIndex + card.Width == Layout.NumColumns)
                    {
                        right = -BaseMarginPx;
                    }
                    else
                    {
                        right = BaseMarginPx / 5; // gutter between cards
                    }
                }

                return (left, top, right, bottom);
            }
        }

        private bool UseFullBleedMargin(AbstractCard card)
        {
            return (UseFirstRowFullBleedMargins                          // The parent layout manager has full bleed margins turned on
                    && (LayoutStyleInfo != null)                         // We know about the current layout style
                    && (LayoutStyleInfo.StyleName != "TextCardLayoutStyle")  // Full bleed margins are not supported by the TextCardLayoutStyle
                    && (card.RowIndex == 0));                            // This is a card in the first row
        }

        #endregion
    }
}
