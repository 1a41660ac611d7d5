using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Screen;

namespace Shared.Core.Infrastructure.Layout
{
    /// <summary>
    /// Style that returns Text card layout types depending on the screen size in the GetCurrentStyleInfo call
    /// </summary>
    public class TextCardLayoutStyle : ICardLayoutStyle
    {
        #region Constants and member vars

        /// <summary>
        /// Width bands: below 350 is TwoColumnSlim, 350 to 589 is TwoColumnWide, 590 to 724 is
        /// FourColumnUltraSlim, and 725 up is FourColumnWide.
        /// </summary>
        private const int MinTwoColumnWideWidthDp = 350;
        private const int MinFourColumnUltraSlimWidthDp = 590;
        private const int MinFourColumnSlimWidthDp = 725;
        private const int MinFourColumnWideWidthDp = 900;

        private readonly IStrings strings;
        private readonly IScreen screen;

        #endregion

        #region Constructors

        public TextCardLayoutStyle(IStrings strings, IScreen screen)
        {
            this.strings = strings;
            this.screen = screen;
        }

        #endregion

        #region Implementation of ICardLayoutStyle

        /// <summary>
        /// Gets a unique string identifying this card layout style.
        /// </summary>
        public string StyleName => "TextCardLayoutStyle";

        public string DisplayName
        {
            get { return strings.GetString("LayoutTextOnly"); }
        }

        /// <summary>
        /// Gets information about the current card layout style. Text Card layout style returns
        /// the 2 and 4 column layout types depending on the screen size. When 4 columns are shown, we 
        /// return the ultra slim or wide layout types depending on the screen width.
        /// </summary>
        public CardLayoutStyleInfo GetCurrentStyleInfo()
        {
            string layoutType;
            // There is no tablet check here, so a phone 590 dip or wider also gets 4 columns.
            double screenWidth = screen.WidthDip;
            int numOfColumns = 0;

            // we use slim and wide layouts depending on width of the screen
            if (screenWidth < MinTwoColumnWideWidthDp)
            {
                layoutType = TextCardLayoutType.TwoColumnSlim.ToString();
                numOfColumns = 2;
            }
            else if (screenWidth < MinFourColumnUltraSlimWidthDp)
            {
                layoutType = TextCardLayoutType.TwoColumnWide.ToString();
                numOfColumns = 2;
            }
            else if (screenWidth < MinFourColumnSlimWidthDp)
            {
                layoutType = TextCardLayoutType.FourColumnUltraSlim.ToString();
                numOfColumns = 4;
            }
            else
            {
                layoutType = TextCardLayoutType.FourColumnWide.ToString();
                numOfColumns = 4;
            }

            // The style name must equal StyleName. AbstractCardLookup compares against the same
            // string to turn off full bleed margins.
            return new CardLayoutStyleInfo("TextCardLayoutStyle", layoutType, numOfColumns, (int)System.Math.Round(screen.WidthDip / numOfColumns));
        }

        #endregion

    }

    /// <summary>
    /// Type safe version of TextCardLayoutType
    /// </summary>
    public class TextCardLayoutTypeExtensions
    {
        /// <summary>
        /// This is not an extension method. Parsing is case-sensitive, accepts numeric strings, and
        /// throws ArgumentException for null or unmatched names.
        /// </summary>
        public static TextCardLayoutType Create(string layoutType)
        {
            TextCardLayoutType result;
            if (!System.Enum.TryParse(layoutType, out result))
            {
                throw new System.ArgumentException("Invalid text card layout type '" + layoutType + "'", nameof(layoutType));
            }
            return result;
        }
    }
}
