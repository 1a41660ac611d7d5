using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Screen;

namespace Shared.Core.Infrastructure.Layout
{
    /// <summary>
    /// Standard styles we support.
    /// </summary>
    public enum StandardCardLayoutType
    {
        MobileTwoColumns,
        TabletFourColumns,
        TabletSixColumns,
        /// <summary>
        /// These aliases share values with the names above, so SingleColumn is MobileTwoColumns,
        /// and ToString on either may give either name.
        /// </summary>
        SingleColumn = MobileTwoColumns,
        TwoColumn = TabletFourColumns,
        ThreeColumn = TabletSixColumns
    }

    /// <summary>
    /// Type safe enum of StandardCardLayoutType
    /// </summary>
    public static class StandardCardLayoutTypeExtensions
    {
        /// <summary>
        /// True if this is a Mobile layout type, false if this is a Tablet layout.
        /// </summary>
        /// <returns></returns>
        public static bool IsMobileLayout(this StandardCardLayoutType layoutType)
        {
            return layoutType == StandardCardLayoutType.MobileTwoColumns;
        }

        /// <summary>
        /// True if this is a Tablet layout, false if this is a mobile layout.
        /// </summary>
        /// <returns></returns>
        public static bool IsTabletLayout(this StandardCardLayoutType layoutType)
        {
            // Any value other than MobileTwoColumns, including undefined casts, counts as tablet.
            return !layoutType.IsMobileLayout();
        }

        /// <summary>
        /// Gets the number columns for a standard layout type.
        /// </summary>
        /// <returns></returns>
        public static int GetNumColumnsForLayoutType(this StandardCardLayoutType layoutType)
        {
            // Currently we don't use the standard layout type to enforce art but since we won't
            // have 8 column support we only support 2, 4, 6
            switch (layoutType)
            {
                case StandardCardLayoutType.MobileTwoColumns:
                    return 2;

                case StandardCardLayoutType.TabletFourColumns:
                    return 4;

                case StandardCardLayoutType.TabletSixColumns:
                    return 6;

                // Values outside the defined members, such as cast integers, get 4 columns.
                default:
                    return 4;
            }
        }

        /// <summary>
        /// Parsing is case-sensitive and also accepts numeric strings, including numbers with no
        /// defined member. Null or unmatched names throw ArgumentException.
        /// </summary>
        public static StandardCardLayoutType Create(this string layoutType)
        {
            StandardCardLayoutType result;
            if (!System.Enum.TryParse(layoutType, out result))
            {
                throw new System.ArgumentException("Invalid layout type '" + layoutType + "'", nameof(layoutType));
            }
            return result;
        }
    }

    /// <summary>
    /// In the standard layout style if we are on a tablet the number of columns depends on the available space, so we need to provide
    /// a variable CardLayoutType. 
    /// 
    /// 
    /// If we are on a mobile device that is not a tablet then we provide 2 columns
    /// 
    /// </summary>
    public class StandardCardLayoutStyle : ICardLayoutStyle
    {
        #region Constants and member vars

        /// <summary>
        /// Minimum width to switch to 6 columns on a tablet, less than this will display the 4 column layout
        /// </summary>
        private const int MinTabletSixColumnWidthDp = 950;

        private readonly IStrings strings;
        private readonly IScreen screen;

        #endregion

        #region Constructors

        public StandardCardLayoutStyle(IStrings strings, IScreen screen)
        {
            this.screen = screen;
            this.strings = strings;
        }

        #endregion

        #region ICardLayoutStyle Implementation

        /// <summary>
        /// Gets a unique string identifying this card layout style.
        /// </summary>
        public string StyleName => "StandardCardLayoutStyle";

        public string DisplayName
        {
            get { return strings.GetString("LayoutDefault"); }
        }

        /// <summary>
        /// Gets information about the current card layout style. Standard Card layout style returns
        /// the 6 column or 4 column layout types depending on available area on the screen.
        /// </summary>
        public CardLayoutStyleInfo GetCurrentStyleInfo()
        {
            string layoutType;
            int numOfColumns = 0;
            int approximateColumnWidthDip = 0;

            // Phones always get 2 columns whatever their width. Tablets get 4 below 950 dip and 6
            // from 950 up, e.g. a 1200 dip tablet gets 6 columns of about 200 dip.
            if (!screen.IsTablet)
            {
                // MobileTwoColumns shares its value with SingleColumn, so the stored name may be
                // either. Parsing it back with Create gives the same value.
                layoutType = StandardCardLayoutType.MobileTwoColumns.ToString();
                numOfColumns = 2;
                approximateColumnWidthDip = (int)System.Math.Round(screen.WidthDip / numOfColumns);
            }
            else if (screen.WidthDip < MinTabletSixColumnWidthDp)
            {
                layoutType = StandardCardLayoutType.TabletFourColumns.ToString();
                numOfColumns = 4;
                approximateColumnWidthDip = (int)System.Math.Round(screen.WidthDip / numOfColumns);
            }
            else
            {
                layoutType = StandardCardLayoutType.TabletSixColumns.ToString();
                numOfColumns = 6;
                approximateColumnWidthDip = (int)System.Math.Round(screen.WidthDip / numOfColumns);
            }

            // The style name must equal StyleName. AbstractCardLookup and CardLayoutStyleInfo
            // equality both compare it as a plain string.
            return new CardLayoutStyleInfo("StandardCardLayoutStyle", layoutType, numOfColumns, approximateColumnWidthDip);
        }

        #endregion
    }
}
