/*
 * Sets pool caps for the text card style only. It parses the layout type name into
 * TextCardLayoutType and sends the single- and two-column layouts to one sizing branch and the
 * three four-column layouts to another. As in the standard pool, the last applied info is cached,
 * so an equal info causes no work, and any change clears the shared pool first.
 */
using System;
using AndroidX.RecyclerView.Widget;
using Shared.Core.Infrastructure.Layout;

namespace Shared.Android.Views.Content
{
    public class TextContentCardLayoutRecycledViewPool : IContentCardLayoutRecycledViewPool
    {
        private const int TwoColumnMaxTextCards = 24;
        private const int TwoColumnMaxSponsoredContentCards = 4;
        private const int TwoColumnMaxHeroCards = 8;
        private const int TwoColumnMaxSpotlightCards = 4;

        private const int FourColumnMaxTextCards = 48;
        private const int FourColumnMaxSponsoredContentCards = 6;
        private const int FourColumnMaxHeroCards = 12;
        private const int FourColumnMaxSpotlightCards = 4;

        private RecyclerView.RecycledViewPool pool;
        private CardLayoutStyleInfo currentInfo;
        private bool isInitialized;

        public TextContentCardLayoutRecycledViewPool(RecyclerView.RecycledViewPool pool)
        {
            this.pool = pool;
        }

        public void SetPoolMaxSizes(CardLayoutStyleInfo info)
        {
            // Every other style name is rejected with an exception.
            if (info.StyleName != "TextCardLayoutStyle")
            {
                throw new Exception("TextContentCardLayoutRecycledViewPool cannot handle non-TextCardLayoutStyle style named " + info.StyleName);
            }

            if (!isInitialized || !info.Equals(currentInfo))
            {
                // The pool is cleared before parsing, so an unparsable layout type still leaves
                // the pool empty while currentInfo and isInitialized are unchanged.
                pool.Clear();

                // Enum.TryParse matches names case-sensitively: "TwoColumn" parses but "twocolumn"
                // does not. A numeric string also parses, and if no member has that value it falls
                // to the default branch.
                if (!Enum.TryParse<TextCardLayoutType>(info.LayoutType, out var layoutType))
                {
                    throw new ArgumentException("Invalid layout type '" + info.LayoutType + "'");
                }

                switch (layoutType)
                {
                    // SingleColumn shares the two-column branch.
                    case TextCardLayoutType.SingleColumn:
                    case TextCardLayoutType.TwoColumn:
                        SetTwoColumnPoolMaxSizes();
                        break;
                    case TextCardLayoutType.FourColumnCondensed:
                    case TextCardLayoutType.FourColumnExpanded:
                    case TextCardLayoutType.FourColumnNewsFeedCondensed:
                        SetFourColumnPoolMaxSizes();
                        break;
                    default:
                        throw new Exception("Unhandled layout type: " + layoutType);
                }

                currentInfo = info;
                isInitialized = true;
            }
        }

        private void SetTwoColumnPoolMaxSizes()
        {
        }

        private void SetFourColumnPoolMaxSizes()
        {
        }
    }
}
